/*
 * Builds an in-memory model of a SQL Server schema from its system catalog tables and writes T-SQL
 * DDL from it. Both constructors feed the same eight catalog tables through the Parse methods in a
 * fixed order (types, constraints, objects, columns, comments, indexes, index keys, foreign keys),
 * because each step looks up by id the objects made by earlier steps. FinalCheck then attaches
 * relations to their tables and folds single-column constraint indexes into column constraints.
 * Table.ToString() writes a Create Table script, and Table.ToString(dest) writes the Alter
 * statements that turn the dest table into this one.
 */
namespace DataControls
{
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.SqlClient;

	public class fcSchema
	{
		/// <summary>
		/// A data type row, keyed by its xusertype id; variable marks types whose DDL needs a
		/// "(length)" suffix.
		/// </summary>
		public class XType
		{
			public int id;
			public string name;
			public bool variable;
	
			/// <summary>
			/// Each SqlName property in this file returns the name unchanged or bracket-quoted by
			/// SafeSQLname, ready to splice into generated SQL.
			/// </summary>
			public string SqlName		{	get	{ return SafeSQLname(name); }	}
		}

		/// <summary>
		/// A view, procedure, trigger or function found in sysobjects; text gathers its definition
		/// from syscomments.
		/// </summary>
		public class Comment
		{
			public int id;
			public string name;
			/// <summary>
			/// Holds the raw two-character sysobjects code, including any trailing space, such as
			/// "V " or "TR".
			/// </summary>
			public string xtype;
			public string text;
			public string SqlName		{	get	{ return SafeSQLname(name); }	}
		}

		/// <summary>
		/// One column of a user table, built by ParseSysColumns.
		/// </summary>
		public class Column
		{
			public int colid;
			public string name;
			public XType type;
			public string formula;
			public int length;
			public bool isIdentity;
			public bool isNullable;
			/// <summary>
			/// Holds default and domain constraints from ParseSysColumns plus single-column
			/// constraints that Table.FinalCheck moves here; the same Constraint objects also sit
			/// in the schema-wide list.
			/// </summary>
			public ConstraintList constraints = new ConstraintList();

			/// <summary>
			/// Writes the column definition used inside Create Table and after "Alter Table ...
			/// add"; a computed column emits only its formula.
			/// </summary>
			public override string ToString()
			{
				string s = SqlName + ' ';

				if( formula != null && formula.Length > 0 )
				{
					s += "as '" + formula + '\'';
				}
				else
				{
					// When the column carries a primary key, its unique constraints are left out
					// of the output.
					bool hasPrimaryKey = PrimaryKey != null;
					string constr = "";

					foreach( Constraint c in constraints.Values )
					{
						if( !c.isUnique || !hasPrimaryKey )
						{
							constr += c.ToString(); // not unique if not the primary key
						}
					}

					// A variable type gets its length, for example varchar with length 20 gives
					// "varchar(20)".
					s += type.name + ( type.variable ? '(' + length.ToString() + ')' : "" );

					// A not-null column with no default would fail on existing rows, so a filler
					// default is chosen by type. The check searches the constraint text because a
					// default constraint writes " Default "; a not-null int with no default
					// constraint therefore gets " default 0", an nvarchar gets " default ''".
					if( !isNullable && !isIdentity && constr.ToLower().IndexOf(" default") < 0 )
					{
						// need to add something if no nulls
						switch( type.name )
						{
							case "uniqueidentifier":
								s += " default newid()";
								break;
							case "nchar":
							case "char":
								s += " default ' '";
								break;
							case "varchar":
							case "text":
							case "ntext":
							case "nvarchar":
								s += " default ''";
								break;
							default:
								s += " default 0";
								break;
						}
					}

					// Identity and nullability come after any filler default and before the
					// constraint fragments, which are appended last.
					s +=
						(isIdentity ? " identity(1,1)" : "")
						+ (isNullable ? " null" : " not null");


					s += constr;
				}

				return s;
			}

