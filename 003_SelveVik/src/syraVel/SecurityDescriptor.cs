using System;
using System.Runtime.InteropServices;

namespace SelveVik.syraVel
{
	/// <summary>
	/// An access control list, kept as the bytes of a native ACL.
	/// </summary>
	public class Acl
	{
		protected byte[] acl;

		public Acl()
		{
		}

		/// <summary>
		/// Copies an ACL that already exists in memory; its size is the AclSize field.
		/// </summary>
		internal Acl(IntPtr pacl)
		{
			if (pacl == IntPtr.Zero) return;
			acl = new byte[(ushort)Marshal.ReadInt16(pacl, 2)];
			Marshal.Copy(pacl, acl, 0, acl.Length);
		}

		/// <summary>
		/// Prepares the local aces for being sent into the ACL.
		/// </summary>
		protected virtual void PrepareAcesForACL()
		{
		}
	}

	/// <summary>
	/// A self-relative security descriptor of a registry key.
	/// </summary>
	public class SecurityDescriptor
	{
		private byte[] descriptor;

		public static SecurityDescriptor GetRegistryKeySecurity(IntPtr hKey, SECURITY_INFORMATION si)
		{
			int size = 0;
			Win32.RegGetKeySecurity(hKey, si, null, ref size);
			if (size == 0) return null;
			SecurityDescriptor sd = new SecurityDescriptor();
			sd.descriptor = new byte[size];
			if (Win32.RegGetKeySecurity(hKey, si, sd.descriptor, ref size) != 0) return null;
			return sd;
		}

		public void SetRegistryKeySecurity(IntPtr hKey, SECURITY_INFORMATION si)
		{
			int result = Win32.RegSetKeySecurity(hKey, si, descriptor);
			if (result != 0) throw new System.ComponentModel.Win32Exception(result);
		}
	}
}
