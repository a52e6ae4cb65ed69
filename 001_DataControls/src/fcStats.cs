using System;
using System.Collections;
using System.Data;

namespace DataControls {

	/// <summary>
	/// Keeps, per chosen column, a table of each distinct value and how many source rows hold it.
	/// Added and deleted rows, column edits and rejected changes update it live.
	/// </summary>
	public class fcStats {

		/// <summary>
		/// Both arrays are indexed by column ordinal; null means no statistics for that column.
		/// </summary>
		private DataTable[] cache;
		private DataView[] view;
		private DataTable source;

		public fcStats(DataTable source) {
			this.source = source;
			cache = new DataTable[source.Columns.Count];
			view = new DataView[source.Columns.Count];
			source.RowDeleting += new System.Data.DataRowChangeEventHandler(source_RowDeleting);
			source.ColumnChanging += new System.Data.DataColumnChangeEventHandler(source_ColumnChanging);
			source.RowChanging += new System.Data.DataRowChangeEventHandler(source_RowChanging);
			source.RowChanged += new System.Data.DataRowChangeEventHandler(source_RowChanged);
		}

		/// <summary>
		/// hand me null to stop collecting statistics for a column
		/// </summary>
		public DataTable this[object column] {
			// Built on first request by counting every row, then cached. Later calls return the
			// same live table.
			get {
				DataColumn dc;
				if (column is string) dc = source.Columns[column as string];
				else if (column is DataColumn) dc = column as DataColumn;
				else dc = source.Columns[Convert.ToInt32(column)];
				if (cache[dc.Ordinal] != null) return cache[dc.Ordinal];
				Hashtable count = new Hashtable();
				object key;
				int c;
				foreach (DataRow row in source.Rows) {
					key = row[dc];
					c = count.ContainsKey(key) ? Convert.ToInt32(count[key]) : 0;
					count[key] = c + 1;
				}
				DataTable res = new DataTable(dc.ColumnName);
				{
					DataColumn dcVal = res.Columns.Add("Value", dc.DataType);
					dcVal.AllowDBNull = dc.AllowDBNull;
					dcVal.ReadOnly = true;
					res.Columns.Add("Count", typeof(int)).AllowDBNull = false;
					foreach (object value in count.Keys) res.Rows.Add(new object[] {value, count[value]});
					cache[dc.Ordinal] = res;
					DataView dv = new DataView(res);
					// Sorting on Value lets FindRows look up a value's count row.
					dv.Sort = "Value";
					view[dc.Ordinal] = dv;
				}
				return res;
			}
			set {
				if (value == null) {
					DataColumn dc;
					if (column is string) dc = source.Columns[column as string];
					else if (column is DataColumn) dc = column as DataColumn;
					else dc = source.Columns[Convert.ToInt32(column)];
					cache[dc.Ordinal] = null;
					view[dc.Ordinal] = null;
					return;
				}
				throw new Exception("You can only set a statistics table to null (C#) or Nothing (VB), in which case statistics are no longer kept for the specified column");
			}
		}

		public void Stop() {
			foreach (DataColumn dc in source.Columns) this[dc] = null;
		}

		private void source_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e) {
			DataTable tbl;
			DataView dw;
			object value;
			int c;
			foreach (DataColumn dc in source.Columns) {
				tbl = cache[dc.Ordinal];
				if (tbl != null) {
					dw = view[dc.Ordinal];
					value = e.Row[dc];
					foreach (DataRowView drv in dw.FindRows(value)) {
						c = Convert.ToInt32(drv[1]);
						// A count reaching zero removes its row; for example, a count of 1 is
						// deleted instead of being set to 0.
						if (c <= 1) {
							drv.Delete();
							break;
						} else {
							drv[1] = c - 1;
						}
					}
				}
			}
		}

		/// <summary>
		/// A rejected change takes back the counts of the current values the row held; the values
		/// it returns to are counted again in source_RowChanged.
		/// </summary>
		private void source_RowChanging(object sender, System.Data.DataRowChangeEventArgs e) {
			if (e.Action != DataRowAction.Rollback || e.Row.RowState == DataRowState.Deleted) return;
			foreach (DataColumn dc in source.Columns) {
				if (cache[dc.Ordinal] == null) continue;
				foreach (DataRowView drv in view[dc.Ordinal].FindRows(e.Row[dc, DataRowVersion.Current])) {
					int c = Convert.ToInt32(drv[1]);
					if (c <= 1) drv.Delete();
					else drv[1] = c - 1;
					break;
				}
			}
		}

		/// <summary>
		/// A row is counted once it is in the table: when it is added, or when a rejected change
		/// leaves it there.
		/// </summary>
		private void source_RowChanged(object sender, System.Data.DataRowChangeEventArgs e) {
			if ((e.Action != DataRowAction.Add && e.Action != DataRowAction.Rollback) || e.Row.RowState == DataRowState.Detached) return;
			foreach (DataColumn dc in source.Columns) {
				DataTable tbl = cache[dc.Ordinal];
				if (tbl == null) continue;
				object value = e.Row[dc];
				int c = 1;
				foreach (DataRowView drv in view[dc.Ordinal].FindRows(value)) {
					c += Convert.ToInt32(drv[1]);
					drv[1] = c;
				}
				if (c == 1) tbl.Rows.Add(new object[] {value, c});
			}
		}

		private void source_ColumnChanging(object sender, System.Data.DataColumnChangeEventArgs e) {
			DataTable tbl = cache[e.Column.Ordinal];
			// A new row is counted when it is added, not while its columns are set.
			if (tbl == null || e.Row.RowState == DataRowState.Detached) return;
			DataView dw = view[e.Column.Ordinal];
			object value = e.Row[e.Column];
			int c = 0;
			foreach (DataRowView drv in dw.FindRows(value)) {
				c = Convert.ToInt32(drv[1]);
				if (c <= 1) {
					drv.Delete();
					break;
				} else {
					drv[1] = c - 1;
				}
			}
			// Adds one for the new value. c stays 1 only if no row for it exists, in which case a
			// new row with count 1 is added.
			value = e.ProposedValue;
			c = 1;
			foreach (DataRowView drv in dw.FindRows(value)) {
				c += Convert.ToInt32(drv[1]);
				drv[1] = c;
			}
			if (c == 1) tbl.Rows.Add(new object[] {value, c});
		}
	}
}
