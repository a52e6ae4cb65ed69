/*
 * Keeps one application-wide DataSet that mirrors a SQL Server database, caches it as an XML file
 * beside the program, and binds Windows Forms controls to its rows. The first instance built
 * becomes the shared manifest, and later instances forward connection, file name, DataSet and save
 * calls to it, so all of them see the same tables. SyncWithServer compares row _ID and _TS values
 * on both sides. It builds one batch of SQL for the server, rewrites the local rows, records the
 * sync time in the _Synch table and then calls Save to write the XML cache. Bindings registered
 * through Bind are grouped by owning control, so a form can load, save, check or drop just its own
 * fields. Tree and list controls are filled from tables, with lookup hashtables kept in their Tag.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DataControls
{
	/// <summary>
	/// Exposes the shared DataSet as a list source: GetList and ContainsListCollection forward to
	/// it, so binding code can treat the manifest like the DataSet itself.
	/// </summary>
	[
	DefaultProperty("SQLConnection"),
	ToolboxItem(true),
	DesignTimeVisible(true)
	]
	public class fcManifest : System.ComponentModel.Component, IListSource
	{
		/// <summary>
		/// Backing delegate for the datachanged event; OnDataChanged invokes it with the binding
		/// that changed.
		/// </summary>
		private fcDataChanged dataChangedHandlers;
		public event fcDataChanged datachanged
		{
			add{ dataChangedHandlers += value; }
			remove{ dataChangedHandlers -= value; }
		}
		/// <summary>
		/// Set by the first constructor call and assigned nowhere else, so every forwarding
		/// property reaches the same object.
		/// </summary>
		private static fcManifest appManifest;
		/// <summary>
		/// True while Save or SyncWithServer runs; callers can poll it together with lastMessage to
		/// show progress.
		/// </summary>
		public bool busy;
		private Container components;
		private DataSet dataSet;
		/// <summary>
		/// fcBinding objects from AddBinding, in registration order; ResetBindings and ResetBinding
		/// take them out again.
		/// </summary>
		private ArrayList bindings = new ArrayList();
		private bool dirty;
		public string lastMessage;
		private StreamWriter log;
		/// <summary>
		/// Maps each DataTable shown in a tree by Populate to its root fcDataTreeNode, so
		/// OnRowChanged can route row changes to that tree; created on the first tree Populate.
		/// </summary>
		private Hashtable populatedNodes;
		private SqlConnection serverConnection;
		private string sql_connection_string;
		/// <summary>
		/// Registry key from the application theme, holding the connection string under
		/// "SQLConnection".
		/// </summary>
		private RegistryKey store;
		private string xml_filename;

		public fcManifest()
		{
			InitializeComponent();

			// The first manifest becomes the shared one and reads its connection string from the
			// registry, falling back from "SQLConnection" to "SQLServer" and then to an empty
			// string. Later instances pick up the shared DataSet, which runs a sync if the shared
			// one has none yet.
			if (appManifest == null)
			{
				appManifest = this;
				this.store = fcTheme.AppTheme().RegistryKey;
				sql_connection_string = store.GetValue("SQLConnection", store.GetValue("SQLServer","")).ToString();
			}
			else
			{
				dataSet = appManifest.DataSet;
			}
		}

		/// <summary>
		/// Gives the binding a back-reference to this manifest, then either fills the control from
		/// its row at once or, when the binding is not bound to data, disables the control so the
		/// field cannot be edited.
		/// </summary>
		public void    AddBinding(fcBinding b)
		{
			bindings.Add(b);
			b.manifest = this;

			if(b.IsBound)
			{
				b.Load();
			}
			else
			{
				b.Control.Enabled = false;
			}
		}

		[Browsable(false)]
		public static fcManifest AppManifest
		{
			get
			{
				// When no manifest exists yet, the new instance becomes the shared one through its
				// constructor, so later calls return that same object.
				if(appManifest != null)return appManifest;
				// Return empty manifest so no irritating "no db manifest found" is popped up
				return new fcManifest();
			}
		}

		/// <summary>
		/// Indexes the current rows of a filtered, sorted view by the value in keyColumn; a null
		/// filter or sort means none. Duplicate keys keep the last row in view order, and a null
		/// table gives null.
		/// </summary>
		public Hashtable AsHashtable(DataTable table, int keyColumn, string filter, string sort)
		{
			Hashtable rv = new Hashtable();

			if (table == null) return null;

			DataView view = new DataView(table, filter==null?"":filter, sort==null?"":sort, DataViewRowState.CurrentRows);

			foreach(DataRowView row in view)
			{
				rv[row[keyColumn]] = row;
			}

			return rv;
		}

		/// <summary>
		/// Same as the overload above but also appends each DataRowView to addTo in view order,
		/// which is how Populate fills a list control's items while building its lookup table.
		/// </summary>
		public Hashtable AsHashtable(DataTable table, int keyColumn, string filter, string sort, IList addTo)
		{
			Hashtable rv = new Hashtable();

			if (table == null) return null;

			DataView view = new DataView(table, filter==null?"":filter, sort==null?"":sort, DataViewRowState.CurrentRows);

			foreach(DataRowView row in view)
			{
				rv[row[keyColumn]] = row;
				addTo.Add(row);
			}

			return rv;
		}

		/// <summary>
		/// Each Bind overload wraps the control in a new fcBinding for one column of the row and
		/// registers it through AddBinding, which may load the value straight away.
		/// </summary>
		public void Bind(CheckBox control, DataRowView data, string column)
		{
			AddBinding(new fcBinding(control, data, column));
		}

		public void Bind(ComboBox control, DataRowView data, string column)
		{
			AddBinding(new fcBinding(control, data, column));
		}

		public void Bind(Control control, DataRowView data, string column)
		{
			AddBinding(new fcBinding(control, data,column));
		}

		public void Bind(DateTimePicker control, DataRowView data, string column)
		{
			AddBinding(new fcBinding(control,data,column));
		}

		public void Bind(fcDropTree control, DataRowView data, string column)
		{
			AddBinding(new fcBinding(control, data, column));
		}

		public void Bind(ListBox control, DataRowView data, string column)
		{
			AddBinding(new fcBinding(control, data, column));
		}

		/// <summary>
		/// True when any binding placed under owner reports a change coming from the database;
		/// ChangedByUser below does the same test for edits made in the control.
		/// </summary>
		public bool ChangedByDB(Control owner)
		{
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner) && b.ChangedByDB)return true;
			}
			return false;
		}

		public bool ChangedByUser(Control owner)
		{
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner) && b.ChangedByUser)return true;
			}
			return false;
		}

		public bool    ContainsListCollection
		{
			get
			{
				return ((IListSource)dataSet).ContainsListCollection;
			}
		}

		/// <summary>
		/// Builds a CREATE TABLE script with one line per column and marks the first column PRIMARY
		/// KEY. Each column text starts with a comma, which Substring(1) strips from the first. For
		/// a table Item with Id (int, no nulls) and Name (string, MaxLength 50) the body reads [Id]
		/// int NOT NULL PRIMARY KEY, [Name] nvarchar(50) NULL.
		/// </summary>
		public static string CreateTableScript(DataTable dt)
		{
			string columns = "";
			bool first = true;
			foreach(DataColumn col in dt.Columns)
			{
				columns += ",\r\n\t"+QuoteName(col.ColumnName)+" "+SqlServerDataType(col)+(col.AllowDBNull?" NULL":" NOT NULL");
				if(first)
				{
					first = false;
					columns += " PRIMARY KEY";
				}
			}
			return "CREATE TABLE "+QuoteName(dt.TableName)+"\r\n("+columns.Substring(1)+"\r\n)";
		}

		/// <summary>
		/// Non-shared instances read the shared DataSet. The shared one syncs on first access when
		/// it has none, so this getter can block on network and file work, and it may still return
		/// null if no connection could be made.
		/// </summary>
		public DataSet DataSet
		{
			get
			{
				if(appManifest != this)return appManifest.DataSet;
				if(dataSet == null)SyncWithServer();
				return dataSet;
			}
		}

		protected override void	Dispose(bool disposing)
		{
			if(disposing && components != null)components.Dispose();
			base.Dispose (disposing);
		}

		/// <summary>
		/// Accepts each side as a table name, a DataTable or a DataColumn. It looks for a relation
		/// named Parent_Child, then for any relation between the two tables, then builds one from a
		/// foreign key on the child that points at the parent. Last, when both arguments are
		/// columns, it adds a new Parent_Child relation joining them; otherwise it returns null.
		/// </summary>
		public DataRelation FindRelation(object parent, object child)
		{
			DataTable TParent = null;
			if(parent is string)TParent = this[parent as string];
			else if(parent is DataTable)TParent = parent as DataTable;
			else if(parent is DataColumn)TParent = (parent as DataColumn).Table;
			if(TParent == null)return null;

			DataTable TChild = null;
			if(child is string)TChild = this[child as string];
			else if(child is DataTable)TChild = child as DataTable;
			else if(child is DataColumn)TChild = (child as DataColumn).Table;
			if(TChild == null)return null;

			// For parent Customer and child Order the name tried is Customer_Order.
			string rlname = TParent.TableName+"_"+TChild.TableName;
			if(dataSet.Relations.Contains(rlname))return dataSet.Relations[rlname];

			foreach(DataRelation rl in dataSet.Relations)
			{
				if(rl.ParentTable==TParent && rl.ChildTable==TChild)return rl;
			}

			ForeignKeyConstraint ck = null;
			foreach(Constraint cn in TChild.Constraints)
			{
				if(cn is ForeignKeyConstraint)
				{
					ck = cn as ForeignKeyConstraint;
					if(ck.RelatedTable == TParent)
					{
						return dataSet.Relations.Add(ck.RelatedColumns, ck.Columns);
					}
				}
			}

			if(parent is DataColumn && child is DataColumn)return dataSet.Relations.Add(rlname,parent as DataColumn,child as DataColumn);
			return null;
		}

		public IList GetList()
		{
			return ((IListSource)dataSet).GetList();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}


		public bool IsDirty
		{
			get{return dirty;}
			set{dirty = value;}
		}

		/// <summary>
		/// Reloads every binding placed under owner from its data row, whether or not the user
		/// changed it; UpdateBoundFields skips the changed ones.
		/// </summary>
		public void LoadBoundFields(Control owner)
		{
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner))b.Load();
			}
		}

		/// <summary>
		/// Opens sync.log in the working directory on first use, replacing any earlier file, and
		/// flushes each entry so it reaches disk at once. Every message also becomes lastMessage,
		/// and failures while logging are ignored so they cannot stop a sync.
		/// </summary>
		void Log(string message, string additional)
		{
			try
			{
				if (log == null)
				{
					log = new StreamWriter("sync.log",false);
				}
				lastMessage = message;
				log.WriteLine(message);
				if(additional != null)log.Write(additional);
				log.Flush();
			}
			catch{}
		}

		void Log(string message)
		{
			Log(message, null);
		}

		/// <summary>
		/// Resolves a column given by name, as a DataColumn, or as anything convertible to an
		/// ordinal. An unknown name gives null from the column collection; a value that can't be
		/// converted, or an ordinal out of range, gives null through the catch.
		/// </summary>
		public static DataColumn MapDataColumn(DataTable source, object col)
		{
			if(col is string)return source.Columns[col as string];
			if(col is DataColumn)return col as DataColumn;
			if(col == null)return null;
			try
			{
				return source.Columns[Convert.ToInt32(col)];
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Marks the manifest dirty so IsDirty shows unsaved work, then raises datachanged with the
		/// binding that changed.
		/// </summary>
		internal void OnDataChanged(fcBinding source)
		{
			dirty = true;
			fcDataChangedArgs e = new fcDataChangedArgs();
			e.binding = source;
			if(dataChangedHandlers!=null)dataChangedHandlers(this,e);
		}

		/// <summary>
		/// Forwards a row change to the tree root built for the row's table. Rows with no table,
		/// tables never shown in a tree, and calls before any tree Populate are ignored.
		/// </summary>
		public void	OnRowChanged(DataRowAction action, DataRow r)
		{
			if(populatedNodes == null)return;
			DataTable t = r.Table;
			if(t == null)return;
			fcDataTreeNode n = populatedNodes[t] as fcDataTreeNode;
			if(n == null)return;
			n.OnRowChanged(action, r);
		}

		/// <summary>
		/// Builds a root node for the table, then one child node per row directly under it. When
		/// parentField is given, each child is moved under its parent row's node by Reparent. The
		/// children are copied to a list first because moving them changes node.Nodes, which would
		/// otherwise be enumerated while it changes. The root is kept in populatedNodes so later
		/// row changes reach it.
		/// </summary>
		public fcDataTreeNode Populate(fcTreeView tree, string Root, string table, object displayField, object idField, object parentField, int rootImageIndex, int parentImageIndex, int leafImageIndex, Type form)
		{
			if(populatedNodes == null)populatedNodes = new Hashtable();

			tree.BeginUpdate();
			DataTable source = this[table];
			DataColumn dcDisplay = MapDataColumn(source, displayField);
			DataColumn dcParent = MapDataColumn(source, parentField);
			DataColumn dcID = MapDataColumn(source, idField);
			fcDataTreeNode node = new fcDataTreeNode(tree.Nodes, Root, source, dcID, dcParent, dcDisplay, parentImageIndex+1, parentImageIndex, leafImageIndex, form);
			populatedNodes[source] = node;
			foreach(DataRow row in source.Rows)new fcDataTreeNode(node,row);
			if(parentField != null)
			{
				System.Collections.ArrayList temp = new ArrayList();
				// Copy taken before any Reparent call, so every original child is visited once.
				temp.AddRange(node.Nodes);
				foreach(fcDataTreeNode n in temp)n.Reparent(node);
			}
			tree.EndUpdate();
			return node;
		}

		/// <summary>
		/// Refills the combo box with the table's rows sorted by sortCol, or by the display column
		/// when sortCol is null. Tag gets a hashtable from ID value to DataRowView so a caller can
		/// find the item for a stored ID. A missing table leaves the box empty.
		/// </summary>
		public void Populate(ComboBox dest, string table, object displayCol, object idCol, object sortCol)
		{
			dest.Items.Clear();
			DataTable source = this[table];
			if(source == null) return;
			DataColumn dcDisplay = MapDataColumn(source, displayCol);
			DataColumn dcID = MapDataColumn(source, idCol);
			DataColumn dcSort = sortCol == null ? dcDisplay : MapDataColumn(source, sortCol);
			Hashtable ht = this.AsHashtable(source, dcID.Ordinal,null, dcSort.ColumnName, dest.Items);
			dest.Tag = ht;
			dest.DisplayMember = dcDisplay.ColumnName;
			dest.ValueMember = dcID.ColumnName;
		}

		/// <summary>
		/// Same as the combo box version, but always sorted by the display column.
		/// </summary>
		public void Populate(ListBox dest, string table, object displayCol, object idCol)
		{
			dest.Items.Clear();
			DataTable source = this[table];
			if(source == null) return;
			DataColumn dcDisplay = MapDataColumn(source, displayCol);
			DataColumn dcID = MapDataColumn(source, idCol);
			Hashtable ht = this.AsHashtable(source, dcID.Ordinal,null, dcDisplay.ColumnName, dest.Items);
			dest.Tag = ht;
			dest.DisplayMember = dcDisplay.ColumnName;
			dest.ValueMember = dcID.ColumnName;
		}

		/// <summary>
		/// Adds a DataRelation for each foreign key constraint that no existing relation uses as
		/// its child key constraint, created without constraints because the key already exists.
		/// Names follow Parent_Child, with a counter added on a clash: Order_Line, then
		/// Order_Line_1, then Order_Line_2.
		/// </summary>
		public void RepairRelations()
		{
			Hashtable onames = new Hashtable();
			foreach(DataRelation dr in dataSet.Relations) if(dr.ChildKeyConstraint != null) onames.Add(dr.ChildKeyConstraint.ConstraintName, dr);
			foreach(DataTable t in dataSet.Tables)
			{
				foreach(Constraint c in t.Constraints)
				{
					if(c is ForeignKeyConstraint)
					{
						ForeignKeyConstraint fk = c as ForeignKeyConstraint;
						DataRelation dr = onames[fk.ConstraintName] as DataRelation;
						if(dr == null)
						{
							string name = fk.RelatedTable.TableName+"_"+t.TableName;
							for(int i=1; dataSet.Relations.Contains(name);)
							{
								name = string.Format("{0}_{1}_{2}",fk.RelatedTable.TableName, t.TableName, i++);
							}
							dr = dataSet.Relations.Add(name, fk.RelatedColumns, fk.Columns, false);
							onames.Add(fk.ConstraintName, dr);
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects matches first and removes them in a second pass, since changing bindings while
		/// enumerating it would throw; each binding removes itself through RemoveFrom.
		/// </summary>
		public void ResetBindings(Control owner)
		{
			ArrayList removeBindings = new ArrayList();
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner))removeBindings.Add(b);
			}
			foreach(fcBinding b in removeBindings)
			{
				b.RemoveFrom(bindings);
			}
		}

		public void ResetBinding(Control owner, Control bound)
		{
			ArrayList removeBindings = new ArrayList();
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner) && b.Control == bound)removeBindings.Add(b);
			}
			foreach(fcBinding b in removeBindings)
			{
				b.RemoveFrom(bindings);
			}
		}

		/// <summary>
		/// Clears dirty before writing; only the shared instance writes and others forward. The
		/// connection string goes back to the registry, then the DataSet with its schema is written
		/// to a .tmp file beside the target. Only after that write succeeds is the old file deleted
		/// and the temp file moved into place, so a failed write leaves the previous cache as it
		/// was. Errors go to lastMessage and the Windows event log.
		/// </summary>
		public void Save()
		{
			dirty = false;
			if(appManifest == this)
			{
				if(dataSet!=null)
				{
					busy = true;
					bool retVal = true;
					lastMessage = "Saving database...";
					store = fcTheme.AppTheme().RegistryKey;
					store.SetValue("SQLConnection", sql_connection_string);
					// Without a file name only the registry is updated.
					if(XMLFilename != null && XMLFilename.Length > 0)
					{
						try
						{
							string tempFile = Path.Combine(Path.GetDirectoryName(XMLFilename), Path.GetFileNameWithoutExtension(XMLFilename)+".tmp");
							if(File.Exists(tempFile))File.Delete(tempFile);
							dataSet.WriteXml(tempFile, XmlWriteMode.WriteSchema);
							File.Delete(XMLFilename);
							File.Move(tempFile, XMLFilename);
						}
						catch(Exception ex)
						{
							lastMessage = ex.Message+". See EventLog for details";
							System.Diagnostics.EventLog.WriteEntry("DataControls", "Could not write data manifest "+XMLFilename+"\r\n"+ex.Message+"\r\n"+ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
							retVal = false;
						}
					}
					if(retVal)lastMessage = "Done saving database at "+DateTime.Now.ToString("HH:mm:ss");
					// busy stays true one second longer while the final message shows.
					System.Threading.Thread.Sleep(1000);
					busy = false;
				}
			}
			else
			{
				appManifest.Save();
			}
		}

		/// <summary>
		/// Saves every binding under owner into its row, then reports one Change on parentRow so a
		/// tree showing that table can refresh. parentRow is read from each binding in turn,
		/// whatever its owner, so it ends as the row of the last registered binding.
		/// </summary>
		public void SaveBoundFields(Control owner)
		{
			DataRow parentRow = null;
			foreach(fcBinding b in bindings)
			{
				parentRow = b.data.Row;
				if(b.IsChildOf(owner))b.Save();
			}
			if(parentRow != null)OnRowChanged(DataRowAction.Change, parentRow);
		}

		/// <summary>
		/// Copies the user's edits into another row dr, but only for columns where dr still holds
		/// the value the binding last saved, compared as strings. If a binding saved Red and the
		/// user typed Blue, a dr reading Red becomes Blue and one reading Green stays Green. A tree
		/// refresh is raised only when something was copied.
		/// </summary>
		public void SaveBoundFieldsWhereSame(Control owner, DataRow dr)
		{
			bool flush = false;
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner) && b.ChangedByUser)
				{
					if(dr[b.ColumnName].ToString() == b.SavedValue.ToString())
					{
						dr[b.ColumnName] = b.DisplayedValue;
						flush = true;
					}
				}
			}
			if(flush)OnRowChanged(DataRowAction.Change, dr);
		}

		/// <summary>
		/// Builds a joined result table from columns of several tables. Each fcSelectColumn adds
		/// its destination column to rv, and source tables without rows are dropped. Tables already
		/// keyed as parents by preferred_relations (given as names or DataRelations), or related to
		/// the first source table, are read through parent lookups in rels. Unrelated tables join
		/// ins and are combined row by row.
		/// </summary>
		public DataTable Select(fcSelectColumnList columns, ArrayList preferred_relations)
		{
			if(columns == null || columns.Count==0)return null;

			// collect destination columns and source tables involved
			DataTable rv = new DataTable();
			ArrayList dest_columns = new ArrayList();
			ArrayList src_tables = new ArrayList();
			Hashtable rels = new Hashtable();
			foreach(fcSelectColumn col in columns)
			{
				DataColumn destcol = col.DestColumn(rv);
				dest_columns.Add(destcol);
				DataTable src_table = col.SourceColumn.Table;
				if(src_table.Rows.Count>0 && !src_tables.Contains(src_table))
				{
					src_tables.Add(src_table);
				}
			}
			if(preferred_relations != null)
			{
				foreach(object o in preferred_relations)
				{
					DataRelation dr = null;
					if(o is string)dr = dataSet.Relations[o as string];
					else dr = o as DataRelation;
					rels[dr.ParentTable] = dr;
				}
			}

			ArrayList ins = new ArrayList();
			ArrayList pos = new ArrayList();
			bool added_another = false;

			foreach(DataTable dt in src_tables)
			{
				if(ins.Count==0)
				{
					ins.Add(dt);
					pos.Add(0);
					added_another = true;
				}
				else
				{
					if(dt.Rows.Count==0)continue;				// skip tables with no rows
					else if(rels.ContainsKey(dt))continue;	// skip tables that are already in the relations hash
					else if(ins.Contains(dt))continue;			// also skip tables that are already in the list

					// examine the relations between this table and the first table
					DataRelation dr = FindRelation(dt, src_tables[0] as DataTable);
					
					// if not related, add it automatically, else add to relations hash
					if(dr == null)
					{
						ins.Add(dt);
						pos.Add(0);
						added_another = true;
					}
					else
					{
						rels[dr.ParentTable] = dr;
					}
				}
			}

			// ins and pos act like an odometer: each pass builds one output row from the current
			// row of every table, then advances the first table's position and carries into the
			// next when it wraps to 0. With tables of 2 and 3 rows the positions run
			// (0,0),(1,0),(0,1),(1,1),(0,2),(1,2), six candidates. The loop ends when the carry
			// passes the last table, and a candidate is kept only if every table's columns pass
			// their filters.
			while(added_another)
			{
				bool carry = true;
				bool accept = true;
				DataRow newrow = rv.NewRow();

				for(int r=0; r<ins.Count;r++)
				{
					DataTable dt = ins[r] as DataTable;
					int index = (int)pos[r];
					DataRow drow = dt.Rows[index];
					// Once one table rejects the row, later tables are not tested, but positions
					// still advance.
					if(accept && !SelectColumnsInto(newrow, drow, columns, rels)) accept = false;
					if(carry)
					{
						index++;
						if(index>=dt.Rows.Count)index = 0;
						else carry = false;
						pos[r] = index;
					}
				}

				if(accept)rv.Rows.Add(newrow);
				if(carry)added_another = false;
			}
			return rv;
		}

		/// <summary>
		/// Copies this row's selected columns into dest_row and fails as soon as a filter rejects a
		/// value. Then, for each relation whose child is this table, it recurses into the parent
		/// rows so their columns are filled too. A row with no parent is tested with DBNull against
		/// the parent table's filters, so a filter that rejects nulls drops it.
		/// </summary>
		private bool SelectColumnsInto(DataRow dest_row, DataRow src_row, fcSelectColumnList columns, Hashtable relations)
		{
			DataTable src_table = src_row.Table;

			// do this table's columns
			foreach(fcSelectColumn c in columns)
			{
				DataColumn col = c.SourceColumn;
				if(col.Table!=src_table)continue;
				object val = src_row[col];
				if(c.ApplyFilter(val))dest_row[c.DestColumn(null)] = val;
				else return false;
			}

			// now other tables
			foreach(DataRelation dr in relations.Values)
			{
				if(dr.ChildTable != src_table)continue;
				bool no_rows = true;
				DataRow[] rows = src_row.GetParentRows(dr);
				foreach(DataRow r in rows)
				{
					if(! SelectColumnsInto(dest_row, r, columns, relations))return false;
					no_rows = false;
				}
				if(no_rows)
				{
					// now should we accept this row? apply all filters
					foreach(fcSelectColumn c in columns)
					{
						DataColumn col = c.SourceColumn;
						if(col.Table != dr.ParentTable)continue;
						if(!c.ApplyFilter(DBNull.Value))return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Runs one statement or batch on the shared connection and returns the affected row count;
		/// the connection stays open.
		/// </summary>
		public int    ServerCommand(string statement)
		{
			SqlCommand cmd = this.ServerConnection.CreateCommand();
			cmd.CommandText = statement;
			return cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Opens the connection from the stored string on first use and reopens it after
		/// ServerTable has closed it; an empty string gives null. When the first open fails with
		/// SQL error number 4060, the code reconnects with database, initial catalog or db pointed
		/// at master, creates the requested database and reopens with the original string. If any
		/// of that fails, the connection is dropped and null is returned.
		/// </summary>
		public SqlConnection ServerConnection
		{
			get
			{
				if(appManifest != this)return appManifest.ServerConnection;

				if(serverConnection == null)
				{
					if(sql_connection_string!=null && sql_connection_string.Length>0)
					{
						try
						{
							serverConnection = new SqlConnection(sql_connection_string);
							serverConnection.Open();
						}
						catch(SqlException nf)
						{
							if(nf.Number==4060)
							{
								string dbname = serverConnection.Database;
								string ConnStr = serverConnection.ConnectionString;
								// Server=s;Database=Stock;Integrated Security=true becomes
								// Server=s;Database=master;Integrated Security=true; and the name
								// is bracket-quoted with ] doubled for CREATE DATABASE.
								string[] list = ConnStr.Split(';');
								string newStr = "";
								foreach(string pair in list)
								{
									string[] list1 = pair.Split('=');
									switch(list1[0].Trim().ToLower())
									{
										case "database":
										case "initial catalog":
										case "db":
											newStr += list1[0]+"=master;";
											break;
										default:
											newStr += pair+";";
											break;
									}
								}

								serverConnection.ConnectionString = newStr;
								try
								{
									serverConnection.Open();
									SqlCommand c = serverConnection.CreateCommand();
									c.CommandText = "CREATE DATABASE ["+dbname.Replace("]","]]")+"]";
									c.ExecuteNonQuery();
									serverConnection.Close();

									serverConnection.ConnectionString = ConnStr;
									serverConnection.Open();
								}
								catch
								{
									serverConnection = null;
								}
							}
						}
					}
				}
				else if(serverConnection.State != ConnectionState.Open)
				{
					serverConnection.Open();
				}

				return serverConnection;

			}
			set
			{
				if(appManifest != this)appManifest.ServerConnection = value;
				else serverConnection = value;
			}
		}

		/// <summary>
		/// Fills a new table from a query and closes the connection afterwards; the next
		/// ServerConnection access reopens it.
		/// </summary>
		public DataTable ServerTable(string query)
		{
			SqlDataAdapter da = new SqlDataAdapter(query, this.ServerConnection);
			DataTable rv = new DataTable();
			da.Fill(rv);
			ServerConnection.Close();
			return rv;
		}

		/// <summary>
		/// On the shared manifest, setting this drops the cached connection. With no tables loaded
		/// yet, it also drops the DataSet and resets XMLFilename to empty. That setter then derives
		/// a file name from the new database and, when the name differs from the current one, reads
		/// the cache or syncs.
		/// </summary>
		public string SQLConnection
		{
			get
			{
				if(this == appManifest)return sql_connection_string;
				else return appManifest.SQLConnection;
			}
			set
			{
				if(this == appManifest)
				{
					sql_connection_string = value;
					serverConnection = null;

					if (value == null || value.Length==0) return;

					if(dataSet == null || dataSet.Tables.Count == 0)
					{
						// nothing much to do, sync will occur ondemand
						dataSet = null;
						XMLFilename = "";
						return;
					}
				}
				else
				{
					appManifest.SQLConnection = value;
				}
			}
		}

		/// <summary>
		/// Builds a CREATE TABLE statement from a DataTable's schema; computed columns become AS
		/// expressions, and an unlimited length (MaxLength -1) counts as 255. A column named _id
		/// becomes a key defaulting to NewID() and _ts a stamp defaulting to GetDate(), and both
		/// skip the identity, null and unique clauses. Each column line begins with a comma and
		/// line break, which Substring(3) strips from the first.
		/// </summary>
		public static string SqlCreateTableCommand(DataTable template)
		{
			string command = "CREATE TABLE "+QuoteName(template.TableName)+"\r\n(";
			string sql_columns = "";
			foreach(DataColumn column in template.Columns)
			{
				string colsql = "";
				colsql+= "\t"+QuoteName(column.ColumnName)+"\t";
				if(column.Expression != null && column.Expression.Length>0)
				{
					colsql += " AS "+column.Expression;
				}
				else
				{
					int len = column.MaxLength < 0 ? 255 : column.MaxLength; 
					switch(column.DataType.Name)
					{
						case "Boolean":	colsql += "bit";break;
						case "Byte":	colsql += "tinyint";break;
						case "Int16":	colsql += "smallint";break;
						case "Int32":	colsql += "int";break;
						case "Int64":	colsql += "bigint";break;
						case "Double":	colsql += "float";break;
						case "Single":	colsql += "real";break;
						case "Guid":	colsql += "uniqueidentifier";break;
						case "DateTime":colsql += "datetime";break;
						case "Array":
							colsql += "varbinary";
							if(len > 8000)
							{
								colsql += "image";
								break;
							}
							colsql += "varbinary("+len.ToString()+")";
							break;
						case "String":
							// A length of 1 gives nchar and over 4000 gives ntext, so a string
							// column with no limit becomes nvarchar(255).
							if(len == 1)
							{
								colsql += "nchar";
								break;
							}
							if(len > 4000)
							{
								colsql += "ntext";
								break;
							}
							colsql +="nvarchar("+len.ToString()+")";
							break;
						default: colsql += "image";break;
					}

					switch(column.ColumnName.ToLower())
					{
						case "_id":
							colsql += " DEFAULT NewID() ROWGUIDCOL NOT NULL PRIMARY KEY ";
							sql_columns += ",\r\n"+colsql;
							continue;
						case "_ts":
							colsql += " DEFAULT GetDate() NOT NULL ";
							sql_columns += ",\r\n"+colsql;
							continue;
					}

					if(column.AutoIncrement)colsql += " IDENTITY("+column.AutoIncrementSeed.ToString()+","+column.AutoIncrementStep.ToString()+")";
					if(column.AllowDBNull)colsql += " NULL";
					else colsql += " NOT NULL";
					if(column.Unique)colsql += " UNIQUE";
				}
				sql_columns += ",\r\n"+colsql;
			}
			if(sql_columns.Length > 0)command += sql_columns.Substring(3);
			return command + "\r\n)";
		}

		/// <summary>
		/// Maps a column's .NET type to a SQL Server type name for CreateTableScript; a string
		/// longer than 255 or without limit becomes ntext. Unmapped types such as Guid return
		/// ERROR-Guid.
		/// </summary>
		public static string SqlServerDataType(DataColumn dc)
		{
			switch(dc.DataType.Name.ToLower())
			{
				case "string":
					// Strings of 255 characters or fewer map to nvarchar. Longer or unlimited ones
					// fall through to ntext.
					if(dc.MaxLength>=0 && dc.MaxLength<=255)return "nvarchar("+dc.MaxLength.ToString()+")";
					else break;
				case "boolean":return "bit";
				case "byte":return "tinyint";
				case "sbyte":return "tinyint";
				case "char":return "nchar";
				case "decimal":return "numeric(28,0)";
				case "int32":return "int";
				case "int64":return "bigint";
				case "int16":return "smallint";
				case "single":return "real";
				case "double":return "float";
				case "datetime":return "datetime";
				default:return "ERROR-"+dc.DataType.Name;
			}
			return "ntext";
		}

		/// <summary>
		/// Wraps a name in brackets and doubles any ], so the name cannot end the quoting early:
		/// a]b becomes [a]]b].
		/// </summary>
		private static string QuoteName(string name)
		{
			return "["+name.Replace("]","]]")+"]";
		}

		/// <summary>
		/// Formats to whole seconds in invariant culture, so fractions of a second are dropped and
		/// the text does not depend on the user's locale.
		/// </summary>
		public static string SqlString(DateTime value)
		{
			return "'"+value.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)+"'";
		}

		/// <summary>
		/// Quotes text and doubles single quotes, so O'Neil becomes 'O''Neil'; null becomes the SQL
		/// keyword null.
		/// </summary>
		public static string SqlString(string value)
		{
			if (value == null) return "null";
			return "'"+value.Replace("'","''")+"'";
		}

		public static string SqlString(fcRowGuid value)
		{
			return value.ToString();
		}

		public static string SqlString(Guid value)
		{
			return "'"+value.ToString()+"'";
		}

		public static string SqlString(int value)
		{
			return value.ToString();
		}

		/// <summary>
		/// R gives a round-trip form in invariant culture, so the decimal point is always a dot.
		/// </summary>
		public static string SqlString(float value)
		{
			return value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string SqlString(double value)
		{
			return value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string SqlString(char value)
		{
			return SqlString(value.ToString());
		}

		/// <summary>
		/// Chooses a literal by runtime type name. Byte arrays become hex, so {0x1F, 0xA0} gives
		/// 0x1FA0; booleans become 1 or 0, and DBNull or null become null. Types not listed, such
		/// as Int64, go through ToString and come out quoted, as '42'.
		/// </summary>
		public static string SqlString(object value)
		{
			if(value==null)return "null";
			switch(value.GetType().Name)
			{
				case "Byte[]":
					// Must convert to base 16
					byte[] ba = value as byte[];
					System.Text.StringBuilder sb = new System.Text.StringBuilder("0x", 2 + ba.Length*2);
					char[] base16 = "0123456789ABCDEF".ToCharArray();
					foreach(byte b in (value as byte[])) sb.Append(new char[]{base16[b >> 4], base16[b & 15]});
					return sb.ToString();
				case "Boolean":
					return Convert.ToBoolean(value)?"1":"0";
				case "Int32":
					return SqlString(Convert.ToInt32(value));
				case "Byte":
					return SqlString(Convert.ToByte(value));
				case "Char":
					return SqlString(Convert.ToChar(value));
				case "Double":
					return SqlString(Convert.ToDouble(value));
				case "Single":
					return SqlString(Convert.ToSingle(value));
				case "Guid":
					return SqlString((Guid)value);
				case "DateTime":
					return SqlString(Convert.ToDateTime(value));
				case "DBNull":
					return "null";
				default:
					return SqlString(value.ToString());
			}
		}

		/// <summary>
		/// Syncs one table whose rows carry a Guid _ID in column 0 and a _TS change time; stamps
		/// are cut to whole seconds and local ones shifted by timeDrift before comparing. Newer
		/// remote rows replace local ones, and newer local rows are sent as UPDATE. Rows on one
		/// side only are deleted or copied, depending on whether they are older or newer than
		/// lastSynch. Local changes are applied and accepted first; server changes go out
		/// afterwards as one batch.
		/// </summary>
		public void SyncTableWithServer(string table, DateTime lastSynch, TimeSpan timeDrift)
		{
			if(table == "_synch")return;
			Log("Synchronising table "+table);
			DataTable localTable = dataSet.Tables[table];
			// BeginLoadData suspends constraint checks and index upkeep until EndLoadData, while
			// rows are deleted and re-added with the same _ID.
			localTable.AcceptChanges();
			localTable.BeginLoadData();
			
			Hashtable remoteIDs = new Hashtable();
			// get the id and time stamp of every row on the server
			foreach(DataRow r in ServerTable("select _ID,_TS from "+QuoteName(table)).Rows)
				remoteIDs.Add(r[0], r[1]);

			// We can include DeletedRows in this hashtable, because all its very unlikely that the local
			// database will have a ghost hangaround after a server deletion and an add with the same id
			Hashtable localIDs = new Hashtable();
			foreach(DataRow r in localTable.Rows)
				localIDs.Add(r[0], r);

			// Now, go through the remote IDs and find ours, delete or rename as appropriate, and 
			// put which ids we don't have in a sql select query for import later
			string importIDs = "";
			string deleteRows = "";
			string updateRows = "";
			string localDelete = "\r\n";
			
			foreach(Guid ID in remoteIDs.Keys)
			{
				DateTime remote = Convert.ToDateTime(remoteIDs[ID]);
				// Ticks%10000000 is the part below one second (a tick is 100 ns), so 10:15:07.734
				// becomes 10:15:07 and SQL datetime rounding cannot make equal stamps differ.
				remote = remote.Subtract(new TimeSpan(remote.Ticks%10000000));	// avoid low precision
				if(localIDs.ContainsKey(ID))
				{	// compare time stamps, remote point forward if newer, local if older
					DataRow localRow = localIDs[ID] as DataRow;
					DateTime local = localRow["_TS"] is DBNull?DateTime.MinValue:(DateTime)localRow["_TS"];
					local = local.Subtract(new TimeSpan(local.Ticks%10000000));	// avoid low precision
					// timeDrift is server time minus local time, so adding it puts local stamps on
					// the server clock: with the server 30 s ahead, a local 10:00:00 compares as
					// 10:00:30.
					local = local.Add(timeDrift);
					if(remote < local)
					{
						// Update SQL to contain local data (keep old timestamp)
						string update = "";
						// FindRows relies on SyncWithServer having sorted every DefaultView by
						// _ID.
						foreach(DataRowView r in localTable.DefaultView.FindRows(ID))
						{
							foreach(DataColumn c in localTable.Columns)
							{
								switch(c.ColumnName)
								{
									case "_ID":continue;
									case "_TS":update += ", _TS="+ SqlString(local);continue;
								}
								update += ", "+QuoteName(c.ColumnName)+" = "+SqlString(r[c.ColumnName]);
							}
						}
						if(update.Length > 1)
						{
							update = " UPDATE "+QuoteName(table)+" SET"+update.Substring(1)+" WHERE _ID="+SqlString(ID)+"\r\n";
							Log(update);
							updateRows += update;
						}
						else
						{
							Log("---Row with ID " + ID +" disappeared from local table!!!");
						}
					}
					else if(local < remote)
					{
						//Update local to contain server data
						Log("  Deleting local row "+localRow[0]+" (will import later)");
						// The row is removed locally and its ID queued, so the server copy comes
						// back whole in the import below.
						this.OnRowChanged(DataRowAction.Delete, localRow);
						localRow.Delete();
						localIDs.Remove(ID);
						importIDs += ","+SqlString(ID);
					}
					// If times are the same, assume that rows are the same, i.e. take no action
				}
				else
				{
					// A row missing locally but older than the last sync is taken as deleted here,
					// so the server copy is dropped; a newer one was added on the server since and
					// is imported.
					if(remote.Subtract(timeDrift)<lastSynch)
					{
						// if we don't have and haven't synched since, delete remote
						string delete = " DELETE "+QuoteName(table)+" WHERE _ID="+SqlString(ID)+"\r\n";
						updateRows += delete;
						Log( delete );
					}
					else
					{
						// if we don't have but have since synched, import from remote
						importIDs += ","+SqlString(ID);
					}
				}
			}

			// import deleted rows
			if(importIDs.Length>0)
			{
				importIDs = importIDs.Substring(1);
				// count starts at the number of IDs requested and drops once per row returned, so
				// anything left means rows that did not come back.
				int count = importIDs.Split(',').Length;
				Log(" Importing "+count+" rows "+importIDs);
				DataTable remoteTable = ServerTable("select * from "+QuoteName(table)+" where _ID IN ("+importIDs+")");
				int col = remoteTable.Columns["_TS"].Ordinal;
				foreach(DataRow r in remoteTable.Rows)
				{
					object[] rowData = r.ItemArray;
					DateTime remote = Convert.ToDateTime(rowData[col]);
					// Imported stamps are moved back onto the local clock.
					remote = remote.Subtract(timeDrift);
					rowData[col] = remote;
					DataRow localRow = localTable.Rows.Add(rowData);
					this.OnRowChanged(DataRowAction.Add, localRow);
					count--;
				}
				if(count>0)Log("---"+count+" rows were not re-imported!!!");
			}

			// go through local rows not found on the server and send them remotely
			foreach(Guid ID in localIDs.Keys)
			{
				DataRow localRow = localIDs[ID] as DataRow;
				DateTime local = localRow["_TS"] is DBNull?DateTime.MinValue:(DateTime)localRow["_TS"];
				local = local.Add(timeDrift);

				if(!remoteIDs.ContainsKey(ID))
				{
					if(local > lastSynch)
					{
						string identity_on = "";
						string columns = "";
						string values = "";
						string identity_off ="\r\n";

						foreach(DataColumn col in localTable.Columns)
						{
							switch(col.DataType.Name)	// Work around SQL datetime precision error
							{
								case "DateTime":
									if(col.ColumnName.ToLower() == "_ts")
									{
										columns += ", _TS";
										// _TS is sent shifted to server time, and Guid columns go
										// through fcRowGuid instead of SqlString(Guid).
										values += ", "+ SqlString(Convert.ToDateTime(localRow["_TS"]).Add(timeDrift));
										break;
									}
									columns +=", "+QuoteName(col.ColumnName);
									values +=", "+ SqlString(localRow[col.ColumnName]);
									break;
								case "Guid":	// also, string representation of guid is invalid
									columns += ", "+QuoteName(col.ColumnName);
									values += ", "+ SqlString(new fcRowGuid(localRow[col.ColumnName]));
									break;
								default:
									// An auto-increment column gets an explicit value in the
									// INSERT, so the statement is wrapped in IDENTITY_INSERT ON
									// and OFF.
									if(col.AutoIncrement)
									{
										identity_on = " SET IDENTITY_INSERT "+QuoteName(localTable.TableName)+" ON ";
										identity_off = " SET IDENTITY_INSERT "+QuoteName(localTable.TableName)+" OFF\r\n";
									}
									columns +=", "+QuoteName(col.ColumnName);
									values +=", "+ SqlString(localRow[col.ColumnName]);
									break;
							}
						}
						if(columns.Length>1 && values.Length>1)
						{
							string insert = identity_on + " INSERT "+QuoteName(table)+"("+columns.Substring(1)+") VALUES ("+values.Substring(1)+")"+identity_off;
							Log(insert);
							updateRows += insert;
						}
						else
						{
							Log("---Row with ID " + ID +" disappeared from local table!!!");
						}
					}
					else if(local < lastSynch)
					{
						// must have deleted this row after synching
						this.OnRowChanged(DataRowAction.Delete, localRow);
						localRow.Delete();
						Log(" Deleting local row " + ID);
					}
				}
			}

			Log("Committing changes to local table");
			localTable.AcceptChanges();
			localTable.EndLoadData();
			// All server changes go out as one batch after the local table is committed. On a
			// failure the batch is logged and the error is passed on, so the sync is not recorded.
			if (updateRows.Length>0)
			{
				Log("Committing changes to remote server");
				try
				{
					ServerCommand(updateRows);
				}
				catch(SqlException ex)
				{
					this.Log("--- Error pushing rows to server "+ex.Message, updateRows);
					throw;
				}
			}
		}

		/// <summary>
		/// Runs a full sync on the shared manifest: it connects, makes sure _Synch exists on both
		/// sides, measures clock drift and settles which tables exist where. It then syncs the rows
		/// of every shared table, records the sync time and saves the XML cache. busy is set
		/// throughout, and errors are logged rather than thrown. The log is closed at the end, so
		/// the next sync starts a new sync.log.
		/// </summary>
		public void SyncWithServer()
		{
			if (this != appManifest)
			{
				appManifest.SyncWithServer();
				return;
			}
			busy = true;
			try
			{
				Log("----------"+DateTime.Now.ToString("r"));
				
				SqlConnection serverConnection = ServerConnection;
				if(serverConnection != null)
				{
					Log("Connected to "+serverConnection.DataSource+"/"+serverConnection.Database);
					//Get a list of all tables in remote and local and note their existance in hashtable (0=Remote only, 1=Local only, 2=Both)
					Hashtable tables = new Hashtable();

					DataTable serverList;
					Log("Enumerating tables on remote server");
					// sysobjects rows of xtype 'U' are user tables; names are lowercased so they
					// match local names regardless of case, and dtproperties is left out.
					serverList = ServerTable("select name from sysobjects where xtype='U'");
					foreach(DataRow r in serverList.Rows)
					{
						string rName = r[0].ToString().ToLower();
						if(rName != "dtproperties")tables.Add(rName, 0);
					}


					// With no cache loaded, the DataSet is named after the server database.
					if(dataSet == null)dataSet = new DataSet(serverConnection.Database);
					DataTable srv = this["_Synch"];
					// Without local data yet, the sync table is made here with the columns it is
					// read by.
					if(srv == null)
					{
						srv = dataSet.Tables.Add("_Synch");
						srv.Columns.Add("_ID", typeof(Guid));
						srv.Columns.Add("_TS", typeof(DateTime));
						srv.Columns.Add("Sequence", typeof(int)).AutoIncrement = true;
					}
					// foundThis, the _TS of the lowest-Sequence local _Synch row, is this
					// manifest's start stamp, compared below with the server's; an empty table
					// first gets one starting row.
					srv.DefaultView.Sort = "Sequence";
					if(srv.Rows.Count == 0)srv.Rows.Add(new object[]{Guid.NewGuid(), new DateTime(2004, 9, 1)});
					DateTime foundThis = Convert.ToDateTime(srv.DefaultView[0]["_TS"]);

					// Creates _synch on the server from the local schema; the next command seeds a
					// row with foundThis when the server table is empty, so both sides share a
					// start stamp.
					if(!tables.ContainsKey("_synch"))
					{
						ServerCommand(SqlCreateTableCommand(this["_Synch"]));
						tables["_synch"] = 0;
					}
					// Ensure that the _synch table holds a row remotely
					ServerCommand(
						"if not exists(select * from _synch)"+
						"\tinsert _synch (_ts) values ("+SqlString(foundThis)+")"
					);

					Log("Enumerating tables in local manifest");
					foreach(DataTable t in dataSet.Tables)
					{
						string tName = t.TableName.ToLower();
						if(!tables.ContainsKey(tName))
						{
							tables.Add(tName, 1);
						}
						else
						{
							tables[tName] = 2;
						}
					}

					// Get some basic information.
					Log("Getting remote server GUID and metadata + current time stamps");
					DateTime lastSynch = DateTime.MinValue;
					// The first server _synch row gives the server's GUID and its start stamp, and
					// getdate() gives the server clock; both clocks are cut to whole seconds
					// before the drift is taken.
					serverList = ServerTable("select top 1 _id, _ts, getdate() from _synch order by sequence");
					Guid remoteGUID = new Guid(serverList.Rows[0][0].ToString());
					DateTime remoteCreated = Convert.ToDateTime(serverList.Rows[0][1]);	// SQL truncates datetime seconds to three decimals, so beware
					DateTime remoteTimeStamp = Convert.ToDateTime(serverList.Rows[0][2]);	// SQL truncates datetime seconds to three decimals, so beware
					remoteTimeStamp = remoteTimeStamp.Subtract(new TimeSpan(remoteTimeStamp.Ticks%10000000));	// avoid low precision
					DateTime localTimeStamp = DateTime.Now;
					localTimeStamp = localTimeStamp.Subtract(new TimeSpan(localTimeStamp.Ticks%10000000));		// avoid low precision
					TimeSpan timeDrift = remoteTimeStamp.Subtract(localTimeStamp);
					Log("Time difference between local machine and remote server "+remoteGUID.ToString()+" is "+timeDrift.ToString());

					// A remote-only table is added locally as an empty schema (its rows come later
					// through the row sync) when the local stamp is older than the server's, and
					// dropped from the server when it is newer. A local-only table is created on
					// the server when the local stamp is equal or newer, and removed locally
					// otherwise. With equal stamps, a remote-only table is left as it is.
					foreach(string table in tables.Keys)
					{
						switch((int)tables[table])
						{
							case 0:	// remote only
								if(foundThis<remoteCreated)
								{
									Log("Importing table "+table+" from remote server");
									string select ="select * from "+QuoteName(table)+" where 1=0";
									serverList = ServerTable(select);
									serverList.TableName = table;
									dataSet.Tables.Add(serverList);
								}
								else if(foundThis>remoteCreated)
								{
									Log("Removing disused table "+table+" from remote server");
									ServerCommand("DROP TABLE " + QuoteName(table));
								}
								break;
							case 1: // local only
								if(foundThis>=remoteCreated)
								{
									Log("Exporting table "+table+" to remote server");
									ServerCommand(SqlCreateTableCommand(this[table]));
								}
								else
								{
									Log("Removing disused local table "+table);
									dataSet.Tables.Remove(table);
								}
								break;
							case 2: // both
								break;
						}
					}

					// Now that we have identical server-local tables we can do the only two kind of sync:
					// Local filled, server empty:
					// Server filled, local empty:
					// Both filled: Sync based on last modified date
					// Get added or updated time for each database
					serverList = ServerTable("select name from sysobjects where xtype='U'");
					foreach(DataRow r in serverList.Rows)
					{
						string rName = r[0].ToString().ToLower();
						if(rName != "dtproperties")tables[rName] = 0;
					}
					foreach(DataTable t in dataSet.Tables)
					{
						t.DefaultView.Sort = "_ID";
						string tName = t.TableName.ToLower();
						if(tables.ContainsKey(tName))tables[tName] = 2;
						
					}

					// Removes this server's previous entry from the local _Synch table and reads
					// its time as lastSynch. With no entry, lastSynch stays DateTime.MinValue, so
					// every unmatched row counts as newer than the last sync and is copied.
					foreach(DataRowView r in srv.DefaultView.FindRows(remoteGUID))
					{
						lastSynch = Convert.ToDateTime(r[1]);
						Log("Last sync with this server was "+lastSynch.ToString());
						r.Delete();
					}

					foreach(string tName in tables.Keys)
					{
						if((int)tables[tName] == 2)SyncTableWithServer(tName, lastSynch, timeDrift);
					}

					// Records this sync under the server's GUID, so the next run reads it as
					// lastSynch.
					srv.Rows.Add(new object[]{remoteGUID, localTimeStamp});
					serverConnection.Close();
				}
				else
				{
					Log("FAILED to connect to SQL server");
				}

				/*************************************************************
				 *	Save to local cache
				 * ***********************************************************/
				Save();
				Log("Done. Saved manifest "+xml_filename);
			}
			catch(Exception ex)
			{
				// Any failure, including a batch error rethrown by SyncTableWithServer, lands here
				// and skips Save, so the XML file keeps its earlier content.
				Log(ex.Message, ex.StackTrace+"\r\n");
			}

			Log("----------"+DateTime.Now.ToString("r"));
			if (log != null) log.Close();
			log = null;
			// The closing log line stays in lastMessage for two seconds and busy clears two
			// seconds later.
			System.Threading.Thread.Sleep(2000);
			lastMessage = null;
			System.Threading.Thread.Sleep(2000);
			busy = false;
		}

		/// <summary>
		/// Looks a table up by exact name, then by case-insensitive comparison, so customer finds
		/// Customer; it returns null if absent. It reads through the DataSet property, so it may
		/// run the first sync.
		/// </summary>
		public DataTable this[string TableName]
		{
			get
			{
				if(DataSet.Tables.Contains(TableName))return DataSet.Tables[TableName];
				foreach(DataTable t in DataSet.Tables)
				{
					if(t.TableName.ToLower()==TableName.ToLower())return t;
				}
				return null;
			}
		}

		/// <summary>
		/// Reloads only bindings under owner whose controls the user hasn't changed, so refreshed
		/// data does not overwrite pending edits.
		/// </summary>
		public void UpdateBoundFields(Control owner)
		{
			foreach(fcBinding b in bindings)
			{
				if(b.IsChildOf(owner) && !b.ChangedByUser)b.Load();
			}
		}

		/// <summary>
		/// Non-shared instances report the shared manifest's file name.
		/// </summary>
		public string XMLFilename
		{
			get
			{
				if(this == appManifest)return xml_filename;
				else return appManifest.XMLFilename;
			}
			set
			{
				// An empty name is derived from the DataSet name, else the database or initial
				// catalog in the connection string, else data, in the program's directory: with no
				// DataSet and Server=s;Initial Catalog=Stock it is Stock.xml there. A non-shared
				// instance passes a value on only while the shared one has no file name.
				if(this == appManifest)
				{
					string fn = value;
					if(fn == null || fn.Length == 0)
					{
						if(dataSet != null)
						{
							fn = dataSet.DataSetName;
						}
						else
						{
							string allConnOpts = SQLConnection;
							foreach(string pair in allConnOpts.Split(';'))
							{
								string[] list1 = pair.Split('=');
								switch(list1[0].Trim().ToLower())
								{
									case "database":
									case "initial catalog":
										fn = list1[1].Trim();
										break;
								}
							}

						}
						if(fn == null || fn.Length == 0)fn = "data";
						fn = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), fn+".xml");
					}
					// Loading happens only when no DataSet exists and the name changes: an
					// existing file is read with its schema, a read error shows a message box, and
					// a missing file starts a sync. Otherwise only the name is stored.
					if(dataSet == null && fn != xml_filename)
					{
						// automatic read if we have an ondisk copy and no existing dataset
						xml_filename = fn;
						if(File.Exists(xml_filename))
						{
							dataSet = new DataSet(Path.GetFileNameWithoutExtension(xml_filename));
							try
							{
								dataSet.ReadXml(xml_filename, XmlReadMode.Auto);
							}
							catch(Exception e)
							{
								MessageBox.Show(e.Message+"\r\n"+e.StackTrace, "Error reading "+xml_filename);
							}
						}
						else SyncWithServer();
					}
					else xml_filename = fn;
				}
				else if(appManifest.xml_filename==null || appManifest.xml_filename.Length==0)appManifest.XMLFilename = value;
			}
		}
	}
}
