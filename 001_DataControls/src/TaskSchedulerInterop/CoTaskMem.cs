/*
 * Copies a COM-allocated Unicode string into a managed string and frees that buffer in the same
 * call.
 */
using System;
using System.Runtime.InteropServices;

namespace TaskSchedulerInterop
{
	//+---------------------------------------------------------------------------
	//
	//  CoTaskMem
	//
	//----------------------------------------------------------------------------
	internal class CoTaskMem
	{
		public static string LPWStrToString(IntPtr lpwstr)
		{
			String taskname = Marshal.PtrToStringUni(lpwstr);
			// Freed after copying, so the caller must not use the pointer again.
			Marshal.FreeCoTaskMem(lpwstr);
			return taskname;
		}
	}
}
