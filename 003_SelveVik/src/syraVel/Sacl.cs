using System;

namespace SelveVik.syraVel
{
	/// <summary>
	/// A system audit list built on Acl.
	/// </summary>
	public class Sacl : Acl
	{
		public Sacl() : base()
		{
		}
		
		/// <summary>
		/// Internal constructor for an already existing Sacl pointer in memory
		/// </summary>
		internal Sacl(IntPtr pacl) : base(pacl)
		{
		}

		/// <summary>
		/// Prepares the local aces for being sent into the ACL.
		/// </summary>
		protected override void PrepareAcesForACL()
		{
		}

	}
}
