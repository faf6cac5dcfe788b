using System;
using System.EnterpriseServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Zentevik.GALNENIA.SmIa.Common;

namespace Zentevik.GALNENIA.SmIa.Editor {
	/// <summary>
	/// Exception class according to SmIa guidelines.
	/// </summary>
    [ ComVisible(false) ]
    public class IaEditorException : IaException {
		/// <summary>
        /// Class custom constructor.
        /// </summary>
        public IaEditorException () : base ()
        {
        }
        
        /// <summary>
		/// Class custom constructor with integer argument.
		/// </summary>
		/// <param name="i"></param>
		public IaEditorException (int i) : base (i)
		{
		}

        /// <summary>
        /// Class custom constructor with string argument.
        /// </summary>
        /// <param name="s"></param>
		public IaEditorException (string s) : base (s)
		{
		}

        /// <summary>
        /// Class custom constructor with integer and string arguments.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="s"></param>
		public IaEditorException (int i, string s) : base (i, s)
		{
		}
	}
}
