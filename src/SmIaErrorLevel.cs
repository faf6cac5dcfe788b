namespace Zentevik.GALNENIA.SmIa.Common {
	/// <summary>
	/// Severity of a trace line, in rising order.
	/// </summary>
	public enum SmIaErrorLevel {
		Debug,
		Info,
		Warning,
		Error,
		Fatal
	}
}
