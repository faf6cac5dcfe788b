namespace Zentevik.GALNENIA.SmIa.Common {
	/// <summary>
	/// Where and how much a component traces.
	/// </summary>
	public interface ILogConfiguration {
		string LogFilePrefix { get; set; }
		string LogFilePath { get; set; }
		LogLevel LogLevelMaximum { get; set; }
	}

	/// <summary>
	/// The trace levels a caller can choose.
	/// </summary>
	public enum LogLevel {
		Debug,
		Warning,
		OnlyErrors,
		SpeechMagicAndErrors,
		NoTrace
	}
}
