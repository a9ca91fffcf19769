/*
 * Declares the user32 paint functions and the sequential-layout structs they fill. A window paint
 * is bracketed by BeginPaint and EndPaint with the same PAINTSTRUCT, and GetUpdateRect reports the
 * rectangle still waiting to be painted.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALVAREN.EddDtmSuite.Runtime.GUI.FdtControls
{
	/// <summary>
	/// user32 painting calls StatusBarDb uses to draw the status bar through its off-screen bitmap.
	/// </summary>
	internal static class Win32
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public int fErase;
			public RECT rcPaint;
			public int fRestore;
			public int fIncUpdate;
			/// <summary>
			/// Marshalled as 32 inline bytes, so the managed struct keeps the size of the native
			/// one.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		[DllImport("user32.dll")]
		public static extern int GetUpdateRect(IntPtr hWnd, ref RECT rect, bool erase);

		[DllImport("user32.dll")]
		public static extern IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT paint);

		[DllImport("user32.dll")]
		public static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT paint);
	}
}
