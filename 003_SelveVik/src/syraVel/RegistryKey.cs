/*
 * Wraps native registry key handles: a key is opened relative to a parent handle by walking a path
 * split on backslashes or forward slashes, starting from one of four static root keys. Each
 * instance keeps its handle, its own name segment and a link to its parent (null for roots), so
 * FullName can rebuild the path and IsReadOnly can reopen the key through the parent with another
 * access mask. Values are written by copying typed data into a native buffer before RegSetValueEx,
 * and read back with a two-call query that gets the size first and then the data. The finalizer
 * closes the handle.
 */
#region using directives

using System;
using System.Text;
using System.Runtime.InteropServices;

#endregion

namespace SelveVik.syraVel {
	public class RegistryKey {
		#region Static Fields

		public static readonly RegistryKey HKEY_CLASSES_ROOT = new RegistryKey(Win32Consts.HKEY_CLASSES_ROOT, "HKEY_CLASSES_ROOT");
		public static readonly RegistryKey HKEY_CURRENT_USER = new RegistryKey(Win32Consts.HKEY_CURRENT_USER, "HKEY_CURRENT_USER");
		public static readonly RegistryKey HKEY_LOCAL_MACHINE = new RegistryKey(Win32Consts.HKEY_LOCAL_MACHINE, "HKEY_LOCAL_MACHINE");
		public static readonly RegistryKey HKEY_USERS = new RegistryKey(Win32Consts.HKEY_USERS, "HKEY_USERS");

		#endregion

		/// <summary>
		/// Native handle; IntPtr.Zero means the key is not open, which IsOpen, Close and SetValue
		/// check.
		/// </summary>
		private IntPtr hKey;
		private string name;
		/// <summary>
		/// Null only for the four root keys; used by FullName and to reopen this key in IsReadOnly.
		/// </summary>
		private RegistryKey parent;
		private bool readOnly;

		#region Constructors

		public RegistryKey(string subKeyPath, bool write) {
			// Get the root key
			string[] names = subKeyPath.Split(new char[]{'\\', '/'});

			parent = null;

			// The first segment selects the root case-insensitively, so "hklm/Software" and
			// "HKEY_LOCAL_MACHINE\Software" resolve alike.
			switch (names[0].ToUpper()) {
				case "HKEY_CLASSES_ROOT":
				case "HKCR":
					parent = RegistryKey.HKEY_CLASSES_ROOT;
					break;
				case "HKEY_CURRENT_USER":
				case "HKCU":
					parent = RegistryKey.HKEY_CURRENT_USER;
					break;
				case "HKEY_LOCAL_MACHINE":
				case "HKLM":
					parent = RegistryKey.HKEY_LOCAL_MACHINE;
					break;
				case "HKEY_USERS":
				case "HKU":
					parent = RegistryKey.HKEY_USERS;
					break;
			}

			// A single segment such as "HKCU", or an unknown root, is rejected.
			if ((names.Length == 1) || (parent == null)) throw new Exception("RegistryKey constructor requires a subkey path of the form <ROOT>/<SubKey>[/<SubKey>...]");

			// Segments between the root and the last are opened read-only; for "HKLM/A/B/C" these
			// are A and B, each wrapped with the previous key as parent.
			for (int index = 1; index < names.Length - 1; ++index) {
				string name = names[index];
				parent = new RegistryKey(parent, name, false);
			}

			// Now open the last key on the specified path.
			name = names[names.Length - 1];
			// 0x6003F is the access mask used for writing and 0x20019 for reading throughout this class:
			// 63 and 25 with READ_CONTROL, and WRITE_DAC for writing, so Security can be read and set.
			int access = (write ? 0x6003F : 0x20019);
			// A failed write open falls back to read access; if that also fails, hKey stays zero
			// and IsOpen is false. A failed read open leaves readOnly at its default false.
			if (Win32.RegOpenKeyEx(parent.hKey, name, 0, access, out hKey) == 0) {
				readOnly = !write;
			} else if (write) {
				access = 0x20019;
				Win32.RegOpenKeyEx(parent.hKey, name, 0, access, out hKey);
				readOnly = true;
			}
		}

