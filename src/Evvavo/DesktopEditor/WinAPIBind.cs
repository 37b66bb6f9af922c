/*
 * Renames the application window through user32. It finds the window by its current title, tracked
 * from DefaultAppName onward, and gives it the new one. A call with the title already recorded
 * does nothing.
 */
using System.Runtime.InteropServices;

namespace Evvavo.DesktopEditor
{
	public static class WinAPIBind
	{
		public const string DefaultAppName = "EvvavoClient";
		
		[DllImport("user32.dll", EntryPoint = "SetWindowText")]
		public static extern bool SetWindowText(System.IntPtr hwnd, string lpString);
		
		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		public static extern System.IntPtr FindWindow(string className, string windowName);
        
		private static string _currentName = DefaultAppName;
        
		public static void SetApplicationWindowName(string newTitle)
		{
			if (_currentName == newTitle)
			{
				return;
			}
			
			System.IntPtr hWnd = FindWindow(null, _currentName);
			SetWindowText(hWnd, newTitle);
			// Updated whatever SetWindowText returns, so the next call searches for this title.
			_currentName = newTitle;
		}
	}
}
