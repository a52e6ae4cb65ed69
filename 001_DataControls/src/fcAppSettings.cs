/*
 * Keeps one XML configuration document for the whole process and reads and writes application
 * settings in it. The first constructor call loads the file named by ConfigFileName if it exists,
 * then caches the configuration and appSettings nodes in static fields, so every instance works on
 * the same document. The indexer edits add elements under appSettings, while Users and CurrentUser
 * give a per-user section that fcUserSettings writes into. Every change sets the static dirty
 * flag, and Save or a finalizer writes the whole document back and clears it.
 */
namespace DataControls
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Reflection;

	public class fcAppSettings : BaseClass
	{
		private bool disposed;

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
		// CONSTRUCTOR AND DISPOSE
		//--------------------------------
		public fcAppSettings()
		{
			// The document is loaded only once. When the file is missing, the document starts
			// empty and the nodes below are created in memory, reaching disk only on Save.
			if(configDocument == null)
			{
				configDocument = new XmlDocument();
				string file = ConfigFileName;
				if(File.Exists(file))
					configDocument.Load(file);
				// Clearing the cached nodes forces them to be looked up again in the new document.
				settingsNode = null;
				configurationNode = null;
			}
			if(configurationNode == null)
			{
				settingsNode = null;
				configurationNode = Get(configDocument, "configuration");
			}
			if(settingsNode == null)
				settingsNode = Get(configurationNode, "appSettings");
		}
		//--------------------------------
		internal static XmlNode Get(XmlNode parent, string name)
		{
			// Finds a child by name, ignoring case, and creates and appends it when absent, so the
			// result is never null. For example, Get(configDocument, "configuration") on an empty
			// document adds the root element.
			foreach(XmlNode node in parent.ChildNodes)
				if(node.Name.ToLower() == name.ToLower())
					return node;
			XmlNode newnode = configDocument.CreateElement(name);
			parent.AppendChild(newnode);
			return newnode;
		}
		//--------------------------------
		internal static XmlNode GetFirst(XmlNode parent, string name)
		{
			// Only the first child is tested, because the loop returns or breaks on it. A new
			// element is inserted at the front, since InsertAfter with a null reference node
			// places it first.
			foreach(XmlNode node in parent.ChildNodes)
			{
				if(node.Name.ToLower() != name.ToLower())
					break;
				return node;
			}
			XmlNode newnode = configDocument.CreateElement(name);
			parent.InsertAfter(newnode, null);
			return newnode;
		}
		//--------------------------------
		~fcAppSettings()
		{
			// Pending changes are written when an instance is collected, because dirty is shared
			// by all instances.
			if(configDocument != null && dirty)
				Save();
		}
		//--------------------------------

		#region -- variables

		//--------------------------------
		// INTERNAL STATIC VARIABLES
		//--------------------------------
		internal static XmlDocument		configDocument;
		internal static XmlNode			configurationNode;
		internal static XmlNode			settingsNode;
		internal static bool			dirty;
		//--------------------------------
		internal static string ConfigFileName
		{
			get
			{
				// Only the file name is kept, so the path is resolved against the current
				// directory. The name comes from the file of the assembly holding this code, e.g.
				// Lib.dll becomes Lib.dll.config.
				return (Path.GetFileName(Assembly.GetExecutingAssembly().Location)+".config");
			}
		}
		//--------------------------------
		internal static XmlNode ConfigSections
		{
			get
			{
				// Get matches names without case, so this finds the configSections element that
				// Users places first.
				return Get(configurationNode, "configsections");
			}
		}
		//--------------------------------
		internal static XmlNode Users
		{
			get
			{
				string secname = "PerUserSettings";
				// Makes sure a configSections element is the first child of configuration before
				// the section is declared in it.
				GetFirst(configurationNode, "configSections");
				XmlNode sec = null;
				foreach(XmlNode node in ConfigSections.ChildNodes)
				{
					if(node.Name == "section" && node.Attributes["name"] != null && node.Attributes["name"].Value == secname)
					{
						sec = node;
						break;
					}
				}
				// The section is declared with IgnoreSectionHandler, so the .NET configuration
				// system accepts the PerUserSettings element without parsing it.
				if(sec == null)
				{
					sec = configDocument.CreateElement("section");
					XmlAttribute attr = configDocument.CreateAttribute("name");
					attr.InnerText = secname;
					sec.Attributes.Append(attr);
					attr = configDocument.CreateAttribute("type");
					attr.InnerText = typeof(System.Configuration.IgnoreSectionHandler).FullName;
					sec.Attributes.Append(attr);
					ConfigSections.AppendChild(sec);
				}
				return Get(configurationNode, secname);
			}
		}
		//--------------------------------
		internal static XmlNode CurrentUser
		{
			get
			{
				XmlNode users = Users;
				XmlNode user = null;
				// Matching uses the lower-cased user name, while a new element keeps the name
				// exactly as Environment.UserName gives it.
				string name = Environment.UserName.ToLower();
				foreach(XmlNode node in users.ChildNodes)
				{
					if(node.Name.ToLower() == name)
					{
						user = node;
						break;
					}
				}
				if(user == null)
				{
					user = configDocument.CreateElement(Environment.UserName);
					users.AppendChild(user);
				}
				return user;
			}
		}
		//--------------------------------
		internal static void Save()
		{
			// Writes the whole shared document, appSettings and per-user data together.
			configDocument.Save(ConfigFileName);
			dirty = false;
		}
		//--------------------------------

		#endregion -- variables

		#region -- Indexer

		//--------------------------------
		public string this[string key]
		{
			get
			{
				foreach(XmlNode setting in settingsNode.ChildNodes)
				{
					// Keys match without case, and only add elements are considered.
					if(setting.Name == "add" && setting.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
						return setting.Attributes.GetNamedItem("value").Value;
				}
				return null;
			}
			set
			{
				foreach(XmlNode setting in settingsNode.ChildNodes)
				{
					if(setting.Name == "add" && setting.Attributes.GetNamedItem("key").Value.ToLower() == key.ToLower())
					{
						// Writing the value already stored leaves dirty unchanged, so no save is
						// triggered.
						if(setting.Attributes.GetNamedItem("value").Value == value)
							return;
						setting.Attributes.GetNamedItem("value").Value = value;
						dirty = true;
						return;
					}
				}
				// No add element has this key, so a new one is appended with the key as given.
				dirty = true;
				XmlNode newnode = configDocument.CreateElement("add");
				XmlAttribute attr = configDocument.CreateAttribute("key");
				attr.InnerText = key;
				newnode.Attributes.Append(attr);
				attr = configDocument.CreateAttribute("value");
				attr.InnerText = value;
				newnode.Attributes.Append(attr);
				settingsNode.AppendChild(newnode);
			}
		}
		//--------------------------------

		#endregion -- Indexer
	}

}
