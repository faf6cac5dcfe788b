using System;
using System.Text;
using System.Windows.Forms;

namespace Zentevik.GALNENIA.SmIa.Editor {
	internal partial class DocumentCreator {

		/// <summary>
		/// The window class name of a window, or an empty string for any other object.
		/// </summary>
		private static string GetControlTypeOfObject(object obj) {
			IWin32Window window = obj as IWin32Window;
			if (window == null)
				return "";
			StringBuilder buf = new StringBuilder(256);
			GetClassName(window.Handle, buf, buf.Capacity);
			return buf.ToString();
		}
	}
}