			/// <summary>
			/// Writes the script that alters dest's same-named column to match this one: drop what
			/// depends on it, alter it, then add constraints and an index back.
			/// Table.ToString(dest) calls it only when the dest column exists, since d is
			/// dereferenced without a null check.
			/// </summary>
			public string ToString( Table src, Table dest )
			{
				string s = "\r\n-- " + src.SqlName + '.' + SqlName;
				Column d = dest.columns[name];

				// first drop constraints on dest column
				foreach( Constraint c in d.constraints.Values )
				{
					s += "\r\nAlter table " + src.SqlName + " drop constraint " + c.SqlName;
				}

				// drop constraints on dest table
				foreach( Constraint c in dest.constraints.Values )
				{
					// Only the first table-level constraint whose backing index covers this column
					// is dropped, because of the break.
					if( c.index != null && c.index.columns[name] != null )
					{
						s += "\r\nAlter table " + src.SqlName + " drop constraint " + c.SqlName;
						break;
					}
				}

				// drop any indexes on column
				foreach( Index x in dest.indexes.Values )
				{
					// An index is dropped here only if no table constraint shares its name and no
					// column constraint matches its SqlName, so indexes that back constraints are
					// left to the constraint drops above.
					if( x.columns[name] != null && dest.constraints[x.name] == null && d.constraints[x.SqlName] == null )
					{
						s += "\r\nDrop index " + src.SqlName + '.' + x.SqlName;
						break; // one is all we need
					}
				}

				// The alter uses the source table's name for every statement, while the dependency
				// lookups above are done on dest.
				s += "\r\nAlter table " + src.SqlName + " alter column " + SqlName + ' ';

				if( formula != null && formula.Length > 0 )
				{
					s += "as '" + formula + '\'';
				}
				else
				{
					// Unlike ToString(), this writes no identity or filler default, only type,
					// length and nullability.
					s +=
						type.name + ( type.variable ? '(' + length.ToString() + ')' : "" )
						+ (isNullable ? " null" : " not null");
				}

				// now add new constraints
				foreach( Constraint c in constraints.Values )
				{
					// Primary key and unique fragments take a column list, other kinds (such as
					// defaults) take "for column".
					s += "\r\nAlter table " + src.SqlName + " with noCheck add " + c.ToString();
					if( c.isPrimaryKey || c.isUnique )
					{
						s += '(' + SqlName + ')';
					}
					else
					{
						s += " for " + SqlName;
					}
				}

				// add constraints for the source table:	
				foreach( Constraint c in src.constraints.Values )
				{
					// Re-adds the first source table constraint whose index covers the column; a
					// single-column one gets " for column" appended.
					if( c.index != null && c.index.columns[name] != null )
					{
						s += "\r\nAlter table " + src.SqlName + " with noCheck add " + c.ToString();
						if( c.index.columns.Count == 1 )
						{
							s += " for " + SqlName;
						}
						break;
					}
				}

				// now add any indexes
				foreach( Index x in dest.indexes.Values )
				{
					// Re-creates the same dest index chosen for dropping above, using the dest
					// index's own Create Index text.
					if( x.columns[name] != null && dest.constraints[x.name] == null && d.constraints[x.SqlName] == null )
					{
						s += "\r\n" + x.ToString();
						break; // add once is all we need
					}
				}

				return s;
			}

			
			public override int GetHashCode()
			{
				return base.GetHashCode ();
			}
						

			/// <summary>
			/// Two columns are equal when name, type name, formula, length, identity and
			/// nullability match and both hold the same set of constraint names, each pair passing
			/// Constraint.Equals. Table.ToString(dest) uses this to decide whether to emit an alter
			/// script. Column names compare case-sensitively here although the lookups that pair
			/// columns ignore case, so a case-only difference still triggers an alter.
			/// </summary>
			public override bool Equals(object obj)
			{
				Column C = obj as Column;
				if( C.name != name ) return false;
				if( C.type.name != type.name ) return false;
				if( C.formula != formula ) return false;
				if( C.length != length ) return false;
				if( C.isIdentity != isIdentity ) return false;
				if( C.isNullable != isNullable ) return false;

				// Constraint names are looked up case-insensitively through ConstraintList's
				// string indexer.
				foreach( Constraint c in constraints.Values )
				{
					Constraint xc = C.constraints[c.name];
					if( xc == null ) return false;
					if( !xc.Equals(c) ) return false;
				}
				// This reverse pass catches constraints present only on the other column; their
				// contents were already compared in the first pass.
				foreach( Constraint cLoSt in C.constraints.Values )
				{
					Constraint xc = constraints[cLoSt.name];
					if( xc == null ) return false;
				}

				return true;
			}

			/// <summary>
			/// Default, PrimaryKey and Check each return the first matching constraint in
			/// constraintid order, or null when the column has none.
			/// </summary>
			public Constraint Default
			{
				get
				{
					foreach( Constraint c in constraints.Values )
					{
						if( c.isDefault ) return c;
					}
					return null;
				}
			}

			public Constraint PrimaryKey
			{
				get
				{
					foreach( Constraint c in constraints.Values )
					{
						if( c.isPrimaryKey ) return c;
					}
					return null;
				}
			}


			public Constraint Check
			{
				get
				{
					foreach( Constraint c in constraints.Values )
					{
						if( c.isCheck ) return c;
					}
					return null;
				}
			}


			public string SqlName		{	get	{ return SafeSQLname(name); }	}
		}

		/// <summary>
		/// A table index whose columns are filled by ParseSysIndexKeys, keyed by key position.
		/// </summary>
		public class Index
		{
			public Table table;
			public int indexid;
			public string name;
			public bool isClustered;

