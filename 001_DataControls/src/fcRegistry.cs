/*
 * Wraps a RegistryKey so values and subkeys can be read and written by path. Each static root
 * property returns a new wrapper around one of the Registry roots. Key opens or creates a subkey,
 * and the indexer splits a path at its first slash or backslash and recurses through Key until
 * only a value name is left.
 */
namespace DataControls
{
	using System;
	using Microsoft.Win32;

	public class fcRegistry : BaseClass
	{
		private bool disposed;
		private RegistryKey key;

		protected override void Dispose(bool disposing)
		{
			if(!disposed)
			{
				try
				{
					if(disposing)
						Dispose();
					disposed = true;
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
		}

		//--------------------------------
		// CONSTRUCTOR
		//--------------------------------
		private fcRegistry(RegistryKey key)
		{
			this.key = key;
		}
		//--------------------------------

		#region -- static

		//--------------------------------
		// STATIC
		//--------------------------------
		public static fcRegistry HKEY_CLASSES_ROOT
		{
			get
			{
				return new fcRegistry(Registry.ClassesRoot);
			}
		}
		//--------------------------------
		public static fcRegistry HKEY_CURRENT_USER
		{
			get
			{
				return new fcRegistry(Registry.CurrentUser);
			}
		}
		//--------------------------------
		public static fcRegistry HKEY_LOCAL_MACHINE
		{
			get
			{
				return new fcRegistry(Registry.LocalMachine);
			}
		}
		//--------------------------------
		public static fcRegistry HKEY_USERS
		{
			get
			{
				return new fcRegistry(Registry.Users);
			}
		}
		//--------------------------------
		public static fcRegistry HKEY_CURRENT_CONFIG
		{
			get
			{
				return new fcRegistry(Registry.CurrentConfig);
			}
		}
		//--------------------------------

		#endregion -- static

		//--------------------------------
		// ACCESS PROPERTIES
		//--------------------------------
		public object value
		{
			get
			{
				// A null name reads the key's default value.
				return key.GetValue(null);
			}
			set
			{
				key.SetValue(null, value);
			}
		}
		//--------------------------------
		public object this[string name]
		{
			get
			{
				try
				{
					// A separator at index 0 does not split the path. Any failure along the path
					// gives null.
					int n = name.IndexOfAny(new char[]{'\\', '/'});
					if(n > 0)
						return Key(name.Substring(0, n))[name.Substring(n+1)];
					return key.GetValue(name);
				}
				catch
				{
					return null;
				}
			}
			set
			{
				int n = name.IndexOfAny(new char[]{'\\', '/'});
				if(n > 0)
					Key(name.Substring(0, n))[name.Substring(n+1)] = value;
				else
					key.SetValue(name, value);
			}
		}
		//--------------------------------
		public fcRegistry Key(string name)
		{
			RegistryKey result = null;
			try
			{
				// Tries write access first, then read-only, then creating the key, and returns
				// null only if all three fail.
				result = key.OpenSubKey(name, true);
			}
			catch
			{
			}
			if(result == null)
			{
				try
				{
					result = key.OpenSubKey(name, false);
				}
				catch
				{
				}
			}
			if(result == null)
			{
				try
				{
					result = key.CreateSubKey(name);
				}
				catch
				{
				}
			}
			if(result != null)
				return new fcRegistry(result);
			return null;
		}
		//--------------------------------
		public fcRegistry[] Keys
		{
			get
			{
				int n = key.SubKeyCount;
				fcRegistry[] result = new fcRegistry[n];
				string[] names = key.GetSubKeyNames();
				// The array is filled from the end, so it holds the subkeys in the reverse of
				// GetSubKeyNames order.
				foreach(string name in names)
					result[--n] = Key(name);
				return result;
			}
		}
		//--------------------------------
		public string[] Values
		{
			get
			{
				return key.GetValueNames();
			}
		}
		//--------------------------------
		public string Name
		{
			get
			{
				return key.Name;
			}
		}
		//--------------------------------
		public void Delete(string name)
		{
			// Only the last path segment is used, and it is deleted from this key. It is tried as
			// a subkey tree first, then as a value, and if both fail, both messages are thrown
			// together.
			string[] names = name.Split(new char[]{'\\', '/'});
			try
			{
				key.DeleteSubKeyTree(names[names.Length-1]);
			}
			catch(Exception ex1)
			{
				try
				{
					key.DeleteValue(names[names.Length-1], true);
				}
				catch(Exception ex2)
				{
					throw new Exception(ex1.Message + "\r\n" + ex2.Message, ex1);
				}
			}
		}
		//--------------------------------
	}

}
