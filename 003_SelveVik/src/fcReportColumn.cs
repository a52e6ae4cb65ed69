using System;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using DataControls;

namespace SelveVik
{
	/// <summary>
	/// One output column of a report: the source column it reads, reached from the base table
	/// through a chain of joins, its criteria (Min, Max, Include, Exclude), its sort order and
	/// its pivot or aggregate function. Each column writes its own part of the report's SELECT.
	/// </summary>
	public class fcReportColumn
	{
		#region Nested types

		public enum SortOrder
		{
			None,
			Ascending,
			Descending
		}

		/// <summary>
		/// One join on the way from the base table to the column's table; parent is the join
		/// before it, null for the first one. A left table name of null is the base table.
		/// </summary>
		public class Linkage
		{
			public Linkage parent;
			public string leftTableName, leftTableAlias, leftFieldName;
			public string rightTableName, rightTableAlias, rightFieldName;
			/// <summary>
			/// One of the fcSqlReportFilter.JoinTypes characters.
			/// </summary>
			public char joinType = (char)fcSqlReportFilter.JoinTypes.InnerJoin;

			public Linkage(Linkage parent)
			{
				this.parent = parent;
			}

			/// <summary>
			/// joinType as text, as the data spec stores it.
			/// </summary>
			public string JoinType
			{
				get { return joinType.ToString(); }
				set { joinType = string.IsNullOrEmpty(value) ? (char)fcSqlReportFilter.JoinTypes.InnerJoin : value[0]; }
			}

			/// <summary>
			/// The legacy text of the joins up to this one, e.g. "(CustomerId·Customers·Id)";
			/// two columns reached the same way share it, and so share the joined table.
			/// </summary>
			public string Token
			{
				get
				{
					return (parent == null ? "" : parent.Token)
						+ "(" + leftFieldName + joinType + rightTableName + joinType + rightFieldName + ")";
				}
			}
		}

		#endregion

		/// <summary>
		/// Characters that the legacy column text uses for its own structure.
		/// </summary>
		public static readonly Regex safeName = new Regex("[(),\r\n·°¹³]");

		private static readonly char[] joinChars = { (char)fcSqlReportFilter.JoinTypes.InnerJoin, (char)fcSqlReportFilter.JoinTypes.LeftOuterJoin, (char)fcSqlReportFilter.JoinTypes.RightOuterJoin, (char)fcSqlReportFilter.JoinTypes.CrossJoin };

		public Linkage linkage;
		private string name = "";
		private string sourceName;
		private string prefix = "base";
		private string pivot;
		private fcSqlReportFilter.aTreeNode sourceNode;

		public fcReportColumn()
		{
			Visible = true;
		}

		/// <summary>
		/// Reads a Column element of the data spec, as CreateXmlElement writes it.
		/// </summary>
		public fcReportColumn(XmlReader reader) : this()
		{
			while (reader.NodeType != XmlNodeType.Element && reader.Read()) { }
			sourceName = reader.GetAttribute("sourceName");
			name = reader.GetAttribute("name") ?? sourceName ?? "";
			Expression = reader.GetAttribute("expression");
			Min = reader.GetAttribute("min");
			Max = reader.GetAttribute("max");
			Include = reader.GetAttribute("include");
			Exclude = reader.GetAttribute("exclude");
			Sort = reader.GetAttribute("sort");
			Aggregate = reader.GetAttribute("aggregate");
			pivot = reader.GetAttribute("pivot");
			Visible = reader.GetAttribute("visible") != "false";
			int order;
			if (int.TryParse(reader.GetAttribute("outputOrder"), out order))
				Sequence = order;
		}

		#region Properties

		public string Name
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		/// <summary>
		/// The column's path in the field tree: the key field and table of each join, then the
		/// column, e.g. "CustomerId·Customers·Name".
		/// </summary>
		public string AutoName
		{
			get { return PathOf(linkage) + sourceName; }
		}

		private static string PathOf(Linkage link)
		{
			if (link == null)
				return "";
			string owner, table;
			fcSql.UnsafeSqlName(link.rightTableName, out owner, out table);
			return PathOf(link.parent) + link.leftFieldName + "·" + table + "·";
		}