			/// <summary>
			/// Writes a Create Index statement; the trailing comma after the last column is cut off
			/// by the Substring, and an index with no columns yields an empty string.
			/// </summary>
			public override string ToString()
			{
				string s = "Create ";
				if( isClustered ) s += "clustered ";
				else s += "nonClustered ";

				s += "Index " + SqlName + " on " + table.SqlName + " (";

				bool hadColumns = false;
				foreach( Column c in columns.Values )
				{
					s += c.SqlName + ',';
					hadColumns = true;
				}
	
				if( !hadColumns ) return "";
				return s.Substring( 0, s.Length-1 ) + ")\r\n";
			}

			public string SqlName		{	get	{ return SafeSQLname(name); }	}
			/// <summary>
			/// Keys are keyno values from sysindexkeys, so the SortedList yields the columns in
			/// index key order.
			/// </summary>
			public ColumnList columns = new ColumnList();
		}

		/// <summary>
		/// One row of sysconstraints; exactly one kind flag is set for status codes 1 to 5, none
		/// otherwise.
		/// </summary>
		public class Constraint
		{
			public int tableid;
			/// <summary>
			/// Zero means a table-level constraint, which ParseSysObjects attaches to the table's
			/// own list.
			/// </summary>
			public int columnid;
			public int constraintid;
			public string name;
			/// <summary>
			/// Holds the syscomments text, which is the check expression or default value written
			/// by ToString.
			/// </summary>
			public string comment;

			public bool isPrimaryKey;
			public bool isUnique;
			public bool isForeignKey;
			public bool isCheck;
			public bool isDefault;

			public Relation relation;
			/// <summary>
			/// Set by Table.FinalCheck to the table index of the same name, or null.
			/// </summary>
			public Index index;

			/// <summary>
			/// Writes the constraint clause used inside Create Table, after a column definition or
			/// after "add". Column lists are written only for indexes with more than one column; a
			/// single-column constraint relies on its position or on the caller adding the column.
			/// </summary>
			public override string ToString()
			{
				string s = "";
				if( name != null && name.Length > 0 )
				{
					s += " Constraint " + SqlName + ' ';
				}

				if( isPrimaryKey )
				{
					s += " Primary key ";
				}

				if( isUnique )
				{
					s += " Unique ";
				}

				if( index != null )
				{
					if( index.isClustered ) 
						s += "clustered ";
					else 
						s += "nonClustered ";

					if( index.columns.Count > 1 )
					{
						s += '(';
						foreach( Column column in index.columns.Values )
						{
							s += column.SqlName + ',';
						}
						s = s.Substring(0, s.Length - 1) + ") ";
					}
				}

				if( isCheck )
				{
					s += " Check(" + comment + ") ";
				}

				if( isDefault )
				{
					s += " Default " + comment + ' ';
				}

				return s;
			}

			/// <summary>
			/// Only foreign keys produce text; any other kind gives an empty string. The result
			/// reads like "Alter Table [Order Items] with noCheck add Constraint FK_x Foreign key
			/// (OrderId) References Orders (Id) on delete No Action on update No Action", with
			/// column pairs in keyno order.
			/// </summary>
			public string CreateStatement
			{
				get
				{
					string s = "";

					if( isForeignKey )	// do ref key
					{
						s += "\r\nAlter Table " + relation.manyTable.SqlName;
						s += "\r\n\twith noCheck add Constraint " + SqlName;
						s += "\r\n\t\tForeign key (";

						foreach( Column c in relation.manyColumns.Values )
						{
							s += c.SqlName + ',';
						}

						s = s.Substring( 0, s.Length - 1 ) + ')';

						s += "\r\n\t\tReferences " + relation.oneTable.SqlName + " (";

						foreach( Column c in relation.oneColumns.Values )
						{
							s += c.SqlName + ',';
						}

						s = s.Substring( 0, s.Length - 1 ) + ')';

						if( relation.cascadeDeletes )
						{
							s += " on delete Cascade";
						}
						else
						{
							s += " on delete No Action";
						}

						if( relation.cascadeUpdates )
						{
							s += " on update Cascade";
						}
						else
						{
							s += " on update No Action";
						}

						// The clause is written when forReplication is false, which
						// ParseSysObjects sets when status bit 2048 is present.
						if( !relation.forReplication )
						{
							s += " not for Replication";
						}

						// A disabled foreign key is re-disabled after creation by a second Alter
						// statement.
						if( !relation.checkInsertUpdate )
						{
							// if don't check constraints
							s += "\r\nAlter Table " + relation.manyTable.SqlName;
							s += "\r\nnoCheck constraint " + SqlName;
						}
					}

					return s;
				}
			}