		private RegistryKey(RegistryKey parent, string subKey, bool write) {
			this.parent = parent;
			name = subKey;

			int access = (write ? 0x6003F : 0x20019);
			if (Win32.RegOpenKeyEx(parent.hKey, subKey, 0, access, out hKey) == 0) {
				readOnly = !write;
			} else if (write) {
				access = 0x20019;
				Win32.RegOpenKeyEx(parent.hKey, subKey, 0, access, out hKey);
				readOnly = true;
			}
		}

		/// <summary>
		/// Wraps an existing handle without opening anything and marks it read-only; used for the
		/// roots and for keys just created in CreateSubKey, which then clears readOnly.
		/// </summary>
		private RegistryKey(IntPtr rootKey, string name) {
			hKey = rootKey;
			this.name = name;
			readOnly = true;
		}

		#endregion
			
		/// <summary>
		/// Releases the native handle if the owner never called Close.
		/// </summary>
		~RegistryKey() {
			Close();
		}

		#region Public Methods

		public void Close() {
			// Zeroing the handle makes a second Close, including the finalizer's, skip
			// RegCloseKey.
			if (hKey != IntPtr.Zero) {
				Win32.RegCloseKey(hKey);
				hKey = IntPtr.Zero;
			}
		}

		public RegistryKey CreateSubKey(string subKeyPath) {
			string[] names = subKeyPath.Split(new char[]{'\\', '/'});
			RegistryKey result = this;

			// Each segment is first opened read-only; only a segment that fails to open is
			// created, after switching the current key to write access.
			foreach (string name in names) {
				RegistryKey newKey = new RegistryKey(result, name, false);
				if ((newKey == null) || !newKey.IsOpen) {
					result.IsReadOnly = false;

					//check if we aren't still readonly
					if (result.IsReadOnly) return null;

					//create the new subkey
					IntPtr newhKey = IntPtr.Zero;
					int disposition = 0;

					// RegCreateKeyEx opens the key if it exists and creates it otherwise; a zero
					// handle afterwards ends the walk with null.
					Win32.RegCreateKeyEx(result.hKey, name, 0, (string)null, 0, 0x6003F, 0, out newhKey, out disposition);

					if (newhKey == IntPtr.Zero) return null;

					newKey = new RegistryKey(newhKey, name);
					newKey.parent = result;
					newKey.readOnly = false;
				}

				result = newKey;
			}

			return result;
		}

		public string FullName() {
			string result = name;

			// Prepends each ancestor name, so a key opened from "HKCU/Software/App" yields
			// "HKEY_CURRENT_USER\Software\App".
			for (RegistryKey key = parent; key != null; key = key.parent) result = key.name + '\\' + result;

			return result;
		}

		#endregion

		#region Public Properties

		public bool IsOpen {
			get {
				return hKey != IntPtr.Zero;
			}
		}

		public bool IsReadOnly {
			get {
				return readOnly;
			}
			set {
				// Can't do anything if we don't have a registry key
				if (value == readOnly) return;
				if (!IsOpen) return;
				
				IntPtr newKey = IntPtr.Zero;
				// Asking for read-only maps to the read mask and the reverse; the old handle is
				// closed only after a new one was obtained, so a failed reopen keeps the key open
				// with its old access and flag.
				int access = (value ? 0x20019 : 0x6003F);
				// We reopen the hKey with the requested access.
				// Root keys have no parent, so a new handle to the key itself is opened.
				if (parent == null) Win32.RegOpenKeyEx(hKey, (string)null, 0, access, out newKey);
				else Win32.RegOpenKeyEx(parent.hKey, name, 0, access, out newKey);
				if (newKey != IntPtr.Zero) {
					readOnly = value;
					Close();
					hKey = newKey;
				}
			}
		}

		public string Name {
			get {
				return name;
			}
		}

		/// <summary>
		/// The path is relative to this key and has no root segment; all segments but the last are
		/// opened read-only, and only the final key gets the requested access.
		/// </summary>
		public RegistryKey OpenKey(string subKeyPath, bool write) {
			string[] names = subKeyPath.Split(new char[]{'\\', '/'});
			RegistryKey current = this;
			for (int index = 0; index < names.Length - 1; ++index) {
				string name = names[index];
				current = new RegistryKey(current, name, false);
			}

			current = new RegistryKey(current, names[names.Length - 1], write);

			return current;
		}

