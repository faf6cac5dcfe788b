using System;

namespace Zentevik.GALNENIA.SmIa.Common {
	/// <summary>
	/// Base class of the SmIa exceptions. The integer argument is the error code (HResult).
	/// </summary>
	public class IaException : Exception {
		public IaException () : base ()
		{
		}

		public IaException (int i) : base ()
		{
			HResult = i;
		}

		public IaException (string s) : base (s)
		{
		}

		public IaException (int i, string s) : base (s)
		{
			HResult = i;
		}
	}
}
