/*
 * Stores per-user string values as child elements of the current user's element in the document
 * that fcAppSettings shares. The constructor builds an fcAppSettings so the document and its nodes
 * exist, then caches the user element in a static field once for the process. The indexer reads
 * and writes element text, and setting a new or changed value marks the shared document dirty for
 * saving.
 */
namespace DataControls
{
	using System;
	using System.Xml;

	public class fcUserSettings : BaseClass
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
		public fcUserSettings()
		{
			app = new fcAppSettings();
			if(user == null)
				user = fcAppSettings.CurrentUser;
		}
		//--------------------------------

		#region -- variables

		//--------------------------------
		// INTERNAL VARIABLES
		//--------------------------------
		internal fcAppSettings	app;
		//--------------------------------
		internal static XmlNode	user;
		//--------------------------------

		#endregion -- variables

		#region -- Indexer

		//--------------------------------
		public string this[string key]
		{
			get
			{
				foreach(XmlNode node in user.ChildNodes)
				{
					// Keys match element names without case.
					if(node.Name.ToLower() == key.ToLower())
						return node.InnerText;
				}
				return null;
			}
			set
			{
				foreach(XmlNode node in user.ChildNodes)
				{
					if(node.Name.ToLower() == key.ToLower())
					{
						if(node.InnerText == value)
							return;
						node.InnerText = value;
						fcAppSettings.dirty = true;
						return;
					}
				}
				fcAppSettings.dirty = true;
				// The key becomes the element name, so it must be a valid XML name or
				// CreateElement throws.
				XmlNode newnode = fcAppSettings.configDocument.CreateElement(key);
				newnode.InnerText = value;
				user.AppendChild(newnode);
			}
		}
		//--------------------------------
		~fcUserSettings()
		{
			app = null;
			// Saves the shared document if any instance left it changed.
			if(fcAppSettings.dirty)
				fcAppSettings.Save();
		}
		//--------------------------------

		#endregion -- Indexer
	}

}