		public bool SetValue(string name, object value) {
			if (!IsOpen) return false;

			int valueSize = 0, valueTypeNum = 0;
			IntPtr valuePtr = IntPtr.Zero;

			Type type = value.GetType();
			// Byte, SByte and Int16 are widened to Int32, so they are stored as a four-byte
			// REG_DWORD.
			if ((type == typeof(Int32)) || (type == typeof(int)) || (type == typeof(System.Int16)) || (type == typeof(Int16)) || (type == typeof(System.Byte)) || (type == typeof(System.SByte))) {
				// Int32 or smaller
				valueSize = 4;
				valuePtr = Win32.AllocGlobal(valueSize);
				Marshal.WriteInt32(valuePtr, Convert.ToInt32(value));
				valueTypeNum = 4; // REG_DWORD == Integer in REGEDIT
			} else if (type == typeof (byte[])) {
				// Binary
				byte[] data = (byte[])value;
				valueSize = data.Length;
				valuePtr = Win32.AllocGlobal(valueSize);
				Marshal.Copy(data, 0, valuePtr, valueSize);
				valueTypeNum = 3; // REG_BINARY
			} else {
			// String (if type is not a string, we will do the ToString())
				byte[] data = System.Text.Encoding.Unicode.GetBytes(value.ToString() + "\0");
				valueSize = data.Length;
				valuePtr = Win32.AllocGlobal(valueSize);
				Marshal.Copy(data, 0, valuePtr, valueSize);
				valueTypeNum = 1; // REG_SZ == SZ in REGEDIT
			}

			// Zero means success; the buffer is freed whatever the result.
			int result = Win32.RegSetValueEx(hKey, name, 0, valueTypeNum, valuePtr, valueSize);

			Win32.FreeGlobal(valuePtr);

			return (result == 0);
		}

		public SecurityDescriptor Security {
			get {
				// Only the DACL part of the descriptor is read and written.
				SecurityDescriptor sd = SecurityDescriptor.GetRegistryKeySecurity(hKey, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
				return sd;
			}
			set {
				value.SetRegistryKeySecurity(hKey, SECURITY_INFORMATION.DACL_SECURITY_INFORMATION);
			}
		}

		public override string ToString() {
			return name;
		}

		public object this[string name] {
			get {
				int size = 0, valueTypeNum = 0;
				IntPtr valuePtr = IntPtr.Zero;

				// Determine the size of the value's data.
				Win32.RegQueryValueEx(hKey, name, 0, out valueTypeNum, valuePtr, out size);

				// A missing value or empty data returns null without allocating.
				if (size == 0) return null;

				// The second call fills the buffer and updates size; value types other than DWORD,
				// binary and the two string kinds yield null.
				valuePtr = Win32.AllocGlobal(size + 1);
				Win32.RegQueryValueEx(hKey, name, 0, out valueTypeNum, valuePtr, out size);

				object result = null;
				switch (valueTypeNum) {
						// REG_DWORD_LITTLE_ENDIAN		// REG_DWORD
					case 4:
						result = Marshal.ReadInt32(valuePtr);
						break;

						// REG_BINARY
					case 3:
						byte[] data = new byte[size];
						Marshal.Copy(valuePtr, data, 0, size);
						result = data;
						break;

						// REG_SZ						// REG_EXPAND_SZ
					case 1:
					case 2:
						// size counts bytes, so size / 2 gives UTF-16 characters; the text is cut
						// at the first terminator, so the 6-byte "ab\0" returns "ab".
						string text = Marshal.PtrToStringUni(valuePtr, size / 2);
						int end = text.IndexOf('\0');
						result = (end >= 0) ? text.Substring(0, end) : text;
						break;
				}

				Win32.FreeGlobal(valuePtr);

				return result;
			}
			set {
				if (SetValue(name, value)) return;

				// A read-only key gets one retry after reopening for write; any other failure
				// throws.
				if (IsReadOnly) {
					//try opening as read/write
					IsReadOnly = false;

					if (SetValue(name, value)) return;
				}
				throw new Exception("Access Denied");
			}
		}
		#endregion
	}
}