		public fcSqlReportFilter.aTreeNode SourceNode
		{
			get { return sourceNode; }
			set { sourceNode = value; }
		}

		public object Tag
		{
			get { return sourceNode; }
			set { sourceNode = value as fcSqlReportFilter.aTreeNode; }
		}

		public DataColumn SourceColumn
		{
			get { return sourceNode == null ? null : sourceNode.SourceColumn; }
		}

		public Type Type
		{
			get { return SourceColumn == null ? null : SourceColumn.DataType; }
		}

		public bool IsMissing { get; set; }
		public int Sequence { get; set; }

		/// <summary>
		/// A SQL expression over the other output columns; such a column has no source column.
		/// </summary>
		public string CustomSqlExpression { get; set; }

		public string Expression
		{
			get { return CustomSqlExpression; }
			set { CustomSqlExpression = value; }
		}

		public string Min { get; set; }
		public string Max { get; set; }
		/// <summary>
		/// Values, one per line, of which the column must hold one.
		/// </summary>
		public string Include { get; set; }
		/// <summary>
		/// Values, one per line, that the column must not hold.
		/// </summary>
		public string Exclude { get; set; }
		/// <summary>
		/// A SQL aggregate (Min, Max, Avg, Sum, StDev, Count) over all the rows.
		/// </summary>
		public string Aggregate { get; set; }
		public bool Visible { get; set; }
		public SortOrder Order { get; set; }

		/// <summary>
		/// Order as the criteria grid shows it: "", "Ascending" or "Descending".
		/// </summary>
		public string Sort
		{
			get { return Order == SortOrder.None ? "" : Order.ToString(); }
			set { Order = string.IsNullOrEmpty(value) ? SortOrder.None : (SortOrder)Enum.Parse(typeof(SortOrder), value, true); }
		}

		/// <summary>
		/// The alias of the column's table: "base", or that of its last join.
		/// </summary>
		public string Prefix
		{
			get { return linkage != null ? linkage.rightTableAlias : prefix; }
			set { prefix = value; }
		}

		public Linkage Links
		{
			get { return linkage; }
			set { linkage = value; }
		}

		public bool GroupBy { get { return pivot == "groupby"; } set { SetPivot("groupby", value); } }
		public bool ComputeAverage { get { return pivot == "avg"; } set { SetPivot("avg", value); } }
		public bool ComputeCount { get { return pivot == "count"; } set { SetPivot("count", value); } }
		public bool ComputeMax { get { return pivot == "max"; } set { SetPivot("max", value); } }
		public bool ComputeMin { get { return pivot == "min"; } set { SetPivot("min", value); } }
		public bool ComputeSum { get { return pivot == "sum"; } set { SetPivot("sum", value); } }

		private void SetPivot(string function, bool on)
		{
			if (on)
				pivot = function;
			else if (pivot == function)
				pivot = null;
		}

		#endregion

		#region Methods

		public static string MakeSafe(string text, Regex unsafeCharacters)
		{
			return text == null ? null : unsafeCharacters.Replace(text, "_");
		}

		/// <summary>
		/// True when the column is neither grouped nor computed, so needs no pivot.
		/// </summary>
		public bool IsStatic()
		{
			return string.IsNullOrEmpty(pivot);
		}

		/// <summary>
		/// The column's part of the pivot clause: ",name" or ",function(name)".
		/// </summary>
		public string SQLColumnName()
		{
			return "," + (IsStatic() ? Name : pivot + "(" + Name + ")");
		}

		public string SortClause()
		{
			return Name + (Order == SortOrder.Descending ? " DESC" : "");
		}

