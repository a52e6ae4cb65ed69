/*
 * Declares the registry and security-descriptor functions imported from advapi32, the flags that
 * choose which parts of a descriptor are read or written, and the predefined root key handles. The
 * imported functions return a Win32 error code, zero on success, instead of throwing, so callers
 * must check it, as SecurityDescriptor does.
 */
using System;
using System.Runtime.InteropServices;

namespace SelveVik.syraVel
{
	/// <summary>
	/// Parts of a security descriptor that are read or written.
	/// </summary>
	[Flags]
	public enum SECURITY_INFORMATION : int
	{
		/// <summary>
		/// The values are single bits and can be combined, e.g. OWNER_SECURITY_INFORMATION |
		/// DACL_SECURITY_INFORMATION is 5.
		/// </summary>
		OWNER_SECURITY_INFORMATION = 1,
		GROUP_SECURITY_INFORMATION = 2,
		DACL_SECURITY_INFORMATION = 4,
		SACL_SECURITY_INFORMATION = 8
	}

	/// <summary>
	/// Predefined registry root handles.
	/// </summary>
	internal class Win32Consts
	{
		/// <summary>
		/// The unchecked cast to int sign-extends these handles when IntPtr is 64 bits wide, which
		/// matches how Windows defines the predefined HKEY values.
		/// </summary>
		public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
		public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
		public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
		public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
	}

	/// <summary>
	/// The advapi32 registry calls and global memory helpers.
	/// </summary>
	internal class Win32
	{
		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int options, int samDesired, out IntPtr phkResult);

		[DllImport("advapi32.dll")]
		public static extern int RegCloseKey(IntPtr hKey);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int RegCreateKeyEx(IntPtr hKey, string subKey, int reserved, string lpClass, int options, int samDesired, int lpSecurityAttributes, out IntPtr phkResult, out int lpdwDisposition);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int RegSetValueEx(IntPtr hKey, string valueName, int reserved, int type, IntPtr data, int cbData);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		public static extern int RegQueryValueEx(IntPtr hKey, string valueName, int reserved, out int type, IntPtr data, out int cbData);

		/// <summary>
		/// SecurityDescriptor calls this first with a null buffer to learn the required size in
		/// cbSecurityDescriptor, then again with a buffer of that size.
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern int RegGetKeySecurity(IntPtr hKey, SECURITY_INFORMATION securityInformation, byte[] securityDescriptor, ref int cbSecurityDescriptor);

		[DllImport("advapi32.dll")]
		public static extern int RegSetKeySecurity(IntPtr hKey, SECURITY_INFORMATION securityInformation, byte[] securityDescriptor);

		public static IntPtr AllocGlobal(int size)
		{
			return Marshal.AllocHGlobal(size);
		}

		public static void FreeGlobal(IntPtr ptr)
		{
			// A zero pointer is skipped, so a buffer that was never allocated can be passed
			// without a check.
			if (ptr != IntPtr.Zero) Marshal.FreeHGlobal(ptr);
		}
	}
}
