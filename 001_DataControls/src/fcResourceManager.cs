/*
 * Loads every image and icon embedded in the assembly of a given type into one Hashtable. Each
 * resource name is lower-cased and keyed by its last two dot parts, so Root.Images.Open.png
 * becomes open.png. Other extensions are skipped, and icons are stored as Icon objects while the
 * rest are stored as Image.
 */
namespace DataControls
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Reflection;
	using System.Drawing;

	public class fcResourceManager
	{
		//--------------------------------
		// CONSTRUCTOR
		//--------------------------------
		public fcResourceManager()
		{
		}
		//--------------------------------
		// METHODS
		//--------------------------------
		public static Hashtable GetResourceImages(Type anyClassInSourceAssembly)
		{
			Hashtable images = new Hashtable();
			// The argument only selects the assembly, so any type defined in it works.
			Assembly asm = Assembly.GetAssembly(anyClassInSourceAssembly);
			foreach(string resname in asm.GetManifestResourceNames())
			{
				string[] resparts = resname.ToLower().Split(new char[]{'.'});
				string ext = resparts[resparts.Length-1];
				string key = resparts.Length > 1 ? resparts[resparts.Length-2] + "." + ext : ext;
				switch(ext)
				{
				case "png":
				case "bmp":
				case "jpg":
				case "gif":
				case "tif":
					{
						Stream resStream = asm.GetManifestResourceStream(resname);
						Image img = Image.FromStream(resStream);
						// Two resources ending in the same two parts give the same key, and
						// the later one then replaces the earlier.
						images[key] = img;
					}
					break;
				case "ico":
					{
						Stream resStream = asm.GetManifestResourceStream(resname);
						Icon ico = new Icon(resStream);
						images[key] = ico;
					}
					break;
				}
			}
			return images;
		}
	}
}