		/// <summary>
		/// Reads one column of the legacy text, "(left·table·right)...name", up to a comma or
		/// a line end; each join gets its table's alias from aliases, shared by the columns that
		/// reach the table the same way.
		/// </summary>
		public void Deserialize(fcReportNode.TableAliases aliases, StreamReader sr)
		{
			StringBuilder text = new StringBuilder();
			while (sr.Peek() >= 0)
			{
				char c = (char)sr.Read();
				if (c == ',' || c == '\n')
					break;
				if (c != '\r')
					text.Append(c);
			}
			string s = text.ToString().Trim();
			string leftTable = null, leftAlias = "base";
			if (aliases == null)
				aliases = new fcReportNode.TableAliases();
			while (s.StartsWith("("))
			{
				int end = s.IndexOf(')');
				string[] parts = s.Substring(1, end - 1).Split(joinChars);
				linkage = new Linkage(linkage);
				linkage.joinType = s[1 + parts[0].Length];
				linkage.leftTableName = leftTable;
				linkage.leftTableAlias = leftAlias;
				linkage.leftFieldName = parts[0];
				linkage.rightTableName = parts[1];
				linkage.rightFieldName = parts[2];
				string token = linkage.Token;
				linkage.rightTableAlias = aliases.ContainsKey(token) ? aliases[token] : aliases.Add(token, parts[1]);
				leftTable = parts[1];
				leftAlias = linkage.rightTableAlias;
				s = s.Substring(end + 1);
			}
			sourceName = s;
			Name = AutoName;
		}

		/// <summary>
		/// The Column element of the data spec; the table it sits in gives its joins.
		/// </summary>
		public fcXmlElement CreateXmlElement()
		{
			fcXmlElement e = new fcXmlElement("Column");
			AddAttribute(e, "name", Name);
			AddAttribute(e, "sourceName", sourceName);
			AddAttribute(e, "expression", CustomSqlExpression);
			AddAttribute(e, "min", Min);
			AddAttribute(e, "max", Max);
			AddAttribute(e, "include", Include);
			AddAttribute(e, "exclude", Exclude);
			AddAttribute(e, "sort", Sort);
			AddAttribute(e, "aggregate", Aggregate);
			AddAttribute(e, "pivot", pivot);
			if (!Visible)
				AddAttribute(e, "visible", "false");
			return e;
		}

		private static void AddAttribute(fcXmlElement e, string name, string value)
		{
			if (string.IsNullOrEmpty(value))
				return;
			value = System.Security.SecurityElement.Escape(value).Replace("\r", "&#13;").Replace("\n", "&#10;");
			e.AddAttribute(name, value);
		}

		/// <summary>
		/// Writes the column's part of the report's SELECT. A column read from a table goes into
		/// the inner select (fields, its joins into from, its criteria into innerWhere, grouping
		/// into innerGroup); a custom expression is computed over those results (customFields and
		/// where). Sorting is by output name, in the outermost order by.
		/// </summary>
		public void BuildSelectStatement(string dbOwner, fcReportNode.TableAliases aliases,
			StringBuilder fields, StringBuilder from, StringBuilder where, StringBuilder sort, StringBuilder group,
			StringBuilder innerWhere, StringBuilder innerSort, StringBuilder innerGroup, StringBuilder customFields)
		{
			string output = Quoted(Name);
			string source;
			if (!string.IsNullOrEmpty(CustomSqlExpression))
			{
				source = "(" + CustomSqlExpression + ")";
				if (Visible)
					AppendCustom(customFields, source + " as " + output);
				AppendCriteria(where, source, Type);
			}
			else
			{
				source = JoinTables(aliases, linkage, from) + "." + Quoted(sourceName);
				if (Visible)
					AppendList(fields, (GroupBy || IsStatic() ? source : pivot + "(" + source + ")") + " as " + output);
				AppendCriteria(innerWhere, source, Type);
				if (GroupBy)
					AppendList(innerGroup, source);
			}
			if (Order != SortOrder.None)
				AppendList(sort, (Visible ? output : source) + (Order == SortOrder.Descending ? " DESC" : ""));
		}

		/// <summary>
		/// Writes a column whose value is Aggregate over all the rows: a cross join of a one-row
		/// select, whose value the outer select shows as agg{number}.
		/// </summary>
		public void BuildAggregateSelectStatement(string dbOwner, fcReportNode.TableAliases aliases,
			StringBuilder customFields, StringBuilder aggregate, int number)
		{
			string baseTable = null;
			foreach (var pair in aliases)
				if (pair.Value == "base")
					baseTable = pair.Key;
			string output = Quoted(Name);
			fcReportNode.TableAliases own = new fcReportNode.TableAliases();
			own.Add(baseTable);
			StringBuilder joins = new StringBuilder();
			string source = JoinTables(own, linkage, joins) + "." + Quoted(sourceName);
			string table = fcSql.SafeSqlName(baseTable);
			if (!string.IsNullOrEmpty(dbOwner) && dbOwner != "dbo" && dbOwner != "[dbo]" && baseTable.IndexOf('.') < 0)
				table = fcSql.SafeSqlName(dbOwner, baseTable);
			AppendCustom(customFields, string.Format("agg{0}.{1}", number, output));
			aggregate.AppendFormat("\r\ncross join  (select {0}({1}) as {2} from {3} as base{4}) as agg{5}", Aggregate, source, output, table, joins, number);
		}

