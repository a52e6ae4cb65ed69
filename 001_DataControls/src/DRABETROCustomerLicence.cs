/*
 * Holds a customer licence made of an installation ID, an expiry date, two lists of user GUIDs and
 * named parameters, all marked for XML serialization, plus a binary core licence kept in CoreBlob.
 * The constructor passes the joined key parts to ImportRSA and starts with empty lists. FromString
 * falls back to reading the text as a base64 core blob.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace DataControls
{
	public class DRABETROCustomerLicence : Verifiable
	{
		public DRABETROCustomerLicence()
		{
			this.ImportRSA( reassurance() );
			Parameters = new List<Parameter>();
			FullUserLicenses = new List<Guid>();
			ReadOnlyUserLicenses = new List<Guid>();
		}
		/// <summary>
		/// Returns null only when both the generic parse and the base64 core import fail, because
		/// exceptions from either attempt are swallowed.
		/// </summary>
		public static DRABETROCustomerLicence FromString( string base64data )
		{
			DRABETROCustomerLicence l = null;
			try
            {
                l = FromString<DRABETROCustomerLicence>(base64data);
            }
            catch { }
			if( l == null )
			{
				try
				{
					l = new DRABETROCustomerLicence();
					l.ImportCore( base64data );
				}
				catch
				{
					return null;
				}
			}
			return l;
		}

		#region == core licence (read-only) ==

		DRABETROCoreLicence _core;

		[XmlAttribute]
		public Guid InstallationID{ get; set; }
		[XmlIgnore]
		public DRABETROCoreLicence Core
		{
			get
			{
				// The core is decoded on first read and then cached, and it stays null while no
				// blob is set.
				if( _core == null )
				{
					if( CoreBlob == null )
						return null;
					_core = FromBinary<DRABETROCoreLicence>( CoreBlob );
				}
				return _core;
			}
		}

		[XmlElement]
		public byte[] CoreBlob{ get; set; }

		[XmlAttribute]
		public DateTime ExpiryDate { get; set; }

		[XmlElement]
		public List<Guid> FullUserLicenses { get; set; }
		[XmlElement]
		public List<Guid> ReadOnlyUserLicenses { get; set; }

		[XmlElement]
		public List<Parameter> Parameters { get; set; }
		public class Parameter
		{
			[XmlAttribute]
			public string Name { get; set; }
			[XmlAttribute]
			public string Value { get; set; }
		}
		[XmlIgnore]
		public string this[ string parameter ]
		{
			get
			{
				foreach( Parameter p in Parameters )
				{
					// Names match ignoring case, so "Seats" and "SEATS" refer to one parameter.
					if( string.Compare( p.Name, parameter, true ) == 0 )
					{
						return p.Value;
					}
				}
				return null;
			}
			set
			{
				foreach( Parameter p in Parameters )
				{
					if( string.Compare( p.Name, parameter, true ) == 0 )
					{
						// Assigning null removes the entry, and returning right after Remove keeps
						// the foreach from going on over the changed list.
						if( value == null )
						{
							Parameters.Remove( p );
						}
						else
						{
							p.Value = value;
						}
						return;
					}
				}
				// An unknown name is appended even when the value is null.
				Parameters.Add( new Parameter(){ Name = parameter, Value = value } );
			}
		}

		#endregion

		public void ImportCore( string base64data )
		{
			CoreBlob = Convert.FromBase64String( base64data );
			_core = FromBinary<DRABETROCoreLicence>( CoreBlob );
		}

		static string reassurance()
		{
			// Joins the parts in the order c1, c2, c4, c3, c5, c6, which is not their numeric
			// order.
			return ( c1 + c2 + c4 + c3 + c5 + c6 );
		}
		static string c1 =
"<RSA_KEY_BLOB_PART_1>";
		static string c2 =
"<RSA_KEY_BLOB_PART_2>";
				static string c3 =
"<RSA_KEY_BLOB_PART_3>";
						static string c4 =
"<RSA_KEY_BLOB_PART_4>";
								static string c5 =
"<RSA_KEY_BLOB_PART_5>";
										static string c6 =
"<RSA_KEY_BLOB_PART_6>";
	}
}
