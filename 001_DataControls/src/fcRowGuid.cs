using System;

namespace DataControls
{
	/// <summary>
	/// A row's uniqueidentifier. ToString gives the quoted SQL literal, so callers paste it into
	/// SQL as it is.
	/// </summary>
	public class fcRowGuid
	{
		private Guid guid;

		public static readonly fcRowGuid Empty = new fcRowGuid(Guid.Empty);

		public fcRowGuid(Guid guid)
		{
			this.guid = guid;
		}

		/// <summary>
		/// Takes a Guid, a fcRowGuid or a Guid's string; DBNull and null give the empty Guid.
		/// </summary>
		public fcRowGuid(object value)
		{
			if (value is Guid)
				guid = (Guid)value;
			else if (value is fcRowGuid)
				guid = ((fcRowGuid)value).guid;
			else if (value is string)
				guid = new Guid((string)value);
			else
				guid = Guid.Empty;
		}

		public static fcRowGuid NewGuid()
		{
			return new fcRowGuid(Guid.NewGuid());
		}

		public bool isEmpty
		{
			get { return guid == Guid.Empty; }
		}

		public Guid Guid
		{
			get { return guid; }
		}

		public static bool operator ==(fcRowGuid a, fcRowGuid b)
		{
			if ((object)a == null || (object)b == null)
				return (object)a == (object)b;
			return a.guid == b.guid;
		}

		public static bool operator !=(fcRowGuid a, fcRowGuid b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			if (obj is fcRowGuid)
				return guid == ((fcRowGuid)obj).guid;
			if (obj is Guid)
				return guid == (Guid)obj;
			return false;
		}

		public override int GetHashCode()
		{
			return guid.GetHashCode();
		}

		public override string ToString()
		{
			return "'" + guid.ToString() + "'";
		}
	}
}