			/// <summary>
			/// Needs relation and its manyTable to be set, so it only works for foreign keys.
			/// </summary>
			public string DropStatement
			{
				get
				{
					string s = "";
					s += "\r\nAlter Table " + relation.manyTable.SqlName + " drop Constraint " + SqlName;
					return s;
				}
			}

			
			public override int GetHashCode()
			{
				return base.GetHashCode ();
			}


			/// <summary>
			/// Compares only names, definition text and kind flags; ids, index and relation play no
			/// part.
			/// </summary>
			public override bool Equals(object obj)
			{
				Constraint C = obj as Constraint;
				if( C.name != name ) return false;
				if( C.comment != comment ) return false;
				if( C.isPrimaryKey != isPrimaryKey ) return false;
				if( C.isUnique != isUnique ) return false;
				if( C.isForeignKey != isForeignKey ) return false;
				if( C.isCheck != isCheck ) return false;
				if( C.isDefault != isDefault ) return false;
				return true;
			}

			public string SqlName		{	get	{ return SafeSQLname(name); }	}
		}

		/// <summary>
		/// A foreign key relation: the many side holds the referencing columns, the one side the
		/// referenced ones.
		/// </summary>
		public class Relation 
		{
			public int relationid;
			public string name;

			/// <summary>
			/// Both lists are keyed by keyno, so the nth column on each side forms one pair.
			/// </summary>
			public ColumnList oneColumns = new ColumnList();
			public ColumnList manyColumns = new ColumnList();
			public Table oneTable;
			public Table manyTable;
			/// <summary>
			/// The four flags come from sysobjects status bits in ParseSysObjects.
			/// </summary>
			public bool checkInsertUpdate;
			public bool forReplication;
			public bool cascadeUpdates;
			public bool cascadeDeletes;

			public string SqlName		{	get	{ return SafeSQLname(name); }	}
		}

		/// <summary>
		/// A user table with its columns, table-level constraints, indexes and relations.
		/// </summary>
		public class Table
		{
			public ColumnList columns = new ColumnList();
			public ConstraintList constraints = new ConstraintList();
			public IndexList indexes = new IndexList();
			public RelationList relations = new RelationList();
			public int tableid;
			public string name;
			public bool must_populate;

			/// <summary>
			/// Must run after all parsing. Each table-level constraint gets the index of the same
			/// name; a non-foreign-key constraint backed by a single-column index moves onto that
			/// column and the index is dropped from the table, so it is written inline with the
			/// column instead of as a separate table clause and index. Removal from constraints
			/// waits until the loop ends because a SortedList cannot change while its Values are
			/// enumerated.
			/// </summary>
			public void FinalCheck()
			{
				ArrayList remove = new ArrayList();
				foreach( Constraint c in constraints.Values )
				{
					Index x = indexes[c.name];
					c.index = x;
					if( x != null && !c.isForeignKey && x.columns.Count == 1 )
					{
						// single column index => no-longer needed
						foreach( Column col in x.columns.Values )
						{
							col.constraints.Add( c );
							remove.Add( c );
							indexes.Remove( x.indexid );
							break;
						}
					}
				}

				foreach( Constraint c in remove )
				{
					constraints.Remove( c.constraintid );
				}
			}


			/// <summary>
			/// Writes Create Table with the columns, then non-foreign-key table constraints, then
			/// Create Index for each index not named like a table constraint. The table name is
			/// always bracketed directly rather than through SqlName.
			/// </summary>
			public override string ToString()
			{
				string s = "\r\nCreate Table [" + name + "]\r\n(";

				foreach( Column c in columns.Values )
				{
					s += "\r\n\t" + c.ToString() + ',';
				}

				// Removes the comma after the last column definition.
				s = s.Substring( 0, s.Length-1 );

				foreach( Constraint c in constraints.Values )
				{
					// A foreign key is written whole by its own CreateStatement.
					if( ! c.isForeignKey )
						s += "\r\n\t" + c.ToString();
				}

				s += "\r\n)\r\n";

				foreach( Index x in indexes.Values )
				{
					Constraint c = constraints[x.name];
					if( c == null ) 
						s += x.ToString();
				}

				return s + "\r\n";
			}


