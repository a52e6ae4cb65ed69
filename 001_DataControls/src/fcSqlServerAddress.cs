/*
 * Holds one SQL Server target. Address gives a connection form with ",port", and ToString gives a
 * display form with ":port" and " *" when flagged; both drop port 1433 and prefer name over
 * cAddress.
 */
namespace DataControls {
	public class fcSqlServerAddress {

		public string cAddress;
		public string name;
		public string port;
		public bool flagged = false;
		public object Tag;

		public override string ToString() {
			string res = name == null || name.Length == 0 ? cAddress : name + " [" + cAddress + ']';
			if (port != null && port != "1433") res += ':' + port;
			if (flagged) res += " *";
			return res;
		}
		
		public string Address {
			get {
				string res = name == null || name.Length == 0 ? cAddress : name;
				if (port != null && port != "1433") res += ',' + port;
				return res;
			}
			set {
				// Comma and colon both split, so "db1:1500" and "db1,1500" set port 1500, and a
				// bare host clears port.
				string[] fill = value.Split(',',':');
				if (fill.Length == 1) {
					cAddress = fill[0];
					port = null;
					return;
				}
				cAddress = fill[0];
				port = fill[1];
			}
		}

		public override int GetHashCode() {
			string txt = cAddress;
			if (port != null) txt += port;
			return txt.GetHashCode();
		}

		public override bool Equals(object obj) {
			string me = cAddress;
			if (port != null) me += port;
			fcSqlServerAddress that = obj as fcSqlServerAddress;
			string them = that.cAddress;
			if (that.port != null) them += that.port;
			return me == them;
		}
	}
}
