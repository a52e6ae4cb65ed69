/*
 * Windows access mask bits as a flags enum, covering COM rights, standard rights, system security,
 * maximum allowed and the generic rights.
 */
using System;

namespace SelveVik.syraVel
{
	[Flags]
	public enum AccessMask : long
	{
		// Component services
		COM_RIGHTS_EXECUTE = 1,
		COM_RIGHTS_SAFE_FOR_SCRIPTING = 2,

		// Standard constants
		DELETE					= 0x00010000,	//(65536)
		READ_CONTROL			= 0x00020000,	//(131072)
		WRITE_DAC				= 0x00040000,	//(262144)
		WRITE_OWNER				= 0x00080000,	//(524288)
		SYNCHRONIZE				= 0x00100000,	//(1048576)

		/// <summary>
		/// Equals DELETE | READ_CONTROL | WRITE_DAC | WRITE_OWNER.
		/// </summary>
		STANDARD_RIGHTS_REQUIRED = 0x000F0000, //(983040)
		/// <summary>
		/// These three share READ_CONTROL's value, so combining them adds nothing beyond
		/// READ_CONTROL.
		/// </summary>
		STANDARD_RIGHTS_READ		= READ_CONTROL,
		STANDARD_RIGHTS_WRITE		= READ_CONTROL,
		STANDARD_RIGHTS_EXECUTE		= READ_CONTROL,
		/// <summary>
		/// STANDARD_RIGHTS_REQUIRED plus SYNCHRONIZE.
		/// </summary>
		STANDARD_RIGHTS_ALL		= 0x001F0000, //(2031616)

		SPECIFIC_RIGHTS_ALL     = 0x0000FFFF, //(65535)

		// AccessSystemAcl access type
		ACCESS_SYSTEM_SECURITY  = 0x01000000, //(16777216)

		// MaximumAllowed access type
		MAXIMUM_ALLOWED         = 0x02000000, //(33554432)

		//  These are the generic rights.
		GENERIC_READ            = 0x80000000,
		GENERIC_WRITE           = 0x40000000,
		GENERIC_EXECUTE         = 0x20000000,
		GENERIC_ALL             = 0x10000000,
	}
}
