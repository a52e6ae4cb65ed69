/*
 * Generates pseudo-random ints by xor-shifting a seed taken from the clock or given by the caller.
 */
using System;

namespace DataControls
{
	public class fcPRN
	{
		public fcPRN()
		{
			DateTime dt = DateTime.Now;
			_seed = 10000 + dt.Millisecond * dt.Day;
		}
		
		public fcPRN( int seed )
		{
			_seed = seed;
		}

		public int Next
		{
			get
			{
				this._seed ^= this._seed << 14 & 65535;
				this._seed ^= this._seed >> 7;
				this._seed ^= this._seed << 5 & 65535;
				// A zero seed would repeat forever, so it is replaced.
				if( this._seed == 0 )
				{
					this._seed = 12345;
				}
				return this._seed;
			}
		}

		int _seed;
	}
}