			/// <summary>
			/// Writes statements that change dest into this table: columns missing from dest are
			/// added, differing ones altered via Column.ToString(src, dest), and dest-only columns
			/// dropped. Relations and table-level constraints not tied to a changed column are not
			/// compared.
			/// </summary>
			public string ToString( Table dest )
			{
				string s = "";
				// simply build the transformation statements for columns and constraints
				foreach( Column srcCol in columns.Values )
				{
					Column destCol = dest.columns[ srcCol.name ];
					// Columns are paired by case-insensitive name, not by colid.
					if( destCol == null )
					{
						s += "\r\nAlter Table " + SqlName + " add " + srcCol.ToString();
					}
					else if( !srcCol.Equals( destCol ) )
					{
						s += srcCol.ToString( this, dest );
					}
				}
				
				// Drops for a dest-only column are prepended so they run before every add and
				// alter, and each later prepend lands above the earlier ones, so the index drop
				// comes first, then the table constraint, then the column constraints; the drop
				// column itself is appended at the end.
				foreach( Column destCol in dest.columns.Values )
				{
					Column srcCol = columns[ destCol.name ];
					if( srcCol == null )
					{
						foreach( Constraint destCon in destCol.constraints.Values )
						{
							s = "Alter table " + SqlName + " drop constraint " + destCon.SqlName + "\r\n" + s;
						}

						foreach( Constraint destCon in dest.constraints.Values )
						{
							if( destCon.index != null && destCon.index.columns[ destCol.name ] != null )
							{
								s = "Alter table " + SqlName + " drop constraint " + destCon.SqlName + "\r\n" + s;
								break;
							}
						}

						foreach( Index destIndex in dest.indexes.Values )
						{
							if( destIndex.columns[ destCol.name ] != null && dest.constraints[ destIndex.name ] == null && destCol.constraints[ destIndex.SqlName ] == null )
							{								
								s = "Drop index " + SqlName + '.' + destIndex.SqlName + "\r\n" + s;
								break;
							}
						}

						s += "\r\nAlter Table " + SqlName + " drop column " + destCol.SqlName;
					}
				}

				return s;
			}

			public string SqlName		{	get	{ return SafeSQLname(name); }	}
		}



		
		#region tableLists
		/// <summary>
		/// The list classes are SortedLists keyed as noted in each Add; their int and string
		/// indexers scan every value linearly. String indexers compare names after ToLower, so each
		/// stored item needs a non-null name, and SortedList.Add throws on a duplicate key.
		/// </summary>
		public class TableList : System.Collections.SortedList
		{
			public void Add( Table o )
			{
				Add( o.name, o );
			}

			/// <summary>
			/// Takes precedence over SortedList's object indexer for int arguments, so tables[id]
			/// searches by tableid rather than by key.
			/// </summary>
			public Table this[int id]
			{
				get
				{
					foreach( Table o in Values ) if( o.tableid == id ) return o;
					return (Table)null;
				}
			}

			public Table this[string name]
			{
				get
				{
					foreach( Table o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (Table)null;
				}
			}
		}

		/// <summary>
		/// Keyed by indexid.
		/// </summary>
		public class IndexList : System.Collections.SortedList
		{
			public void Add( Index o )
			{
				Add( o.indexid, o );
			}

			public Index this[int id]
			{
				get
				{
					foreach( Index o in Values ) if( o.indexid == id ) return o;
					return (Index)null;
				}
			}
			public Index this[string name]
			{
				get
				{
					foreach( Index o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (Index)null;
				}
			}
		}

		/// <summary>
		/// Keyed by colid, or by the caller's key such as keyno for index and relation columns.
		/// </summary>
		public class ColumnList : System.Collections.SortedList
		{
			public void Add( Column o, object key )
			{
				Add( key, o );
			}

			public void Add( Column o )
			{
				Add( o.colid, o );
			}

			public Column this[int id]
			{
				get
				{
					foreach( Column o in Values ) if( o.colid == id ) return o;
					return (Column)null;
				}
			}

			public Column this[string name]
			{
				get
				{
					foreach( Column o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (Column)null;
				}
			}
		}

		public class RelationList : System.Collections.SortedList
		{
			public void Add( Relation o )
			{
				Add( o.relationid, o );
			}

			public Relation this[int id]
			{
				get
				{
					foreach( Relation o in Values ) if( o.relationid == id ) return o;
					return (Relation)null;
				}
			}

			public Relation this[string name]
			{
				get
				{
					foreach( Relation o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (Relation)null;
				}
			}
		}

		/// <summary>
		/// Keyed by constraintid.
		/// </summary>
		public class ConstraintList : System.Collections.SortedList
		{
			public void Add( Constraint o )
			{
				Add( o.constraintid, o );
			}

			public Constraint this[int id]
			{
				get
				{
					foreach( Constraint o in Values ) if( o.constraintid == id ) return o;
					return (Constraint)null;
				}
			}

			public Constraint this[string name]
			{
				get
				{
					foreach( Constraint o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (Constraint)null;
				}
			}
		}
		
		/// <summary>
		/// Keyed by name, with lookups by id through the int indexer.
		/// </summary>
		public class CommentList : System.Collections.SortedList
		{
			public void Add( Comment o )
			{
				Add( o.name, o );
			}

			public Comment this[int id]
			{
				get
				{
					foreach( Comment o in Values ) if( o.id == id ) return o;
					return (Comment)null;
				}
			}