		/// <summary>
		/// Adds the joins up to link to from, once for each way of reaching a table, and returns
		/// the alias of link's table.
		/// </summary>
		private static string JoinTables(fcReportNode.TableAliases aliases, Linkage link, StringBuilder from)
		{
			if (link == null)
				return "base";
			string left = JoinTables(aliases, link.parent, from);
			string token = link.Token;
			if (aliases.ContainsKey(token))
				return aliases[token];
			string alias = aliases.Add(token, link.rightTableName);
			string owner, table;
			fcSql.UnsafeSqlName(link.rightTableName, out owner, out table);
			string kind;
			switch ((fcSqlReportFilter.JoinTypes)link.joinType)
			{
				case fcSqlReportFilter.JoinTypes.LeftOuterJoin: kind = "left outer join"; break;
				case fcSqlReportFilter.JoinTypes.RightOuterJoin: kind = "right outer join"; break;
				case fcSqlReportFilter.JoinTypes.CrossJoin: kind = "cross join"; break;
				default: kind = "inner join"; break;
			}
			from.AppendFormat("\r\n{0,-11} {1} as {2}", kind, fcSql.SafeSqlName(owner, table), alias);
			if (link.joinType != (char)fcSqlReportFilter.JoinTypes.CrossJoin)
				from.AppendFormat(" on {0}.[{1}] = {2}.[{3}]", left, link.leftFieldName, alias, link.rightFieldName);
			return alias;
		}

		/// <summary>
		/// Min, Max, Include and Exclude as conditions on source, the values written as SQL
		/// literals of the column's type.
		/// </summary>
		private void AppendCriteria(StringBuilder where, string source, Type type)
		{
			if (!string.IsNullOrEmpty(Min))
				AppendCondition(where, string.Format("{0} >= {1}", source, Literal(Min, type)));
			if (!string.IsNullOrEmpty(Max))
				AppendCondition(where, string.Format("{0} <= {1}", source, Literal(Max, type)));
			string list = LiteralList(Include, type);
			if (list != null)
				AppendCondition(where, string.Format("{0} in ({1})", source, list));
			list = LiteralList(Exclude, type);
			if (list != null)
				AppendCondition(where, string.Format("{0} not in ({1})", source, list));
		}

		private static string LiteralList(string values, Type type)
		{
			if (string.IsNullOrEmpty(values))
				return null;
			StringBuilder list = new StringBuilder();
			foreach (string value in values.Split('\r', '\n'))
				if (value.Trim().Length > 0)
					AppendList(list, Literal(value.Trim(), type));
			return list.Length == 0 ? null : list.ToString();
		}

		private static string Literal(string value, Type type)
		{
			if (type != null && type != typeof(string))
			{
				try
				{
					return fcSql.ToString(type == typeof(Guid) ? new Guid(value) : Convert.ChangeType(value.Replace(",", ""), type));
				}
				catch (Exception)
				{
				}
			}
			return fcSql.ToString(value);
		}

		private static void AppendCondition(StringBuilder where, string condition)
		{
			if (where.Length > 0)
				where.Append("\r\n        and ");
			where.Append(condition);
		}

		private static string Quoted(string name)
		{
			return "[" + (name ?? "").Replace("]", "]]") + "]";
		}

		/// <summary>
		/// An item of the outer select list, which starts with all of the inner results.
		/// </summary>
		private static void AppendCustom(StringBuilder customFields, string item)
		{
			AppendList(customFields.Length == 0 ? customFields.Append("results.*") : customFields, item);
		}

		private static void AppendList(StringBuilder list, string item)
		{
			if (list.Length > 0)
				list.Append(", ");
			list.Append(item);
		}

		#endregion
	}
}