			public Comment this[string name]
			{
				get
				{
					foreach( Comment o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (Comment)null;
				}
			}
		}

		/// <summary>
		/// Keyed by xusertype id, which is also what ParseSysColumns looks types up by.
		/// </summary>
		public class XTypeList : System.Collections.SortedList
		{
			public void Add( XType o )
			{
				Add( o.id, o );
			}

			public XType this[int id]
			{
				get
				{
					foreach( XType o in Values ) if( o.id == id ) return o;
					return (XType)null;
				}
			}

			public XType this[string name]
			{
				get
				{
					foreach( XType o in Values )  if( o.name.ToLower() == name.ToLower() ) return o;
					return (XType)null;
				}
			}
		}

		
		/// <summary>
		/// types and constraints hold every parsed type and constraint; tables holds user tables by
		/// name; comments holds views, procedures, triggers and functions.
		/// </summary>
		public XTypeList types = new XTypeList();
		public ConstraintList constraints = new ConstraintList();
		public TableList tables = new TableList();
		public CommentList comments = new CommentList();

		/// <summary>
		/// Reads each catalog table with select * from the live connection, in the order the Parse
		/// methods depend on.
		/// </summary>
		public fcSchema( SqlConnection conn )
		{
			ParseSysTypes( GetData( "select * from systypes", conn ) );
			ParseSysConstraints( GetData( "select * from sysconstraints", conn ) );
			ParseSysObjects( GetData( "select * from sysobjects", conn ) );
			ParseSysColumns( GetData( "select * from syscolumns", conn ) );
			ParseSysComments( GetData( "select * from syscomments", conn ) );
			ParseSysIndexes( GetData( "select * from sysindexes", conn ) );
			ParseSysIndexKeys( GetData( "select * from sysindexkeys", conn ) );
			ParseSysForeignKeys( GetData( "select * from sysforeignkeys", conn ) );
			FinalCheck();
		}

		/// <summary>
		/// The DataSet must hold the eight catalog tables under these names with the catalog column
		/// names.
		/// </summary>
		public fcSchema( DataSet manifest )
		{
			ParseSysTypes( manifest.Tables["systypes"] );
			ParseSysConstraints( manifest.Tables["sysconstraints"] );
			ParseSysObjects( manifest.Tables["sysobjects"] );
			ParseSysColumns( manifest.Tables["syscolumns"] );
			ParseSysComments( manifest.Tables["syscomments"] );
			ParseSysIndexes( manifest.Tables["sysindexes"] );
			ParseSysIndexKeys( manifest.Tables["sysindexkeys"] );
			ParseSysForeignKeys( manifest.Tables["sysforeignkeys"] );
			FinalCheck();
		}


		/// <summary>
		/// Adds each constraint's relation to its table's relation list, then runs each table's
		/// FinalCheck; the constructors call it last.
		/// </summary>
		public void FinalCheck()
		{
			foreach( Constraint c in constraints.Values )
			{
				// Constraints whose tableid matches no user table are skipped.
				Table t = tables[c.tableid];
				if( t != null && c.relation != null )
				{
					t.relations.Add( c.relation ); 
				}
			}

			foreach( Table t in tables.Values )
			{
				t.FinalCheck();
			}
		}


		#endregion


		/// <summary>
		/// SqlDataAdapter.Fill opens a closed connection and closes it again afterwards, so the
		/// caller may pass a connection in either state.
		/// </summary>
		public static DataTable GetData( string sql, SqlConnection conn )
		{
			SqlDataAdapter da = new SqlDataAdapter( sql, conn );
			DataTable dt = new DataTable();
			da.Fill(dt);
			return dt;	
		}



		public void ParseSysTypes( DataTable systypes )
		{
			foreach( DataRow r in systypes.Rows )
			{
				XType xtype = new XType();
				xtype.id = Convert.ToInt32( r["xusertype"] );
				xtype.name = r["name"].ToString();
				// Any positive value in the variable column marks a type that takes a length.
				xtype.variable = Convert.ToInt32(r["variable"]) > 0;
				types.Add( xtype );
			}
		}

		/// <summary>
		/// Creates every constraint without a name; ParseSysObjects supplies names later, and
		/// ParseSysComments the definition text.
		/// </summary>
		public void ParseSysConstraints(DataTable sysconstraints )
		{
			foreach( DataRow r in sysconstraints.Rows )
			{
				Constraint con = new Constraint();
				con.constraintid = Convert.ToInt32( r["constid"] );
				con.tableid = Convert.ToInt32( r["id"] );
				con.columnid = Convert.ToInt32( r["colid"] );
				
				int status = Convert.ToInt32( r["status"] );
				// Only the low three bits of status choose the kind; for example status 0x13 gives
				// 3, a foreign key.
				switch( status & 7)
				{
					case 1:
						con.isPrimaryKey = true;
						break;
					case 2:
						con.isUnique = true;
						break;
					case 3:
						con.isForeignKey = true;
						break;
					case 4:
						con.isCheck = true;
						break;
					case 5:
						con.isDefault = true;
						break;
				}

				constraints.Add( con );
			}
		}

		/// <summary>
		/// Must run after ParseSysConstraints, since it names constraints and attaches table-level
		/// ones.
		/// </summary>
		public void ParseSysObjects(DataTable sysobjects )
		{
			foreach( DataRow r in sysobjects.Rows )
			{
				string xtype = r["xtype"].ToString();
				
				switch( xtype )
				{
					// sysobjects codes are two characters, so one-letter codes carry a trailing
					// space here.
					case "U ":
						Table tab = new Table();
						tab.name = r["name"].ToString();
						tab.tableid = Convert.ToInt32(r["id"]);
						tables.Add( tab );

						// identify constraints on this table
						foreach( Constraint c in constraints.Values )
						{
							// Constraints with a nonzero column id are not attached here;
							// ParseSysColumns binds defaults and domain constraints to columns.
							if( c.tableid == tab.tableid && c.columnid == 0 )
							{
								tab.constraints.Add( c );
							}
						}
						break;

					case "V ":
					case "P ":
					case "TR":
					case "TF":
					case "IF":
					case "FN":
						Comment com = new Comment();
						com.name = r["name"].ToString();
						com.xtype = xtype;
						// continue here skips to the next sysobjects row, so names starting with
						// "dt_" never reach the comment list.
						if( com.name.StartsWith( "dt_" ) ) continue;
						com.id = Convert.ToInt32( r["id"] );
						comments.Add( com );
						break;
					case "C ":
					case "D ":
					case "F ":
					case "PK":
					case "FK":
					case "UQ":
						int id = Convert.ToInt32( r["id"] );
						// Only objects that ParseSysConstraints loaded are named here; a default
						// bound with sp_bindefault has no sysconstraints row and is skipped.
						Constraint con = constraints[id];
						if( con == null ) continue;
						con.name =  r["name"].ToString();
						// Both "F " and "FK" start with F, so either code builds the relation
						// flags.
						if( xtype[0] == 'F' ) // foreign key
						{
							if( con.relation == null )
							{
								con.relation = new Relation();
							}

							int status = Convert.ToInt32( r["status"] );
							// Each flag tests one status bit; for example a status with bit 4096
							// set gives cascadeDeletes true, and bit 256 clear leaves
							// checkInsertUpdate true.
							con.relation.checkInsertUpdate = (status&256) == 0;
							con.relation.forReplication = (status&2048) == 0;
							con.relation.cascadeDeletes = (status&4096) > 0;
							con.relation.cascadeUpdates = (status&8192) > 0;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Appends every syscomments row for an id, in the order rows arrive, so definitions split
		/// over several rows are joined into one string. One id is checked against both the comment
		/// list and the constraint list.
		/// </summary>
		public void ParseSysComments( DataTable syscomments )
		{
			foreach( DataRow r in syscomments.Rows )
			{
				int id = Convert.ToInt32( r["id"] );
				Comment c = comments[id];
				if( c != null )
				{
					if( c.text != null && c.text.Length > 0 )
						c.text += r["text"].ToString();
					else
						c.text = r["text"].ToString();
				}

				Constraint con = constraints[id];
				if( con != null )
				{
					if( con.comment != null && con.comment.Length > 0 )
						con.comment += r["text"].ToString();
					else
						con.comment = r["text"].ToString();
				}
			}
		}

		/// <summary>
		/// Only columns of tables made by ParseSysObjects are kept, so it needs ParseSysTypes and
		/// ParseSysObjects first.
		/// </summary>
		public void ParseSysColumns( DataTable syscolumns )
		{
			foreach( DataRow r in syscolumns.Rows )
			{
				int id = Convert.ToInt32( r["id"] );
				Table tab = tables[id];
				if( tab != null )
				{
					Column c = new Column();
					c.colid = Convert.ToInt32( r["colid"] );
					c.name = r["name"].ToString();
					c.length = Convert.ToInt32( r["length"] );
					c.type = types[Convert.ToInt32(r["xusertype"])];
					
					switch( c.type.name )
					{
						case "nvarchar":
						case "nchar":
						case "ntext":
							// These types store length in bytes at two bytes per character, so a
							// stored 100 becomes 50 and writes nvarchar(50).
							c.length /= 2;
							break;
					}

					Constraint con;

					// Binds the column's default object, if its id matches a parsed constraint.
					con = constraints[Convert.ToInt32( r["cdefault"] )];
					if( con != null )
					{
						c.constraints.Add( con );							
					}

					// Binds the constraint found through the domain id, if any.
					con = constraints[Convert.ToInt32( r["domain"] )];
					if( con != null )
					{
						c.constraints.Add( con );
					}

					int status = Convert.ToInt32( r["status"] );
					// Status bit 8 marks nullable and bit 128 identity.
					c.isNullable = (status&8) > 0;
					c.isIdentity = (status&128) > 0;

					// An isnullable of zero overrides the status bit, and identity columns are
					// forced not nullable.
					int nullable = Convert.ToInt32(r["isnullable"]);
					if( nullable == 0 ) c.isNullable = false;
					if( c.isIdentity ) c.isNullable = false;

					tab.columns.Add( c );
				}
			}
		}
	
		public void ParseSysIndexes(DataTable sysindexes )
		{
			foreach( DataRow r in sysindexes.Rows )
			{
				Index x = new Index();
				x.indexid = Convert.ToInt32(r["indid"]);

				// Index id 0 is the heap row, 255 the text/image storage row and a row with status
				// bit 64 a set of statistics, not real indexes, so all are skipped.
				if( x.indexid == 0 || x.indexid == 255 || (Convert.ToInt32(r["status"]) & 64) != 0 ) continue;

				int tabid = Convert.ToInt32(r["id"]);
				Table tab = tables[tabid];
				if( tab != null )
				{
					x.table = tab;
					// Index id 1 is treated as the clustered index; every other kept index is
					// written as nonclustered.
					x.isClustered = x.indexid == 1;
					x.name = r["name"].ToString();

					tab.indexes.Add( x );
				}
			}
		}

		/// <summary>
		/// Needs the indexes and columns loaded first; each row adds one column to one index.
		/// </summary>
		public void ParseSysIndexKeys(DataTable sysindexkeys)
		{
			foreach( DataRow r in sysindexkeys.Rows )
			{
				int id = Convert.ToInt32(r["id"]);
				Table tab = tables[id];
				if( tab != null )
				{
					id = Convert.ToInt32(r["indid"]);
					Index x = tab.indexes[id];
					if( x != null )
					{
						id = Convert.ToInt32(r["colid"]);
						Column c = tab.columns[id];
						if( c != null )
						{
							id = Convert.ToInt32( r["keyno"] );
							// Keyed by keyno so that, for example, the column at key position 2 is
							// listed after position 1.
							x.columns.Add( c, id );
						}
					}
				}
			}
		}

		/// <summary>
		/// Each sysforeignkeys row adds one column pair to the foreign key's relation, creating the
		/// relation if ParseSysObjects did not.
		/// </summary>
		public void ParseSysForeignKeys(DataTable sysforeignkeys)
		{
			foreach( DataRow r in sysforeignkeys.Rows )
			{
				int id = Convert.ToInt32(r["constid"]);
				Constraint c = constraints[id];
				if( c != null )
				{
					if( c.relation == null ) c.relation = new Relation();
					Relation rel = c.relation;
					// The relation takes its constraint's id, which is the key RelationList uses
					// in FinalCheck.
					rel.relationid = c.constraintid;
					if( rel.manyTable == null ) rel.manyTable = tables[Convert.ToInt32(r["fkeyid"])];
					if( rel.oneTable == null ) rel.oneTable = tables[Convert.ToInt32(r["rkeyid"])];
					int keyno = Convert.ToInt32(r["keyno"]);
					// Both tables must be found, since columns are looked up on them without a
					// null check.
					Column col = rel.manyTable.columns[Convert.ToInt32(r["fkey"])];
					rel.manyColumns.Add( col, keyno );
					col = rel.oneTable.columns[Convert.ToInt32(r["rkey"])];
					rel.oneColumns.Add( col, keyno );
				}
			}
		}


		/// <summary>
		/// Returns the name as it is when every character is an ASCII letter, digit or underscore,
		/// and otherwise wraps it in square brackets; for example "Order Details" becomes "[Order
		/// Details]" while "Orders" stays unchanged.
		/// </summary>
		private static string SafeSQLname( string name )
		{
			bool unsafe_ = false;
			char delim = '[';
			foreach( char c in name )
			{
				// Any character outside the ranges 0-9, A-Z, underscore and a-z, including spaces
				// and non-ASCII letters, marks the name for quoting.
				if( c < '0' || (c > '9' && c < 'A') || (c > 'Z' && c < '_') || (c > '_' && c < 'a') || c > 'z' )
				{
					unsafe_ = true;
				}
				else if( c == '[' )
				{
					unsafe_ = true;
					delim = '"';
				}
			}

			if( unsafe_ )
			{
				if( delim == '"' )
					return delim + name + delim;
				else
					return '[' + name + ']';
			}
			else
			{
				return name;
			}
		}

	}
}
