/*
 * Wraps one saved report as a Windows Forms tree node. The node holds the report's data definition
 * (base table, owner, columns and joins), turns it into SQL and fetches the data. It drives a
 * DevExpress report object, or a report type created from stored assembly bytes, through
 * reflection for preview, printing, design and export. The data definition moves between XML text
 * (DataSpec), a legacy "table:columns" text and a marker-delimited block embedded in the layout,
 * and ReportLayoutSaveFile bundles SQL, layout, XSLT and data spec into one XML document. Saving
 * and enumeration go through a reports table and save procedure that ReportDatabaseInfo locates or
 * generates and caches per connection string, while static caches are shared by all nodes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using DevExpress.XtraReports.UI;
using DataControls;
using DevExpress.XtraPrinting;

namespace SelveVik
{
	/// <summary>
	/// Summary description for fcReportNode.
	/// </summary>
	[DefaultEvent("LoadRest")]
	[DefaultProperty("DataView")]
	public class fcReportNode : TreeNode
	{
		#region protected / private instance variables

		/// <summary>
		/// Empty index-argument array for PropertyInfo.GetValue and SetValue on non-indexed
		/// properties, shared so no array is allocated per call.
		/// </summary>
		private static object[] nullArray = new object[0];
		/// <summary>
		/// Created during type initialization; its constructor hooks AppDomain.AssemblyResolve, so
		/// assembly loads that fail by default are retried through AssemblyResolver for the whole
		/// process.
		/// </summary>
		private static AssemblyResolver resolver = new AssemblyResolver();
		
	    /// <summary>
	    /// Ordered column list of the data definition; SelectStatement, the serializers and the
	    /// DataSpec setter all read or rebuild it, and a column's position becomes its outputOrder
	    /// when serialized.
	    /// </summary>
	    protected fcFilterCriteria cColumns = new fcFilterCriteria();
	    /// <summary>
	    /// Table and column mapping of the reports store, filled by ReportDatabaseInfo.Get from
	    /// Save, DeleteReport, EnumerateSubReports or ReportTable, and copied into nodes that
	    /// enumeration creates.
	    /// </summary>
	    protected ReportDatabaseInfo tag_ReportDatabaseInfo;
		
		/// <summary>
		/// Marker lines that open and close the data block embedded in a layout;
		/// ReportLayoutStringRepx writes the block and ExtractDataSpecFromLayout reads it, both
		/// comparing whole lines with ==.
		/// </summary>
		private static string DATA_SERIALIZE_BEGIN = "/********** Report Data";
		private static string DATA_SERIALIZE_END = "**********/";
		/// <summary>
		/// Data connector for this node, normally an fcSql; DataConnector falls back to the parent
		/// node's when this is null, and GenerateData fills it with a new fcSql on first use.
		/// </summary>
		private object dataSource;
		private Hashtable links;
		private String printer;
		/// <summary>
		/// Assemblies loaded from DllImage bytes, keyed by report ID and shared by all nodes, so a
		/// report's assembly is reused instead of being loaded again.
		/// </summary>
		private static Hashtable reportDlls = new Hashtable();
        
        /// <summary>
        /// Image-list indices for folder, report and precompiled-report icons; -1 until
        /// PrepareImageList has run, and SetTreeIcon uses them as they stand.
        /// </summary>
        private static int folderIndex = -1;
        private static int reportIndex = -1;
        private static int compiledReportIndex = -1;
		
		private EventHandler onLoadRest;
		private EventHandler onBaseTableChanged;
		
		/// <summary>
		/// Icons read from this type's resources on the first PrepareImageList call and kept for
		/// later calls.
		/// </summary>
		private static Hashtable resources;

		/// <summary>
		/// Maps table names and link tokens to SQL aliases; rebuilt from scratch by
		/// SelectStatement, the DataSpec setter and DeserializeReportDataDefinition, and passed to
		/// each column when it is deserialized or turned into SQL.
		/// </summary>
		private TableAliases source_table_aliases;
		private Exception lastError;
		/// <summary>
		/// SQL text last sent by GenerateData, including any row-count prefix; LastQuery exposes
		/// it.
		/// </summary>
		private String lastSQL = null;
		private String sqlConnection;
		/// <summary>
		/// Base table or routine name without its owner; the owner lives in dbOwner and BaseTable
		/// recombines the two.
		/// </summary>
		private String baseTable;
		/// <summary>
		/// fieldList, whereClause, sortClause and groupClause keep pieces of the last
		/// SelectStatement run; FieldList, WhereClause and SortClause run SelectStatement only
		/// while their piece is still null.
		/// </summary>
		private String fieldList;
		private String whereClause;
		private String sortClause;
		private String groupClause;
		private String destination;
		private int exportType;
		private int order;
		/// <summary>
		/// dllTypeName and dllImage describe a report type compiled into an assembly; a DllImage or
		/// a non-empty type name makes IsPrecompiled true.
		/// </summary>
		private String dllTypeName;
		private byte[] dllImage;
		/// <summary>
		/// The report object, usually an XtraReport or a type from the plugin; most Report*
		/// wrappers reach it through Get, Set and Invoke, which return null or do nothing while it
		/// is null.
		/// </summary>
		private object report;
		/// <summary>
		/// Assembly set by CacheAssemblies from ReportDLLs or from DllImage bytes.
		/// </summary>
		private Assembly plugin;
		/// <summary>
		/// Per-type reflection cache, from assembly-qualified type name to member name to the
		/// member found, shared by all nodes and filled lazily by GetEvent, GetMethod and
		/// GetProperty.
		/// </summary>
		private static Dictionary<string, Dictionary<string, MemberInfo>> typeMemberCache;
		/// <summary>
		/// Parameters of a function or procedure used as base table, keyed by 1-based position;
		/// paramsString writes them in key order.
		/// </summary>
		private Dictionary<int, FuncParam> funcParams;
		/// <summary>
		/// Object type code of the base table as switched on in SelectStatement: null, "U" or "V"
		/// select from it, "TF" selects from it with arguments, "FN" calls it as a scalar, "P"
		/// executes it.
		/// </summary>
		private String baseTableXType;

		/// <summary>
		/// Owner of the base table, recombined with the name by BaseTable and SafeBaseTable; the
		/// BaseTable setter, DeserializeTable and the saved file's owner attribute all replace it.
		/// </summary>
		private string dbOwner = "[drabetro sequel]";
		/// <summary>
		/// HTML and Excel XSLT text kept with the report; RefreshXslt regenerates both and
		/// ReportLayoutSaveFile stores and restores them.
		/// </summary>
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		private string reportLayoutStringXsltHtml = "";
		private string reportLayoutStringXsltExcel = "";

		#endregion

		/// <summary>
		/// Raised from OnLoadRest once LoadAll has created the report object, so subscribers can
		/// fill in what needs it.
		/// </summary>
		public event EventHandler LoadRest
		{
			add { onLoadRest += value; }
			remove { onLoadRest -= value; }
		}

		/// <summary>
		/// Raised from OnBaseTableChanged whenever the BaseTable setter actually changes the stored
		/// table or clears it.
		/// </summary>
		public event EventHandler BaseTableChanged
		{
			add { onBaseTableChanged += value; }
			remove { onBaseTableChanged -= value; }
		}

		/// <summary>
		/// One routine parameter. Key is its 1-based position, Value is the argument text where an
		/// empty string means the SQL default, and XType is a type code copied from the column's
		/// "xtype" extended property, -1 when not given.
		/// </summary>
		public class FuncParam
		{
			public int Key;
			public String Name;
			public String Value;
			public int XType;

			/// <summary>
			/// Each constructor fills only what it takes; a missing key or xType becomes -1 and a
			/// missing value becomes an empty string, which paramsString writes as default.
			/// </summary>
			public FuncParam(String name, String value) {
				Initialize( -1, name, value, -1);
			}
			public FuncParam(int key, String name) {
				Initialize( key, name, "", -1);
			}
			public FuncParam(int key, String name, int xType) {
				Initialize( key, name, "", xType);
			}
			public FuncParam(int key, String name, String value) {
				Initialize( key, name, value, -1);
			}
			public FuncParam(int key, String name, String value, int xType) {
				Initialize( key, name, value, xType);
			}
			void Initialize(int key, String name, String value, int xType)
			{
				this.Key = key;
				this.Name = name;
				this.Value = value;
				this.XType = xType;
			}
		}

		/// <summary>
		/// Dictionary from a base table name or a link token to its SQL alias; the base table gets
		/// alias "base" and linked tables get a lowercase letter plus a counter.
		/// </summary>
		public class TableAliases : Dictionary<string,string>
		{
			/// <summary>
			/// Dictionary.Add throws if the same base table name is added twice, so callers start
			/// from a new instance before registering the base table.
			/// </summary>
			public String Add(String baseTable) {
				base.Add(baseTable, "base");
				return "base";
			}

			/// <summary>
			/// Alias is the first letter of the table name without owner, lowercased, plus the
			/// lowest counter not already used as an alias. Example: "dbo.Orders" gives "o1"; a
			/// later link to "Orders" or "Options" gives "o2". An empty table name makes Substring
			/// throw.
			/// </summary>
			public String Add(String linkToken, String table) {
				string owner, noOwner;
				DataControls.fcSql.UnsafeSqlName(table, out owner, out noOwner);
				string linkTable;
				string alias = noOwner.Substring(0,1).ToLower();
				int i = 1;
				do {
					linkTable = string.Format(@"{0}{1}", alias, i++);
				} while (ContainsValue(linkTable));
				base.Add(linkToken, linkTable);
				return linkTable;
			}
		}

		#region Report reflection wrappers

		/// <summary>
		/// The wrappers from here on read and write members of the report object by name through
		/// Get, Set and Invoke, so the same calls work on an XtraReport or on any plugin type
		/// exposing members with those names; a missing member or null report yields null or no
		/// effect.
		/// </summary>
		public object ReportDataSource
		{
			get { return Get(report, "DataSource", null); }
			set { Set(report, "DataSource", value); }
		}

		public object ReportDataAdapter
		{
			get { return Get(report, "DataAdapter", null); }
			set { Set(report, "DataAdapter", value); }
		}

		public object ReportScriptLanguage
		{
			get { return Get(report, "ScriptLanguage", null); }
			set { Set(report, "ScriptLanguage", value); }
		}

		public object ReportPrintingSystem
		{
			get { return Get(report, "PrintingSystem", null); }
			set { Set(report, "PrintingSystem", value); }
		}

		/// <summary>
		/// The getter reads PreviewFormEx from the report's printing system, while the setter
		/// writes the report's own PreviewForm property.
		/// </summary>
		public Form ReportPreviewForm
		{
			get
			{
				object printingSystem = ReportPrintingSystem;
				if (printingSystem == null)
				{
					return null;
				}
				object form = Get(printingSystem, "PreviewFormEx", null);
				return form as Form;
			}
			set { Set(report, "PreviewForm", value); }
		}

		public object ReportTag
		{
			get { return Get(report, "Tag", null); }
			set { Set(report, "Tag", value); }
		}

		public String[] ReportScriptReferences
		{
			get { return Get(report, "ScriptReferences", null) as String[]; }
			set { Set(report, "ScriptReferences", value); }
		}

		public IEnumerable ReportBands
		{
			get { return Get(report, "Bands", null) as IEnumerable; }
			set { Set(report, "Bands", value); }
		}

		/// <summary>
		/// True when the current data came from XML rows: ProcessDataTable returns the "Appraisals"
		/// table built from them, and RefreshXslt only runs in that case.
		/// </summary>
		public bool hasXmlDataSource
		{
			get
			{
				DataView dv = DataView;
				if (dv == null)
				{
					return false;
				}
				return dv.Table.TableName == "Appraisals";
			}
		}

		/// <summary>
		/// Returns the member map for a type, creating and registering an empty one the first time
		/// its assembly-qualified name is seen.
		/// </summary>
		private static Dictionary<string, MemberInfo> LookupTypeCache(Type target)
		{
			string typeName = target.AssemblyQualifiedName;
			if (typeMemberCache == null)
			{
				typeMemberCache = new Dictionary<string, Dictionary<string, MemberInfo>>();
			}
			Dictionary<string, MemberInfo> members = null;
			if (typeMemberCache.ContainsKey(typeName))
			{
				members = typeMemberCache[typeName];
			}
			else
			{
				members = new Dictionary<string, MemberInfo>();
				typeMemberCache.Add(typeName, members);
			}
			return members;
		}

		/// <summary>
		/// Looks up a public event by name and caches the result, null included, so a missing event
		/// is searched for only once per type.
		/// </summary>
		protected static EventInfo GetEvent(object target, string eventName)
		{
			Type type = target.GetType();
			Dictionary<string, MemberInfo> members = LookupTypeCache(type);
			EventInfo info = null;
			if (!members.ContainsKey(eventName))
			{
				info = type.GetEvent(eventName);
				members.Add(eventName, info);
			}
			else
			{
				info = members[eventName] as EventInfo;
			}
			return info;
		}

		/// <summary>
		/// Finds a public method by name whose parameters fit p; a null or empty p fits only a
		/// parameterless method. Results are cached under the method name alone, so once a method
		/// is cached for a type, later calls with that name get it whatever arguments are given.
		/// </summary>
		protected static MethodInfo GetMethod(object target, string methodName, object[] p)
		{
			Type type = target.GetType();
			Dictionary<string, MemberInfo> members = LookupTypeCache(type);
			MethodInfo info = null;
			if (!members.ContainsKey(methodName))
			{
				foreach (MethodInfo method in type.GetMethods())
				{
					if (method.Name != methodName)
					{
						continue;
					}
					info = method;
					bool matches = false;
					ParameterInfo[] parameters = method.GetParameters();
					if ((parameters == null || parameters.Length == 0) && (p == null || p.Length == 0))
					{
						matches = true;
					}
					else if (p != null && parameters.Length == p.Length)
					{
						matches = true;
						for (int i = 0; i < parameters.Length; i++)
						{
							// Parameter types are matched by simple name as well as by
							// assignability, so a same-named type that is not assignable still
							// matches; Invoke then converts the argument with CoerceType.
							if (parameters[i].ParameterType.Name != p[i].GetType().Name
								&& !parameters[i].ParameterType.IsAssignableFrom(p[i].GetType()))
							{
								matches = false;
								break;
							}
						}
					}
					if (matches)
					{
						if (members.ContainsKey(methodName))
						{
							members[methodName] = info;
						}
						else
						{
							members.Add(methodName, info);
						}
						break;
					}
				}
			}
			else
			{
				info = members[methodName] as MethodInfo;
			}
			return info;
		}

		/// <summary>
		/// Public property lookup with the same caching as GetEvent, null results included.
		/// </summary>
		protected static PropertyInfo GetProperty(object target, string propertyName)
		{
			Type type = target.GetType();
			Dictionary<string, MemberInfo> members = LookupTypeCache(type);
			PropertyInfo info = null;
			if (!members.ContainsKey(propertyName))
			{
				info = type.GetProperty(propertyName);
				members.Add(propertyName, info);
			}
			else
			{
				info = members[propertyName] as PropertyInfo;
			}
			return info;
		}

		/// <summary>
		/// Returns null without calling when target is null or no method is found; otherwise each
		/// argument is converted in place to its declared parameter type, so the caller's p array
		/// is changed.
		/// </summary>
		protected static object Invoke(object target, string methodName, params object[] p)
		{
			if (target == null)
			{
				return null;
			}
			MethodInfo method = GetMethod(target, methodName, p);
			if (method == null)
			{
				return null;
			}
			if (p != null && p.Length > 0)
			{
				ParameterInfo[] parameters = method.GetParameters();
				for (int i = 0; i < p.Length; i++)
				{
					p[i] = CoerceType(p[i], parameters[i].ParameterType);
				}
			}
			return method.Invoke(target, p);
		}

		/// <summary>
		/// Does nothing for a null target or a missing property; the value is converted to the
		/// property type before it is set.
		/// </summary>
		protected static void Set(object target, string propertyName, object value)
		{
			if (target == null)
			{
				return;
			}
			PropertyInfo property = GetProperty(target, propertyName);
			if (property == null)
			{
				return;
			}
			value = CoerceType(value, property.PropertyType);
			property.SetValue(target, value, nullArray);
		}

		/// <summary>
		/// A null resultType returns the raw value; otherwise the value goes through CoerceType.
		/// </summary>
		protected static object Get(object target, string propertyName, Type resultType)
		{
			if (target == null)
			{
				return null;
			}
			PropertyInfo property = GetProperty(target, propertyName);
			if (property == null)
			{
				return null;
			}
			object value = property.GetValue(target, nullArray);
			if (resultType == null)
			{
				return value;
			}
			return CoerceType(value, resultType);
		}

		/// <summary>
		/// Converts in three steps: an assignable value is returned as is; enum to enum maps by
		/// member name, so Enum.Parse throws if the target lacks that name; otherwise a targetType
		/// instance is made with its parameterless constructor and each readable source property is
		/// copied onto a writable target property of the same name. Example: a source with Title
		/// and Separator yields a new target with those two set and the rest at defaults. Null
		/// stays null.
		/// </summary>
		protected static object CoerceType(object source, Type targetType)
		{
			if (source == null)
			{
				return null;
			}
			Type sourceType = source.GetType();
			if (targetType.IsAssignableFrom(sourceType))
			{
				return source;
			}
			if (sourceType.IsEnum && targetType.IsEnum)
			{
				string name = source.ToString();
				return Enum.Parse(targetType, name);
			}
			object result = Activator.CreateInstance(targetType);
			foreach (PropertyInfo sourceProperty in sourceType.GetProperties())
			{
				if (sourceProperty.CanRead)
				{
					PropertyInfo targetProperty = targetType.GetProperty(sourceProperty.Name);
					if (targetProperty != null && targetProperty.CanWrite)
					{
						object value = sourceProperty.GetValue(source, nullArray);
						targetProperty.SetValue(result, value, nullArray);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Export wrappers call the report's export method by name; an options object passes
		/// through CoerceType when the method's parameter type differs.
		/// </summary>
		protected void ReportExportToHtml(Stream s, HtmlExportOptions opt)
		{
			Invoke(report, "ExportToHtml", s, opt);
		}

		protected void ReportExportToMht(Stream s, MhtExportOptions opt)
		{
			Invoke(report, "ExportToMht", s, opt);
		}

		protected void ReportExportToPdf(Stream s, PdfExportOptions opt)
		{
			Invoke(report, "ExportToPdf", s, opt);
		}

		protected void ReportExportToXls(Stream s, XlsExportOptions opt)
		{
			Invoke(report, "ExportToXls", s, opt);
		}

		protected void ReportExportToRtf(Stream s, RtfExportOptions opt)
		{
			Invoke(report, "ExportToRtf", s, opt);
		}

		protected void ReportExportToText(Stream s, TextExportOptions opt)
		{
			Invoke(report, "ExportToText", s, opt);
		}

		/// <summary>
		/// Does nothing when the report or its printing system is missing.
		/// </summary>
		protected void ReportSetCommandVisibility(PrintingSystemCommand command, CommandVisibility visibility)
		{
			object printingSystem = ReportPrintingSystem;
			if (printingSystem != null)
			{
				Invoke(printingSystem, "SetCommandVisibility", command, visibility);
			}
		}

		protected void ReportAddCommandHandler(DevExpress.XtraPrinting.Native.ICommandHandler handler)
		{
			object printingSystem = Get(report, "PrintingSystem", null);
			Invoke(printingSystem, "AddCommandHandler", handler);
		}

		public void ReportLoadLayoutRepx(Stream source)
		{
			Invoke(report, "LoadLayout", source);
		}

		/// <summary>
		/// Reads the whole stream as text and hands it to ReportLayoutSaveFile, which parses the
		/// drabetroReport XML and falls back to loading the text as a layout.
		/// </summary>
		public void ReportLoadLayoutDrabetroReport(Stream source)
		{
			ReportLayoutSaveFile = new StreamReader(source).ReadToEnd();
		}

		public void ReportSaveLayoutRepx(Stream destination)
		{
			Invoke(report, "SaveLayout", destination);
		}

		/// <summary>
		/// Both XSLT savers build the stylesheet from the report cast to XtraReport and write it as
		/// text into destination.
		/// </summary>
		public void ReportSaveLayoutXsltExcel(Stream destination)
		{
			XtraReport xtraReport = report as XtraReport;
			XtraReportXsltBuilder builder = new XtraReportXsltBuilder(xtraReport);
			reportSaveLayoutXslt(destination, builder.GetExcelXsltString());
		}

		public void ReportSaveLayoutXsltHtml(Stream destination)
		{
			XtraReport xtraReport = report as XtraReport;
			XtraReportXsltBuilder builder = new XtraReportXsltBuilder(xtraReport);
			reportSaveLayoutXslt(destination, builder.GetHtmlXsltString());
		}

		private void reportSaveLayoutXslt(Stream destination, string xsltString)
		{
			// The writer is flushed but not disposed, since disposing a StreamWriter closes the
			// underlying stream; destination stays open for the caller.
			StreamWriter sw = new StreamWriter(destination);
			sw.Write(xsltString);
			sw.Flush();
		}

		/// <summary>
		/// Relies on report being set and exposing PrintDialog; the invoked result is unboxed
		/// directly to DialogResult.
		/// </summary>
		public DialogResult ReportPrintDialog()
		{
			return (DialogResult)Invoke(report, "PrintDialog");
		}

		public void ReportPrint()
		{
			Invoke(report, "Print");
		}

		public void ReportClearContent()
		{
			object printingSystem = Get(report, "PrintingSystem", null);
			Invoke(printingSystem, "ClearContent");
		}

		public void ReportShowPreview()
		{
			Invoke(report, "ShowPreview");
		}

		public void ReportShowDesigner()
		{
			Invoke(report, "ShowDesigner");
		}

		/// <summary>
		/// Attaches handler to the report's BeforePrint event as given, with no delegate-type
		/// check, and returns it; returns null when there is no report or no such event.
		/// </summary>
		public Delegate AddReportBeforePrint(Delegate handler)
		{
			if (report == null)
			{
				return null;
			}
			EventInfo info = GetEvent(report, "BeforePrint");
			if (info == null)
			{
				return null;
			}
			info.AddEventHandler(report, handler);
			return handler;
		}

		/// <summary>
		/// When handler's delegate type differs from the event's, a generated stub with the event's
		/// signature is attached instead; the returned delegate is the one actually attached, which
		/// is what a caller needs to detach it later.
		/// </summary>
		public Delegate AddReportDesignerLoaded(Delegate handler)
		{
			if (report == null)
			{
				return null;
			}
			EventInfo info = GetEvent(report, "DesignerLoaded");
			if (info == null)
			{
				return null;
			}
			if (info.EventHandlerType != handler.GetType())
			{
				handler = CreateHandlerStub(info, handler);
			}
			info.AddEventHandler(report, handler);
			return handler;
		}

		/// <summary>
		/// Emits, in a new dynamic assembly, a public type with a method shaped like the event
		/// delegate's first reflected method, whose body loads each argument and calls
		/// handler.Method with them, then wraps that method in a delegate.
		/// </summary>
		private Delegate CreateHandlerStub(EventInfo _event, Delegate handler)
		{
			AssemblyName assemblyName = new AssemblyName(_event.EventHandlerType.Name + "dynamic");
			AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.RunAndSave);
			ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name, assemblyName.Name + ".dll");
			TypeBuilder typeBuilder = moduleBuilder.DefineType(_event.EventHandlerType.Name + "Stub", TypeAttributes.Public);
			Type handlerType = _event.EventHandlerType;
			MethodInfo invokeMethod = handlerType.GetMethods()[0];
			ParameterInfo[] parameters = invokeMethod.GetParameters();
			Type[] parameterTypes = new Type[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				parameterTypes[i] = parameters[i].ParameterType;
			}
			MethodBuilder methodBuilder = typeBuilder.DefineMethod(invokeMethod.Name, invokeMethod.Attributes, invokeMethod.CallingConvention, invokeMethod.ReturnType, parameterTypes);
			ILGenerator il = methodBuilder.GetILGenerator();
			for (int i = 0; i < parameterTypes.Length; i++)
			{
				il.Emit(OpCodes.Ldarg, i);
			}
			il.Emit(OpCodes.Call, handler.Method);
			il.Emit(OpCodes.Ret);
			Type stubType = typeBuilder.GetType();
			Delegate stub = (Delegate)Activator.CreateInstance(stubType, new object[] { stubType.GetMethod(methodBuilder.Name) });
			return stub;
		}

		/// <summary>
		/// Same stub rule as AddReportDesignerLoaded, but for StartPrint on the report's printing
		/// system; null when the report, printing system or event is missing.
		/// </summary>
		public Delegate ReportStartPrint(Delegate handler)
		{
			if (report == null)
			{
				return null;
			}
			object printingSystem = ReportPrintingSystem;
			if (printingSystem == null)
			{
				return null;
			}
			EventInfo info = GetEvent(printingSystem, "StartPrint");
			if (info == null)
			{
				return null;
			}
			if (info.EventHandlerType != handler.GetType())
			{
				handler = CreateHandlerStub(info, handler);
			}
			info.AddEventHandler(printingSystem, handler);
			return handler;
		}

		#endregion

		#region Constructors

		public fcReportNode()
		{
		}
        #endregion

        #region Column operations

        /// <summary>
        /// Parses displayAs as one or more serialized columns in a row, resolving table references
        /// through the current source_table_aliases. Sequence numbers restart at 0 on each call.
        /// Returns the last column parsed, null for empty text, or null as soon as cColumns.Append
        /// reports a negative result; columns appended before that stay in the list.
        /// </summary>
        public fcReportColumn AddColumn(String displayAs)
		{
		    MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes (displayAs));
		    StreamReader sr = new StreamReader (ms, Encoding.UTF8);
			fcReportColumn col = null;
			int n = 0;
			while (sr.Peek () >= 0)	// load all of the columns
			{
				col = new fcReportColumn();
				col.Deserialize(source_table_aliases, sr);
				col.Sequence = n++;
				if (cColumns.Append(col) < 0) return null;
			}
			return col;
		}
		#endregion

		#region - Exposed property members (Editor/Designer browsable)

		[
		DefaultValue(null),
		]
		public String BaseTable {
			// Returns the bare table name for owner "dbo" or "[dbo]" unless the object is a scalar
			// function ("FN"), which keeps its owner; any other owner is combined through
			// SafeSqlName. Example: owner "dbo" with "Orders" gives "Orders", owner "sales" gives
			// the owner-qualified name.
			get
			{
				if (baseTable == null)
				{
					return null;
				}

				if (dbOwner == "[dbo]" || dbOwner == "dbo")
				{
					if (this.BaseTableXType != "FN")
						return baseTable;
				}

				return DataControls.fcSql.SafeSqlName(dbOwner, baseTable);
			}
			// Splits value into owner and table. If the owner matches dbOwner ignoring case, or
			// either owner is null, and the table name matches too, nothing changes and no event
			// fires. Otherwise both are replaced, the owner possibly by null, and BaseTableChanged
			// is raised; setting null raises it only when a table was set.
			set
			{
				if (value != null)
				{
					string owner, thetable;
					fcSql.UnsafeSqlName(value, out owner, out thetable);

					if (owner == null || dbOwner == null || string.Compare (owner, dbOwner, true /* ignoreCase */) == 0)
						if (thetable != null && baseTable != null && string.Compare (thetable, baseTable, true /*ignoreCase*/) == 0)
							return;
					dbOwner = owner;
					baseTable = thetable;
				}
				else
				{
					if (baseTable == null)
					{
						return;
					}
					baseTable = null;
				}
				OnBaseTableChanged();
			}
		}

		/// <summary>
		/// Unlike BaseTable, drops owner "[dbo]" even for scalar functions, drops "dbo" only when
		/// the type is not "FN", and always quotes through SafeSqlName. Example: owner "dbo" with
		/// type "FN" keeps the owner, as SQL Server requires scalar functions to be called with
		/// their schema.
		/// </summary>
		public string SafeBaseTable {
			get
			{
				if (baseTable == null)
				{
					return null;
				}

				if (dbOwner == "[dbo]" || (dbOwner == "dbo" && this.BaseTableXType != "FN"))
					return DataControls.fcSql.SafeSqlName(baseTable);

				return DataControls.fcSql.SafeSqlName(dbOwner, baseTable);
			}
		}

		public String Destination {
			get	{return destination;}
			set	{destination=value;}
		}

		public int ExportType
		{
			get {return exportType;}
			set {exportType = value;}
		}

		public int Order {
		    get {return order;} set {order = value;}
		}
		
		public fcFilterCriteria Columns {
			get	{return cColumns;}
		}


		#endregion

		/// <summary>
		/// Copies identity, text, data definition, the report object (same reference), assembly
		/// bytes, type name and printer into dest; the connection string only when dest has none.
		/// </summary>
		public void CopyTo(fcReportNode dest)
		{
			if (dest.sqlConnection == null)
			{
				dest.sqlConnection = this.sqlConnection;
			}
			dest.ID = this.ID;
			dest.Text = this.Text;
			dest.DataSpec = this.DataSpec;
			dest.Report = this.Report;
			dest.dllImage = this.dllImage;
			dest.dllTypeName = this.dllTypeName;
			dest.printer = this.printer;
		}

		/// <summary>
		/// BaseTable is set before DataSpec because the DataSpec setter's legacy form falls back on
		/// BaseTable, and a base table change raises BaseTableChanged before the columns are
		/// loaded.
		/// </summary>
		public void CopyFrom(fcReportNode source)
		{
			this.BaseTable = source.BaseTable;
			this.DataSpec = source.DataSpec;
			if (sqlConnection == null)
			{
				sqlConnection = source.sqlConnection;
			}
		}

		/// <summary>
		/// Detaches the filter from any node before setting its data source, then attaches this
		/// node and starts the filter's data refresh.
		/// </summary>
		public void CopyTo (fcSqlReportFilter dest)
		{
			dest.ReportNode = null;
			if (sqlConnection != null)
			{
				dest.DataSource = this.sqlConnection;
			}
			dest.ReportNode = this;
			dest.BeginRefreshData ();
		}

		/// <summary>
		/// This method does a partial copy between this node and the fcSqlReportFilter.
		/// </summary>
		/// <param name="source"></param>
		public void CopyFrom (fcSqlReportFilter source)
		{
			// First binding only: the filter takes this node's base table and data spec where it
			// has none, with keepDataSpec read before BaseTable is assigned so it reflects the
			// filter's state on entry. Afterwards the node takes whatever differs from the filter.
			if (source.node == null)
			{
				bool keepDataSpec = source.DataSpec == null;
				if (source.BaseTable == null)
				{
					source.BaseTable = this.BaseTable;
				}
				
				source.node = this;

				if (keepDataSpec)
				{
					source.DataSpec = this.DataSpec;
				}
			}
			if (this.BaseTable != source.BaseTable)
			{
				this.BaseTable = source.BaseTable;
			}
			if (this.DataSpec != source.DataSpec)
			{
				this.DataSpec = source.DataSpec;
			}
		}
		#region - Public methods

		/// <summary>
		/// This method loads an assembly plugin that was pulled from the database.
		/// Then it instantiates an object from the plugin, whether it has a type
		/// name or not.  If it doesn't have a dll type name, it tries to find the
		/// first object derived from DevExpress.XtraReports.UI.XtraReport.
		/// </summary>
		public bool CreatePrecompiledReport()
		{
			// Loads or reuses the assembly, then creates the report type; a null instance leaves
			// the current report in place. The DataView is read from the old report before the
			// swap and written onto the new one, so data already fetched carries over.
			CacheAssemblies();
			object obj = fcReportNode.GetReportInstanceFromPlugin(plugin, DllTypeName);
			if (obj == null)
			{
				return false;
			}

			try
			{
				DataView dv = DataView;
				report = obj;
				DataView = dv;
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine (ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Takes the assembly from ReportDLLs by ID; if absent, loads the DllImage bytes into the
		/// current AppDomain and caches it under ID. With neither, plugin stays null and
		/// GetReportInstanceFromPlugin later returns null.
		/// </summary>
		public void CacheAssemblies()
		{
	        plugin = ReportDLLs [ID] as Assembly;
			if (plugin == null)
			{
				if (this.DllImage != null)
				{
					plugin = AppDomain.CurrentDomain.Load (this.DllImage);
					if (plugin != null)
					{
						ReportDLLs.Add(ID, plugin);
					}
				}
			}
		}

		/// <summary>
		/// This method loads an assembly plugin that was pulled from the database.
		/// Then it instantiates an object from the plugin, whether it has a type
		/// name or not.  If it doesn't have a dll type name, it tries to find the
		/// first object derived from DevExpress.XtraReports.UI.XtraReport.
		/// </summary>
		static public object GetReportInstanceFromPlugin (Assembly plugin, String dllTypeName)
		{
			// Returns null when either input is null. First tries "<assembly simple
			// name>.<dllTypeName>", then any type whose simple Name equals dllTypeName exactly,
			// case included. Example: an assembly whose full name begins "MyReports," and type
			// "Sales" tries "MyReports.Sales" first.
			if (dllTypeName == null)
			{
				return null;
			}

			if (plugin == null)
			{
				return null;
			}

			String typeName = plugin.FullName.Split (',') [0] + "." + dllTypeName;

			object obj = plugin.CreateInstance(typeName);
			if (obj == null)
			{
				foreach (Type t in plugin.GetTypes())
				{
					if (string.Compare (t.Name, dllTypeName, false) == 0)
					{
						obj = plugin.CreateInstance(t.FullName);
						if (obj != null)
						{
							break;
						}
					}
				}
			}
			return obj;
		}
		#endregion

		#region - Public properties

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public object DataConnector {
			// Walks up through parent fcReportNodes until one has a data source; null when none
			// does.
			get
			{
				if (dataSource != null) return dataSource;
				if (Parent is fcReportNode) return (Parent as fcReportNode).DataConnector;
				return null;
			}
			set {dataSource=value;}
		}

		/// <summary>
		/// This method deserializes the input stream to rebuild the columns
		/// in the data spec.
		/// </summary>
		/// <param name="sr"></param>
		public void DeserializeReportDataDefinition(StreamReader sr)
		{
			// Reads elements anywhere in the document: names starting with "t" (any case) are
			// tables handed as subtrees to DeserializeTable, names starting with "c" become
			// columns directly, and the ReportDataDefinition root matches neither. Aliases are
			// reset here but cColumns is not cleared; the DataSpec setter clears it before
			// calling.
			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sr);
			source_table_aliases = new TableAliases ();
			while (reader.Read ())
			{
				if (reader.NodeType == System.Xml.XmlNodeType.Element)
				{
					if (reader.Name.ToLower().StartsWith("t"))
					{
						DeserializeTable(reader.ReadSubtree(), null, null, null, true);
					}
					else if (reader.Name.ToLower().StartsWith("c"))
					{
						cColumns.Append(new fcReportColumn(reader));
					}
				}
			}
		}

		public Dictionary<int,FuncParam> FuncParams
		{
			// Returns a new empty dictionary when none is set, so anything added to that result is
			// not kept.
			get {
				if (funcParams != null)
					return funcParams;
				return new Dictionary<int,FuncParam>();
			}
		}

		/// <summary>
		/// Rebuilds the parameter set from routine columns, keeping only names starting with "@".
		/// Each XType comes from the column's "xtype" extended property, which must hold a boxed
		/// byte for the unboxing cast. A null dict leaves an empty set.
		/// </summary>
		public void SetFuncParams(Dictionary<int,DataColumn> dict)
		{
			string name;

			funcParams = new Dictionary<int,FuncParam>();
			if (dict == null)
			{
				return;
			}
			foreach (KeyValuePair<int,DataColumn> kvp in dict)
			{
				name = kvp.Value.ColumnName;
				if (name.StartsWith("@"))
				{
					funcParams.Add (kvp.Key, new FuncParam (kvp.Key, kvp.Value.ColumnName, (int)(byte)kvp.Value.ExtendedProperties ["xtype"]));
				}
			}
		}

		/// <summary>
		/// Copies param.Value to the first parameter with the same Name; unknown names are ignored.
		/// SetFuncParams must have run first, since funcParams is otherwise null.
		/// </summary>
		public void SetFuncParam(FuncParam param)
		{
			foreach (KeyValuePair<int,FuncParam> kvp in funcParams)
			{
				if (kvp.Value.Name == param.Name)
				{
					kvp.Value.Value = param.Value;
					return;
				}
			}
		}

		/// <summary>
		/// Places each value at index Key-1 of an array sized by the largest key; empty values
		/// become default. For "P" values go in unquoted after a space, joined by ", "; otherwise
		/// they are quoted with single quotes doubled and wrapped in parentheses. Example: keys 1
		/// and 3 with "A" and "O'Neil" give "('A',,'O''Neil')", or " A, , O'Neil" for a procedure.
		/// A gap leaves an empty slot; a key below 1 throws.
		/// </summary>
		private string paramsString
		{
			get
			{
				string s;

				if (funcParams != null && funcParams.Count > 0)
				{
					int max = 0;
					foreach (int n in funcParams.Keys)
					{
						if (n > max)
						{
							max = n;
						}
					}
					string[] parms = new string [max];

					if (this.BaseTableXType == "P")
					{
                        foreach (KeyValuePair<int, FuncParam> kvp in funcParams)
                        {
                            parms[kvp.Key - 1] = kvp.Value.Value == "" ? "default" : kvp.Value.Value;
                        }
                        return " " + string.Join(", ", parms);
					}
					foreach (KeyValuePair<int,FuncParam> kvp in funcParams)
					{
						parms [kvp.Key-1] = kvp.Value.Value == "" ? "default" : "'" + (kvp.Value.Value ?? "").Replace("'", "''") + "'";
					}
					s = string.Join (",", parms);
				}
				else
				{
					// With no parameters the result is "()" whatever the object type.
					s = "";
				}

				return "(" + s + ")";
			}
		}
        /// <summary>
        /// Reads one Table element. The first table read while no aliases exist becomes the base
        /// table and sets BaseTable and dbOwner. Nested tables recurse with this table as their
        /// left side; columns join cColumns and a local list; a JoinColumn gives the child and
        /// parent field names. A non-root table fills its link and gives it to its columns only
        /// when both join fields exist. Finally alias maps to sourceName, and a repeated alias
        /// makes Dictionary.Add throw.
        /// </summary>
        public void DeserializeTable(System.Xml.XmlReader xmlReader,
                                    string parentTableName, string parentTableAlias,
                                    fcReportColumn.Linkage parentLinkage,
                                    bool root)
        {
            while (xmlReader.NodeType != System.Xml.XmlNodeType.Element) xmlReader.Read();
            string sourceName = xmlReader.GetAttribute("sourceName");
            string alias = xmlReader.GetAttribute("alias");
            string joinType = xmlReader.GetAttribute("joinType");

            if (source_table_aliases == null || source_table_aliases.Count == 0)
            {
                BaseTable = sourceName;
                source_table_aliases.Add(sourceName);
                dbOwner = xmlReader.GetAttribute("owner");
            }
            List<fcReportColumn> columns = new List<fcReportColumn>();
            string leftField = null;
            string rightField = null;
            fcReportColumn.Linkage link = null;
            // The root table has no link; each nested table's link chains to its parent's link,
            // which createTableLinks later follows to rebuild the join path.
            if (!root) link = new fcReportColumn.Linkage(parentLinkage);
            xmlReader.Read();
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (xmlReader.Name.ToLower().StartsWith("t"))
                    {
                        DeserializeTable(xmlReader.ReadSubtree(), sourceName, alias, link, false);
                    }
                    else if (xmlReader.Name.ToLower().StartsWith("c"))
                    {
                        fcReportColumn col = new fcReportColumn(xmlReader.ReadSubtree());
                        cColumns.Append(col);
                        columns.Add(col);
                    }
                    else if (xmlReader.Name.ToLower().StartsWith("j"))
                    {
                        rightField = xmlReader.GetAttribute("child");
                        leftField = xmlReader.GetAttribute("parent");
                    }
                }
            }
            if (link != null)
            {
                link.leftTableName = parentTableName;
                link.leftTableAlias = parentTableAlias;
                link.leftFieldName = leftField;
                link.rightTableName = sourceName;
                link.rightTableAlias = alias;
                link.rightFieldName = rightField;
                link.JoinType = joinType;
                if (rightField != null && leftField != null)
                {
                    foreach (fcReportColumn col in columns)
                    {
                        col.linkage = link;
                    }
                }
            }
            source_table_aliases.Add(alias, sourceName);
        }
		/// <summary>
		/// Writes a ReportDataDefinition root, empty when there is no base table, otherwise holding
		/// a base Table element aliased "base" with owner and name. Each column gets outputOrder
		/// equal to its index and goes under the table element of its prefix if already written,
		/// else under its linkage's right-side table, which createTableLinks adds together with its
		/// chain of parent joins.
		/// </summary>
		public void SerializeReportDataDefinition(fcReportNode report, StreamWriter sw)
		{
			fcXmlElement root = new fcXmlElement("ReportDataDefinition");

			if (report.BaseTable == null || report.BaseTable == "")
			{
				root.Serialize(sw);
				return;
			}

			fcXmlElement baseTable = new fcXmlElement("Table");
			root.AddElement(baseTable);
			baseTable.AddAttribute("sourceName", report.SafeBaseTable);
			baseTable.AddAttribute("alias", "base");
			baseTable.AddAttribute("owner", dbOwner);

			fcFilterCriteria columns = report.Columns;
			Dictionary<String, fcXmlElement> tableElements = new Dictionary<String, fcXmlElement>();
			tableElements.Add ("base", baseTable);
			
			for (int i = 0; i < columns.Count; i++)
			{
				fcReportColumn col = columns[i] as fcReportColumn;
				fcXmlElement colEle = col.CreateXmlElement ();
				colEle.AddAttribute("outputOrder", "" + i);

				// Is the column being serialized in the base table? 
				//  No - columns have a prefix.  No prefix, or "base", means that it applies
				//       to the root report base table.
				if (tableElements.ContainsKey(col.Prefix))
				{
					tableElements [col.Prefix].AddElement (colEle);
				}

				// Is it in a linked table?  If so then lookup the linked table definition and, 
				// if it's not already serialized, serialize it with the column.
				else
				{
					// A column whose prefix has no written table must carry a linkage; its
					// right-side alias names the table element the column belongs to.
					fcReportColumn.Linkage link = col.linkage;
					if (!tableElements.ContainsKey (link.rightTableAlias))
					{
					    createTableLinks(link, tableElements);
                    }
                    tableElements [link.rightTableAlias].AddElement (colEle);
				}
			}
			root.Serialize(sw);
		}

        /// <summary>
        /// Adds the right-side Table element of a linkage, with its join columns, under its left
        /// table, first adding the left table recursively through linkage.parent when it is not
        /// written yet. Example: alias "c1" linked from "o1", itself linked from "base": "o1" goes
        /// under base, then "c1" under "o1". The chain must reach an alias already present, or
        /// linkage.parent is null and the recursion fails.
        /// </summary>
        private void createTableLinks(fcReportColumn.Linkage linkage, Dictionary<String,fcXmlElement> tableElements)
        {
            if (!tableElements.ContainsKey (linkage.leftTableAlias))
            {
                createTableLinks(linkage.parent, tableElements);
            }
            fcXmlElement linkTableEle = new fcXmlElement("Table");
            linkTableEle.AddAttribute("sourceName", linkage.rightTableName);
            linkTableEle.AddAttribute("alias", linkage.rightTableAlias);
            linkTableEle.AddAttribute("joinType", linkage.JoinType);
            fcXmlElement joinCol  = new fcXmlElement("JoinColumn");
            joinCol.AddAttribute("child",  linkage.rightFieldName);
            joinCol.AddAttribute("parent", linkage.leftFieldName);
            linkTableEle.AddElement (joinCol);
            tableElements [linkage.leftTableAlias].AddElement (linkTableEle);
            tableElements.Add (linkage.rightTableAlias, linkTableEle);
        }

        public String DataSpec
		{
			// Serializes through a UTF-8 StreamWriter, whose output starts with a three-byte
			// byte-order mark, and decodes from offset 3 to drop it; 150 bytes in the stream give
			// 147 bytes of text. GetBuffer is read only up to Length, so spare buffer capacity is
			// ignored.
			get
			{
				MemoryStream ms = new MemoryStream ();
				StreamWriter sw = new StreamWriter (ms, Encoding.UTF8);
				SerializeReportDataDefinition(this, sw);
				sw.Flush();
				ms.Position = 0;
				String s = Encoding.UTF8.GetString (ms.GetBuffer(), 3, (int)ms.Length - 3);	// Skip the bom
				return s;
			}
			// Clears columns inside BeginUpdate/EndUpdate so listeners see one change. Text not
			// starting with '<' is the legacy form: the part before the first ':' becomes
			// BaseTable, e.g. "Orders:" followed by columns, and the rest is read as serialized
			// columns with fresh aliases; without ':' the existing BaseTable is used, and without
			// any base table nothing loads. Text starting with '<' is XML for
			// DeserializeReportDataDefinition. Null or empty leaves no columns.
			set
			{
				cColumns.BeginUpdate();
				cColumns.Clear();

				if (value != null && value.Length > 0)
				{
					value = value.Trim();
					if (value [0] != '<')
					{
						int n = value.IndexOf (':');
						MemoryStream ms = new MemoryStream (Encoding.UTF8.GetBytes (value));
						StreamReader sr = new StreamReader (ms, Encoding.UTF8);
						if (n >= 0)
						{
							byte [] bytes = new byte [n];
							ms.Read (bytes, 0, n);
							BaseTable = Encoding.UTF8.GetString (bytes);
							// Skips the ':' so the StreamReader over the same stream starts at the
							// first column.
							ms.ReadByte();
						}
						if (BaseTable != null)
						{
							source_table_aliases = new TableAliases();
							source_table_aliases.Add (BaseTable);
							while (sr.Peek() >= 0)	// load all of the columns
							{
								fcReportColumn col = new fcReportColumn();
								col.Deserialize(source_table_aliases, sr);
								cColumns.Append(col);
							}
						}
					}
					else
					{
						MemoryStream ms = new MemoryStream (Encoding.UTF8.GetBytes(value));
						StreamReader sr = new StreamReader (ms, Encoding.UTF8);
						DeserializeReportDataDefinition (sr);
					}
				}

				cColumns.EndUpdate();
			}
		}

		public String BaseTableXType
		{
			get {return baseTableXType;}
			set {baseTableXType = value;}
		}

		public DataView DataView
		{
			get
			{
				// Returns the default view of the table behind the report's data source, not the
				// assigned view object, so a filter or sort set on the assigned view is not part
				// of the result.
				DataView dv = ReportDataSource as DataView;
				if (dv == null || dv.Table == null)
				{
					return null;
				}
				return dv.Table.DefaultView;
			}
			set {ReportDataSource = value;}
		}

		[DefaultValue(null)]
		public byte[] DllImage
		{
			get {return dllImage;}
			set {dllImage = value;}
		}

		[DefaultValue(null)]
		public String DllTypeName
		{
			get {return dllTypeName;}
			set {dllTypeName = value;}
		}

		/// <summary>
		/// Each Export_* method ensures a report through LoadAll, then either swaps in the
		/// precompiled type, initializes it and calls its Create*Document method, or calls the
		/// DevExpress ExportTo* method with fixed options. If the precompiled report cannot be
		/// created the stream comes back empty.
		/// </summary>
		public MemoryStream Export_HTML(String title)
		{
			LoadAll();
			MemoryStream ms = new MemoryStream();
			if (IsPrecompiled)
			{
				if (CreatePrecompiledReport())
				{
					InitializePrecompiledReport();
					Invoke(report, "CreateHtmlDocument", ms, title);
				}
			}
			else
			{
				HtmlExportOptions options = new HtmlExportOptions("utf-8", title, true);
				options.ExportMode = HtmlExportMode.SingleFile;
				options.PageBorderWidth = 0;
				Invoke(report, "ExportToHtml", ms, options);
			}
			return ms;
		}

		public MemoryStream Export_MHT(String title)
		{
			LoadAll();
			MemoryStream ms = new MemoryStream();
			if (IsPrecompiled)
			{
				if (CreatePrecompiledReport())
				{
					InitializePrecompiledReport();
					Invoke(report, "CreateMhtDocument", ms, title);
				}
			}
			else
			{
				MhtExportOptions options = new MhtExportOptions();
				options.Title = title;
				options.CharacterSet = "utf-8";
				options.ExportMode = HtmlExportMode.SingleFile;
				options.PageBorderWidth = 0;
				options.RemoveSecondarySymbols = true;
				Invoke(report, "ExportToMht", ms, options);
			}
			return ms;
		}

		public MemoryStream Export_PDF(String title)
		{
			LoadAll();
			MemoryStream ms = new MemoryStream();
			if (IsPrecompiled)
			{
				if (CreatePrecompiledReport())
				{
					InitializePrecompiledReport();
					Invoke(report, "CreatePdfDocument", ms);
				}
			}
			else
			{
				// Compressed PDF with high JPEG quality and no print dialog on open; the title
				// comes from the argument and the author is a fixed string.
				PdfExportOptions options = new PdfExportOptions
				{
					Compressed = true,
					ImageQuality = PdfJpegImageQuality.High,
					ShowPrintDialogOnOpen = false
				};
				options.DocumentOptions.Title = title;
				options.DocumentOptions.Author = "Lanmenia Development Services";
				Invoke(report, "ExportToPdf", ms, options);
			}
			return ms;
		}

		public MemoryStream Export_RTF()
		{
			LoadAll();
			MemoryStream ms = new MemoryStream();
			if (IsPrecompiled)
			{
				if (CreatePrecompiledReport())
				{
					InitializePrecompiledReport();
					Invoke(report, "CreateRtfDocument", ms);
				}
			}
			else
			{
				RtfExportOptions options = new RtfExportOptions
				{
					ExportMode = RtfExportMode.SingleFile,
					ExportWatermarks = true
				};
				Invoke(report, "ExportToRtf", ms, options);
			}
			return ms;
		}

		public MemoryStream Export_Text()
		{
			LoadAll();
			MemoryStream ms = new MemoryStream();
			if (IsPrecompiled)
			{
				if (CreatePrecompiledReport())
				{
					InitializePrecompiledReport();
					// The precompiled path passes separator, quoting flag and encoding
					// positionally; the other path sets the same three through TextExportOptions.
					Invoke(report, "CreateTextDocument", ms, ",", true, Encoding.UTF8);
				}
			}
			else
			{
				TextExportOptions options = new TextExportOptions();
				options.Encoding = Encoding.UTF8;
				options.QuoteStringsWithSeparators = true;
				options.Separator = ",";
				Invoke(report, "ExportToText", ms, options);
			}
			return ms;
		}

		public MemoryStream Export_XLS()
		{
			LoadAll();
			MemoryStream ms = new MemoryStream();
			if (IsPrecompiled)
			{
				if (CreatePrecompiledReport())
				{
					InitializePrecompiledReport();
					Invoke(report, "CreateXlsDocument", ms, true, false);
				}
			}
			else
			{
				// Lifts the 256-column and 65536-row limits of the XLS format and exports
				// hyperlinks without grid lines.
				XlsExportOptions options = new XlsExportOptions
				{
					ExportHyperlinks = true,
					Ignore256ColumnsLimit = true,
					Ignore65536RowsLimit = true,
					ShowGridLines = false
				};
				Invoke(report, "ExportToXls", ms, options);
			}
			return ms;
		}

		/// <summary>
		/// Runs SelectStatement only when no field list is cached, so later column changes show
		/// only after SelectStatement runs again.
		/// </summary>
		public string FieldList()
		{
			if (fieldList == null) SelectStatement();
			return fieldList;
		}

		/// <summary>
		/// Prefixes "Set rowCount N" when maxRows is positive, e.g. 50 gives "Set rowCount 50" on
		/// its own line before the select; 0 or -1 means no limit. Runs on the inherited fcSql
		/// connector or a new one built from SqlConnection, connecting only for this query and
		/// clearing LastError afterwards. A failed connection yields a null table, which
		/// ProcessDataTable passes through.
		/// </summary>
		public DataTable GenerateData(int maxRows)
		{
			lastSQL = "";
			if (maxRows > 0)
			{
				lastSQL = lastSQL + "Set rowCount " + maxRows.ToString() + "\r\n";
			}
			lastSQL += SelectStatement();
			// Giving this node an fcSql here means DataConnector returns it from now on.
			if (dataSource == null)
			{
				dataSource = new fcSql(SqlConnection);
			}
			fcSql db = DataConnector is fcSql ? DataConnector as fcSql : new fcSql(SqlConnection);
			db.Connected = true;
			DataTable dt = !db.Connected ? null : db.GetTable(lastSQL);
			db.LastError = null;
			db.Connected = false;
			return ProcessDataTable(dt);
		}

		/// <summary>
		/// Detects XML rows: a single string column whose first value, trimmed at the start, begins
		/// with '&lt;' and ends with '&gt;'. Every row is then mapped into tables of one DataSet
		/// and the first table, "Appraisals", is returned, or null if none was made; otherwise dt
		/// comes back unchanged. Only the first row is inspected.
		/// </summary>
		private DataTable ProcessDataTable(DataTable dt)
		{
			if (dt != null && dt.Columns.Count == 1 && dt.Rows.Count > 0 && dt.Rows[0][0] is string)
			{
				string first = dt.Rows[0][0] as string;
				if (first.Trim().StartsWith("<") && first.EndsWith(">"))
				{
					DataSet ds = new DataSet();
					using (MemoryStream ms = new MemoryStream())
					{
						using (new StreamWriter(ms))
						{
							for (int n = 0; n < dt.Rows.Count; n++)
							{
								addAppraisalToDataSet(ds, dt.Rows[n][0] as string);
							}
						}
					}
					if (ds.Tables != null && ds.Tables.Count > 0)
					{
						return ds.Tables[0];
					}
					return null;
				}
			}
			return dt;
		}

		/// <summary>
		/// Appends one row to the "Appraisals" table, created on first use with appraisalXml and id
		/// columns where id is the zero-based row position, then maps the cBusinessAppraisal
		/// element and its descendants into tables related to that row. Null or empty text is
		/// skipped.
		/// </summary>
		private void addAppraisalToDataSet(DataSet dataSet, string appraisal)
		{
			if (appraisal != null && appraisal.Length > 0)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (StreamWriter sw = new StreamWriter(ms))
					{
						DataTable table = dataSet.Tables["Appraisals"];
						if (table == null)
						{
							table = dataSet.Tables.Add("Appraisals");
							table.Columns.Add("appraisalXml");
							table.Columns.Add("id");
						}
						DataRow row = table.NewRow();
						table.Rows.Add(row);
						row[0] = appraisal;
						row[1] = table.Rows.Count - 1;
						sw.Write(appraisal);
						sw.Flush();
						ms.Position = 0;
						XmlReader reader = XmlReader.Create(ms);
						// context is the path of ancestors above cBusinessAppraisal, nearest
						// first; it becomes the suffix of every table name created for this XML.
						string context = moveReaderToElement("cBusinessAppraisal", reader);
						processElement(reader.ReadSubtree(), row, context, dataSet);
						reader.Close();
						ms.Dispose();
					}
				}
			}
		}

		private string moveReaderToElement(string elementName, XmlReader xr)
		{
			return moveReaderToElement(elementName, xr, null);
		}

		/// <summary>
		/// Depth-first search for elementName. The top call considers the root; recursive calls get
		/// a subtree reader and skip its depth-0 node, already checked by the caller. Returns ""
		/// when the root itself matches, the ancestor path joined by "/" with the nearest ancestor
		/// first when found deeper, and null when absent. Example:
		/// &lt;Root&gt;&lt;A&gt;&lt;cBusinessAppraisal/&gt;&lt;/A&gt;&lt;/Root&gt; yields "A/Root".
		/// </summary>
		private string moveReaderToElement(string elementName, XmlReader xr, string context)
		{
			do
			{
				if (xr.NodeType == XmlNodeType.Element && (context == null || xr.Depth > 0))
				{
					if (xr.Name == elementName)
					{
						if (context != null)
						{
							return context;
						}
						return "";
					}
					string found = moveReaderToElement(elementName, xr.ReadSubtree(), context == null || context.Length == 0 ? xr.Name : xr.Name + "/" + context);
					if (found != null)
					{
						return found;
					}
				}
			} while (xr.Read());
			return null;
		}

		private void processElement(XmlReader xr, DataRow parent, string context, DataSet dataSet)
		{
			xr.Read();
			// Example: with context "" the table is "cBusinessAppraisal"; its child "Item" then
			// gets "Item/cBusinessAppraisal".
			context = xr.Name + (context.Length == 0 ? "" : "/" + context);
			DataTable table = null;
			table = dataSet.Tables[context];
			if (table == null)
			{
				table = dataSet.Tables.Add(context);
				table.Columns.Add("id");
				if (parent != null)
				{
					table.Columns.Add("parentid");
					dataSet.Relations.Add(context, parent.Table.Columns["id"], table.Columns["parentid"]);
				}
			}
			DataRow row = table.NewRow();
			if (parent != null)
			{
				row["parentid"] = parent["id"];
			}
			// Assigned before Rows.Add, so the first row gets id 0, the same value its children
			// store as parentid.
			row["id"] = table.Rows.Count;
			table.Rows.Add(row);
			if (xr.HasAttributes)
			{
				double number;
				DateTime date;
				xr.MoveToFirstAttribute();
				do
				{
				DataColumn column = table.Columns["@" + xr.Name];
				if (column == null)
				{
					if (double.TryParse(xr.Value, out number))
					{
						column = table.Columns.Add("@" + xr.Name, typeof(double));
					}
					else if (DateTime.TryParse(xr.Value, out date))
					{
						column = table.Columns.Add("@" + xr.Name, typeof(DateTime));
					}
					else
					{
						column = table.Columns.Add("@" + xr.Name);
					}
				}
				// Example: "@amount" created as double from "12.5" later meets "n/a"; the column
				// is rebuilt as string and fetched again by name, because the old DataColumn was
				// removed from the table.
				if ((column.DataType == typeof(double) && !double.TryParse(xr.Value, out number))
					|| (column.DataType == typeof(DateTime) && !DateTime.TryParse(xr.Value, out date)))
				{
					changeColumnDataTypeToString(table, column);
					column = table.Columns["@" + xr.Name];
				}
				row[column] = xr.Value;
				}
				while (xr.MoveToNextAttribute());
				// Returns to the element node so the following Read walks its children rather than
				// stopping on an attribute.
				xr.MoveToElement();
			}
			while (xr.Read())
			{
				if (xr.NodeType == XmlNodeType.Element)
				{
					processElement(xr.ReadSubtree(), row, context, dataSet);
				}
				// The element's own text comes as a text node among its children.
				else if (xr.NodeType == XmlNodeType.Text && xr.Value.Length > 0)
				{
					DataColumn valueColumn = table.Columns["_value"];
					if (valueColumn == null)
					{
						valueColumn = table.Columns.Add("_value");
					}
					row[valueColumn] = xr.Value;
				}
			}
		}

		/// <summary>
		/// Rebuilds one column as string: a clone with that column retyped imports every row,
		/// converting its values; the old column is removed and a same-named string column is
		/// appended at the end, then filled by row index, with DBNull becoming an empty string.
		/// Other columns keep their values; only the retyped column changes position.
		/// </summary>
		private void changeColumnDataTypeToString(DataTable dt, DataColumn dc)
		{
			DataTable copy = dt.Clone();
			DataColumn copyColumn = copy.Columns[dt.Columns.IndexOf(dc)];
			copyColumn.DataType = typeof(string);
			foreach (DataRow row in dt.Rows)
			{
				copy.ImportRow(row);
			}
			dt.Columns.Remove(dc);
			dc = dt.Columns.Add(dc.ColumnName, typeof(string));
			for (int n = 0; n < copy.Rows.Count; n++)
			{
				DataRow source = copy.Rows[n];
				DataRow target = null;
				if (dt.Rows.Count <= n)
				{
					target = dt.NewRow();
					dt.Rows.Add(target);
				}
				else
				{
					target = dt.Rows[n];
				}
				target[dc] = "" + source[copyColumn];
			}
		}

		[DefaultValue(null)]
		public object ID {get; set;}

		/// <summary>
		/// Creates the precompiled report if needed, then calls its Initialize method with
		/// arguments filled by position: an instance of the first parameter's type built from the
		/// connection string, the DataView or an empty DataTable, the ID as a Guid (null for other
		/// ID types), and the node text; further parameters stay null. Returns false only when no
		/// Initialize method is found.
		/// </summary>
		public bool InitializePrecompiledReport()
		{
			if (report == null) CreatePrecompiledReport();
			MethodInfo mi = GetMethod (report, "Initialize", null);
			if (mi == null) return false;

			ParameterInfo[] pia = mi.GetParameters();
			object[] args = new object [pia.Length];
            if (args.Length > 0)
            {
                object conn = Activator.CreateInstance(pia[0].ParameterType, this.SqlConnection);
                args[0] = conn;
            }
			if (args.Length > 1)
			{
                if (this.DataView == null)
                    args[1] = new DataTable ();
                else
				    args [1] = DataView;
			}
			if (args.Length > 2)
			{
				if (this.ID is Guid)
				{
					args[2] = this.ID;
				}
				else if (this.ID is fcRowGuid)
				{
					args[2] = (this.ID as fcRowGuid).Guid;
				}
			}
			if (args.Length > 3)
			{
				args [3] = Text;
			}

            if (report != null)
                mi.Invoke (report, args);
			return true;
		}

		/// <summary>
		/// Determines whether this child report node needs pivoted data
		/// by looking at each column.  If all are static text, no pivoting 
		/// is required.
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsPivot()
		{
			foreach (fcReportColumn col in cColumns)
			{
				if (!col.IsStatic())
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if this report is prepopulated with a DevExpress Report.Layout 
		/// file or an assembly is present to reference the Report type _name_, even if 
		/// that type name is zero length.
		/// </summary>
		public bool IsPrecompiled
		{
			get
			{
				// Example: DllImage null with DllTypeName "" gives false, while any DllImage gives
				// true whatever the type name.
				if (DllImage != null)
				{
					return true;
				}
				if (DllTypeName == null)
				{
					return false;
				}
				return DllTypeName.Length > 0;
			}
		}

		/// <summary>
		/// Set by Save and ShowPreview when they catch an exception; neither clears it.
		/// </summary>
		public Exception LastError {
			get {return lastError; }
			set {lastError = value; }
		}

		public String LastQuery {
			get {return lastSQL;}
		}

		public void LoadLayout(string filename)
		{
			LoadLayout (File.Open(filename, FileMode.Open));
		}

		/// <summary>
		/// Copies the stream into memory in 16 KB chunks until a read returns 0, then hands the
		/// bytes to the ReportLayout setter, which detects the format. The stream is not closed
		/// here.
		/// </summary>
		public void LoadLayout(Stream stream)
		{
			MemoryStream ms = new MemoryStream ();
			Byte[] buffer = new Byte [16384];
			while (stream.CanRead)
			{
				int n = stream.Read (buffer, 0, buffer.Length);
				if (n == 0) break;
				ms.Write (buffer, 0, n);
			}
			this.ReportLayout = ms.ToArray();
		}


		/// <summary>
		/// Creates the XtraReport only once; later calls return at once, so LoadRest is raised only
		/// on first creation. The script language is set through a reflected call before the print
		/// handlers are attached.
		/// </summary>
		public void LoadAll()
		{
			if (report != null) return;

			report = new DevExpress.XtraReports.UI.XtraReport ();
			Invoke (report, "ScriptLanguageProp", DevExpress.XtraReports.ScriptLanguage.CSharp, nullArray);
			HookUpEvents ();

			OnLoadRest ();
		}


		/// <summary>
		/// This is raised when the BaseTable is changes (this shouldn't normally be done at runtime 
		/// anyway), so that the Columns can clear themselves.  It's primarily for internal use.
		/// </summary>
		public virtual void OnBaseTableChanged()
		{
			if (onBaseTableChanged != null)
			{
				EventArgs args = new EventArgs();
				onBaseTableChanged (this, args);
			}
		}

		/// <summary>
		/// This is raised after everything else is loaded in Report node (that is, 
		/// the report layout and whatch-all), so that other things can be populated 
		/// that may need the report layout to be loaded.  It's primarily for internal use
		/// for subclasses.
		/// </summary>
		public virtual void OnLoadRest()
		{
			if (onLoadRest != null)
			{
				EventArgs args = new EventArgs();
				onLoadRest (this, args);
			}
		}

		public DataControls.fcRowGuid ParentID {get; set;}

        /// <summary>
        /// Add the report preview as a control inside the dockParent, which may be a Form
		/// of some type, in which case the preview report will be displayed maximized, on
		/// an MDI parent form if MDI is set, otherwise as part of the original form.
		/// 
		/// If the dockParent isn't a form, we assume it's a usable control and we just add it.
        /// </summary>

		public Control PreviewWindow(Control dockParent)
		{
			if (dockParent == null)
				return null;
			Form parentForm = dockParent as Form;
            bool isMdiChild = false;

			// A precompiled report is created first so the preview form comes from its printing
			// system; with no preview form nothing is docked and null is returned.
			if (IsPrecompiled && report == null)
			{
				CreatePrecompiledReport();
			}

			Form previewForm = this.ReportPreviewForm;
			if (previewForm == null) return null;
			
			if (parentForm != null)
				isMdiChild = parentForm.IsMdiContainer;

			// Hides one printing-system command, chosen by its numeric value, before the form is
			// placed.
			ReportSetCommandVisibility((PrintingSystemCommand)23, CommandVisibility.None);
			if (isMdiChild)
			{
				try
				{
					previewForm.MdiParent = parentForm;
					previewForm.FormBorderStyle = FormBorderStyle.SizableToolWindow;
					previewForm.Location = new Point (0,0);
					// Placed at the top-left of the MDI client area, 2 pixels smaller in each
					// direction.
					previewForm.Size    = new Size (parentForm.ClientSize.Width-2, parentForm.ClientSize.Height-2);
				}
				catch (Exception ex)
				{
					fcTracing.LogError(ex);
				}
			}
            else
            {
				// Control.SetTopLevel is non-public; calling it with false through reflection
				// turns the Form into a child control that can be added to dockParent and docked
				// to fill it. Failures are logged and the form is still returned.
				MethodInfo mi = typeof (Control).GetMethod ("SetTopLevel", BindingFlags.NonPublic | BindingFlags.Instance);
			    if (mi != null)
			    {
				    try
				    {
					    mi.Invoke (previewForm, new object[] {false});
					    dockParent.Controls.Add(previewForm);
					    previewForm.FormBorderStyle = FormBorderStyle.None;
					    previewForm.Dock = DockStyle.Fill;
				    }
				    catch (Exception ex)
				    {
					    fcTracing.LogError(ex);
				    }
    				
			    }
            }
			return previewForm;
		}

		/// <summary>
		/// With a dialog, returns whether the user confirmed it; without one, prints directly and
		/// returns true.
		/// </summary>
		public bool Print (bool showDialog)
		{
			if (showDialog)
			{
				return ReportPrintDialog() == DialogResult.OK;
			}
			else
			{
				ReportPrint();
			}
			return true;
		}
		

		public String Printer {
			get {return printer;}
			set {printer = value;}
		}

		/// <summary>
		/// Loads the three icons on first use, resets the static indices, searches dest for each
		/// icon's bitmap and appends any not found, recording where each icon ends up. Must run
		/// before SetTreeIcon, which otherwise assigns -1.
		/// </summary>
		public static void PrepareImageList (ImageList dest)
		{
			if (resources == null)
			{
				resources = DataControls.fcResourceManager.GetResourceImages (typeof(fcReportNode));
			}

			Icon compiledReportIcon = resources ["precompiledreport.ico"] as Icon;
			Icon importedReportIcon = resources ["enduserreport.ico"] as Icon;
			Icon closedFolderIcon   = resources ["folder_closed.ico"] as Icon;

            folderIndex = -1;
	        reportIndex = -1;
			compiledReportIndex = -1;

			int n = 0;
			foreach (Image img in dest.Images)
			{
				if (img == compiledReportIcon.ToBitmap())
				{
		            compiledReportIndex = n;
				}
				else if (img == importedReportIcon.ToBitmap())
				{
					reportIndex = n;
				}
				else if (img == closedFolderIcon.ToBitmap())
				{
					folderIndex = n;
				}
				++n;
			}
	        if (folderIndex < 0)
	        {
                folderIndex = dest.Images.Count;
                dest.Images.Add(closedFolderIcon);
            }
            if (reportIndex < 0)
            {
                reportIndex = dest.Images.Count;
                dest.Images.Add(importedReportIcon);
            }
			if (compiledReportIndex < 0)
			{
                compiledReportIndex = dest.Images.Count;
                dest.Images.Add(compiledReportIcon);
            }
        }

        public void RemoveColumn(fcReportColumn col)
		{
			cColumns.Remove(col);
		}

		/// <summary>
		/// Replacing the report object does not move the print handlers; HookUpEvents attaches them
		/// to the new object when it next runs.
		/// </summary>
		[DefaultValue(null)]
		public object Report {
			get {return report;}
            set { report = value; }
		}

		/// <summary>
		/// Recreated on demand if ever null; shared by every node.
		/// </summary>
		public static System.Collections.Hashtable ReportDLLs {
			get {
				if (reportDlls == null) reportDlls = new System.Collections.Hashtable ();
				return reportDlls;
			}
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public virtual byte[] ReportLayout
		{
			// Returns ReportLayoutStringRepx, with its embedded data block, as UTF-8 bytes.
			get
			{
				GC.Collect();
				return Encoding.UTF8.GetBytes (ReportLayoutStringRepx);
			}
			// For non-null bytes: ensures a report object, takes base table and data spec from an
			// embedded data block when no base table is set, then loads the layout, treating a
			// first byte of '<' as drabetroReport XML and anything else as a layout for
			// LoadLayout. Script references are set afterwards, errors are logged, and the
			// report's Tag points back to this node.
			set
			{
				if (value != null)
				{
					LoadAll();
					MemoryStream ms = new MemoryStream(value);
					try
					{
						if (BaseTable == null || BaseTable.Length == 0)
						{
							ExtractDataSpecFromLayout (Encoding.UTF8.GetString (value));
						}
						ms.Position = 0;
						if (report != null)
						{
							if (ms.ReadByte() == (byte)'<')
							{
								ms.Position = 0;
								this.ReportLoadLayoutDrabetroReport(ms);
							}
							else
							{
								ms.Position = 0;
								this.ReportLoadLayoutRepx(ms);
							}
							// Assemblies the layout's scripts may reference: System.Data, the
							// assemblies holding DataControls.BaseClass and BaseClass, and
							// BusinessRules.dll by name.
							this.ReportScriptReferences = new String [] {
                                @"System.Data.dll",
                                typeof(DataControls.BaseClass).Assembly.Location,
                                typeof(BaseClass).Assembly.Location,
                                @"BusinessRules.dll"
			                };
						}
					}
					catch (Exception ex)
					{
						String s = Encoding.UTF8.GetString (value);
						fcTracing.LogError (ex);
					}
					this.ReportTag = this;
					return;
				}

				if (report != null && report != null)
				{
					report = new DevExpress.XtraReports.UI.XtraReport ();
				}
			}
		}

		public virtual String ReportLayoutStringXsltHtml
		{
			get {
				return reportLayoutStringXsltHtml;
			}
			set {
				reportLayoutStringXsltHtml = value;
			}
		}

		public virtual String ReportLayoutStringXsltExcel
		{
			get {
				return reportLayoutStringXsltExcel;
			}
			set {
				reportLayoutStringXsltExcel = value;
			}
		}

		/// <summary>
		/// Only for XML-sourced data. Regenerates the HTML XSLT with each line ended by CRLF and
		/// the Excel XSLT with lines joined without separators; with no report both become empty
		/// strings.
		/// </summary>
		public void RefreshXslt()
		{
			if (this.hasXmlDataSource)
			{
				MemoryStream ms = new MemoryStream();
				StringBuilder sb = new StringBuilder();
				if (report != null)
				{
					this.ReportSaveLayoutXsltHtml(ms);
					using (StreamReader sr = new StreamReader (ms))
					{
						ms.Position = 0;
						String s = sr.ReadLine ();
						while (s != null)
						{
							sb.Append (s+"\r\n");
							s = sr.ReadLine ();
						}
					}
				}
				this.reportLayoutStringXsltHtml = sb.ToString();
				ms = new MemoryStream();
				sb = new StringBuilder();
				if (report != null)
				{
					this.ReportSaveLayoutXsltExcel(ms);
					using (StreamReader sr = new StreamReader (ms))
					{
						ms.Position = 0;
						String s = sr.ReadLine ();
						while (s != null)
						{
							sb.Append (s);
							s = sr.ReadLine ();
						}
					}
				}
				this.reportLayoutStringXsltExcel = sb.ToString();
			}
		}

		public virtual String ReportLayoutStringRepx
		{
			// Saves the layout with the report's Tag and data source cleared, so neither is
			// written into it, then restores both. Blank lines are dropped; "///" header lines are
			// kept except those naming a location, reference or assembly location (any case); an
			// old data block between the markers is dropped; and a fresh block holding DataSpec
			// goes before the first line after the header. Example: "/// <Header>", "///
			// <Reference .../>", "using System;" becomes "/// <Header>", the data block, "using
			// System;".
			get
			{
				StringBuilder sb = new StringBuilder();
				if (report != null)
				{
					Object tag = this.ReportTag;
					this.ReportTag = null;
					Object ds = this.ReportDataSource;
					this.ReportDataSource = null;
					using (MemoryStream ms = new MemoryStream())
					{
						using (StreamReader sr = new StreamReader (ms))
						{
							this.ReportSaveLayoutRepx(ms);
							ms.Position = 0;
							String s="";
							bool needsDataSpec = false;
							bool eatingData = false;
							while ((s = sr.ReadLine ()) != null)
							{
								if (s.Length == 0) continue;
								if (s.StartsWith ("///"))
								{
									needsDataSpec = true;
									string sLower = s.ToLower();
									if (sLower.IndexOf ("<location>") < 0
										&& sLower.IndexOf ("<reference ") < 0
										&& sLower.IndexOf ("<assemblylocation>") < 0)
									{
										sb.Append (s + "\r\n");
									}
									continue;
								}
								if (s == DATA_SERIALIZE_BEGIN)
								{
									eatingData = true;
									continue;
								}
								if (eatingData)
								{
									if (s == DATA_SERIALIZE_END)
									{
										eatingData = false;
									}
									continue;
								}
								if (needsDataSpec)
								{
									needsDataSpec = false;
									// The block is the begin marker, an indented "DataSpec=" line
									// with the current DataSpec, and an indented end marker.
									sb.AppendFormat ("{0}\r\n    DataSpec={1}\r\n    {2}\r\n    ", DATA_SERIALIZE_BEGIN, DataSpec, DATA_SERIALIZE_END);
								}
								sb.Append (s+"\r\n");
							}
						}
					}
					this.ReportDataSource = ds;
					this.ReportTag = tag;
				}
				return sb.ToString();
			}
			// Takes BaseTable and DataSpec from the embedded block when no base table is set yet,
			// then loads through ReportLayout as UTF-8.
			set
			{
				if (BaseTable == null || BaseTable.Length == 0)
				{
					ExtractDataSpecFromLayout (value);
				}
				this.ReportLayout = Encoding.UTF8.GetBytes (value);
			}
		}

		/// <summary>
		/// Writes and reads the combined drabetroReport XML through ms; neither writer nor reader
		/// is disposed, so ms stays open.
		/// </summary>
		public void SaveReportLayout(MemoryStream ms)
		{
			StreamWriter sw = new StreamWriter (ms);
			sw.Write (ReportLayoutSaveFile);
			sw.Flush();
		}

		public void LoadReportLayout(MemoryStream ms)
		{
			StreamReader sr = new StreamReader (ms);
			ReportLayoutSaveFile = sr.ReadToEnd();
		}

		public String ReportLayoutSaveFile
		{
			// Builds one drabetroReport document: name, base table, fixed selection-count and
			// read-only attributes, owner when set, then the generated SQL, the layout text and
			// both XSLT texts inside CDATA sections, and the data spec. Each "]]>" in the XSLT
			// text is split into "]]]]><![CDATA[" so the CDATA cannot end early; an XML parser
			// joins the pieces back.
			get
			{
				fcXmlElement root = new fcXmlElement("drabetroReport");
				root.AddAttributes (new fcXmlAttribute [] {
					new fcXmlAttribute ("xmlns:xsl", "http://www.w3.org/1999/XSL/Transform"),
															new fcXmlAttribute ("name", this.Name),
                                                              new fcXmlAttribute(@"baseTable", BaseTable),
							                                  new fcXmlAttribute ("minimumSelectedAppraisalCount", "0"),
							                                  new fcXmlAttribute ("maximumSelectedAppraisalCount", "0"),
							                                  new fcXmlAttribute ("readOnly", "True")});
                if (dbOwner != null && dbOwner.Length > 0)
                {
					root.AddAttribute ("owner", dbOwner);
                }

				fcXmlElement sqlEle = new fcXmlElement ("sql");
				sqlEle.Value = this.SelectStatement();
				sqlEle.Value = String.Format ("<![CDATA[\n{0}\n]]>", sqlEle.Value);

				fcXmlElement layoutEle = new fcXmlElement ("reportLayout");
				layoutEle.Value += this.ReportLayoutStringRepx;
				layoutEle.Value = "<![CDATA[\n" + layoutEle.Value + "\n]]>";

				fcXmlElement xsltHtmlEle = new fcXmlElement ("xsltHtml");
				xsltHtmlEle.Value += this.ReportLayoutStringXsltHtml;
				xsltHtmlEle.Value = "<![CDATA[\n" + xsltHtmlEle.Value.Replace("]]>", "]]]]><![CDATA[") + "\n]]>";

				fcXmlElement xsltExcelEle = new fcXmlElement ("xsltExcel");
				xsltExcelEle.Value += this.ReportLayoutStringXsltExcel;
				xsltExcelEle.Value = "<![CDATA[\n" + xsltExcelEle.Value.Replace("]]>", "]]]]><![CDATA[") + "\n]]>";

				fcXmlElement specEle = new fcXmlElement ("dataSpec");
				specEle.Value = this.DataSpec;

				root.AddElements (new fcXmlElement[] {sqlEle, layoutEle, xsltHtmlEle, xsltExcelEle, specEle});
				return root.ToString();
			}
			set
			{
				// Parses the document and restores name, base table, owner, layout, data spec and
				// both XSLT texts in that order. A missing owner attribute gives null; other
				// missing parts, or text not in this format, throw into the catch below.
				try
				{
				    string s = value;
                    System.Xml.Linq.XDocument xdoc = System.Xml.Linq.XDocument.Parse(s);
                    System.Xml.Linq.XElement xele = xdoc.Element("drabetroReport");
                    this.Name = xele.Attribute("name").Value;
                    this.BaseTable = xele.Attribute("baseTable").Value;
                    dbOwner = (string)xele.Attribute("owner");

                    System.Xml.Linq.XElement xele_reportLayout = xele.Element("reportLayout");
                    // The layout goes through ReportLayoutStringRepx; since BaseTable is already
                    // set it skips the embedded block, and DataSpec is then taken from the
                    // dataSpec element.
                    ReportLayoutStringRepx = xele_reportLayout.Value.Trim();

                    System.Xml.Linq.XElement xele_dataSpec = xele.Element("dataSpec");
                    // The first child node's text form is used as the data spec.
                    DataSpec = (xele_dataSpec.FirstNode.ToString());

                    System.Xml.Linq.XElement xele_xsltHtml = xele.Element("xsltHtml");
                    this.reportLayoutStringXsltHtml = xele_xsltHtml.Value.Replace("]]]]><![CDATA[", "]]>");

                    xele_xsltHtml = xele.Element("xsltExcel");
                    this.reportLayoutStringXsltExcel = xele_xsltHtml.Value.Replace("]]]]><![CDATA[", "]]>");
				}
				catch (Exception)
				{
					// Text starting with '<' comes back here through ReportLayout, so it is
					// loaded as a layout directly.
					if (value.StartsWith("<"))
						this.ReportLoadLayoutRepx(new MemoryStream(Encoding.UTF8.GetBytes(value)));
					else
						ReportLayoutStringRepx = value;
					return;
				}
			}
        }

		/// <summary>
		/// Scans for the data block. Inside it, "BaseTable=" sets the base table, "FieldList="
		/// feeds the rest to DataSpec as legacy text, and "DataSpec=" takes the rest, joining
		/// following lines when it opens an XML element that does not close itself, up to the first
		/// line mentioning ReportDataDefinition. Example: "DataSpec=&lt;ReportDataDefinition&gt;",
		/// "&lt;Table .../&gt;", "&lt;/ReportDataDefinition&gt;" become one string. Stops at the
		/// end marker or once a data spec and base table are both set.
		/// </summary>
		private void ExtractDataSpecFromLayout (String value)
		{
			// Splitting on both '\r' and '\n' leaves an empty entry between each CR and LF; those
			// are skipped below.
			String[] lines = value.Split (new char[] {'\r', '\n'});
			bool eatingData = false;
			for (int n = 0; n < lines.Length; n++)
			{
				String line = lines [n];
				if (line.Length == 0) continue;
				if (line == DATA_SERIALIZE_BEGIN)
				{
					eatingData = true;
					continue;
				}
				if (eatingData)
				{
					if (line == DATA_SERIALIZE_END)
					{
						break;
					}

					line = line.TrimStart ();
					if (line.StartsWith ("BaseTable="))
					{
						this.BaseTable = line.Substring (10);
					}
					else if (line.StartsWith ("FieldList="))
					{
						this.DataSpec = line.Substring (10);
					}
					else if (line.StartsWith ("DataSpec="))
					{
						String dataSpec = line.Substring (9);
						// An empty definition closes on its own line ("<ReportDataDefinition/>").
						if (dataSpec.StartsWith ("<") && !dataSpec.EndsWith ("/>"))
						{
							do
							{
								line = lines [++n];
								dataSpec += line;
							}
							while (!line.Contains ("ReportDataDefinition") && n < lines.Length);
						}
						DataSpec = dataSpec;
					}
					if (DataSpec != null && DataSpec.Length > 0 && baseTable != null && baseTable.Length > 0)
					{
						break;
					}
				}
			}
		}

        /// <summary>
        /// Looks up the reports table for this node's own connection string without creating it;
        /// null when none is found. The parent-inherited SqlConnection is not used.
        /// </summary>
        public string ReportTable
        {
            get
            {
                if (tag_ReportDatabaseInfo == null)
                {
                    tag_ReportDatabaseInfo = ReportDatabaseInfo.Get(sqlConnection, false);
                    if (tag_ReportDatabaseInfo == null)
                        return null;
                }
                return tag_ReportDatabaseInfo.ReportsTableName;
            }
        }
		
		/// <summary>
		/// A missing or empty ID gets a new fcRowGuid, and then the layout is always written; it is
		/// also written when there is no DllTypeName, otherwise "null" is sent, which the generated
		/// procedure treats as keeping the stored layout. Returns false when no reports table
		/// exists and none can be created, or when anything throws, storing the exception in
		/// LastError.
		/// </summary>
		public virtual bool Save(fcSql db = null, bool createTableIfMissing = true)
		{
		    try
		    {
				bool usesLayout = this.DllTypeName == null || this.DllTypeName.Length == 0;

				// If the ID is empty, assign a new one
				if (ID == null || (ID is Guid && Guid.Empty.Equals(ID)) || (ID is fcRowGuid && (ID as fcRowGuid).isEmpty))
				{
					usesLayout = true;
					ID = fcRowGuid.NewGuid();
				}

				// Allocate a new connection if one has not been previously allocated
				if (db == null)
				{
					if (DataConnector is fcSql)
					{
						db = DataConnector as fcSql;
					}
					else
					{
						db = new fcSql(SqlConnection);
					}
				}

				// Acquire meta-data info for the database
				tag_ReportDatabaseInfo = ReportDatabaseInfo.Get(db.ConnectionString, createTableIfMissing);
				if (tag_ReportDatabaseInfo == null)
				{
					return false;
				}
				db.Safe = false;
				// Layout bytes come from ReportLayout when DllTypeName is null and from DllImage
				// otherwise; the text stays bare when the database name contains "sequel" and is
				// quoted otherwise.
				string layout = usesLayout ? fcSql.ToString(this.DllTypeName == null ? this.ReportLayout : this.DllImage) : "null";
				layout = db.Database.ToLower().Contains("sequel") ? layout : string.Format("'{0}'", layout);
                // A procedure call as the first statement of a batch needs no EXEC, so the text is
                // the procedure name followed by named arguments; the parent ID comes only from a
                // parent fcReportNode and comments are always null.
                string sql = string.Format(@"
{0}
	@id				={1}, 
	@displayName	={2}, 
	@parentId		={3}, 
	@destination	={4}, 
	@baseTable		={5}, 
	@layout			={6}, 
	@order			={7}, 
	@exportType		={8}, 
	@dllTypeName	={9}, 
	@dataSpec		={10},
	@comments		={11} 
",
                     tag_ReportDatabaseInfo.ReportSaveProcedureName,
                     ID,
                     fcSql.ToString(Text),
                     fcSql.ToString(Parent == null || !(Parent is fcReportNode) ? null : (Parent as fcReportNode).ID),
                     fcSql.ToString(destination),
                     fcSql.ToString(BaseTable),
                     layout,
                    fcSql.ToString(order),
                    fcSql.ToString(exportType),
                    fcSql.ToString(DllTypeName),
                    fcSql.ToString(DataSpec),
                    "null");

				bool saved = db.Execute(sql);
				db.Safe = true;
				return saved;
			}
			catch (Exception ex)
			{
				lastError = ex;
				return false;
			}
		}

		public void save (Stream stream)
		{
			StreamWriter sw = new StreamWriter (stream);
		}

		/// <summary>
		/// Writes the filtered layout text with its embedded data block; the writer is flushed, not
		/// disposed, so the stream stays open.
		/// </summary>
		public void SaveLayoutRepx (Stream stream)
		{
			String s = ReportLayoutStringRepx;

			TextWriter tw = new StreamWriter (stream);
			tw.Write (s);
			tw.Flush();
		}

		public void SaveLayoutRepx (String filename)
		{
			SaveLayoutRepx (File.Create(filename));
		}

		/// <summary>
		/// Writes the stored XSLT text as it stands; RefreshXslt is what regenerates it.
		/// </summary>
		public void SaveLayoutXsltHtml (Stream stream)
		{
			String s = this.ReportLayoutStringXsltHtml;

			TextWriter tw = new StreamWriter (stream);
			tw.Write (s);
			tw.Flush();
		}

		public void SaveLayoutXsltExcel	(Stream stream)
		{
			String s = this.ReportLayoutStringXsltExcel;

			TextWriter tw = new StreamWriter (stream);
			tw.Write (s);
			tw.Flush();
		}

		public void SaveLayoutXsltHtml (String filename)
		{
			SaveLayoutXsltHtml (File.Create(filename));
		}

		public void SaveLayoutXsltExcel (String filename)
		{
			SaveLayoutXsltExcel (File.Create(filename));
		}


		/// <summary>
		/// Regenerates the SQL from the base table and columns and caches its pieces for FieldList,
		/// WhereClause and SortClause. Without a base table a fixed placeholder select is returned.
		/// Aliases are rebuilt with the base table as "base", and the base table's type decides
		/// between a FROM clause, a scalar call in the select list, or an exec that replaces the
		/// Select keyword.
		/// </summary>
		public string SelectStatement()
		{
		    if (BaseTable == null)
		    {
		        return "Select 'No base table'";
		    }

            source_table_aliases = new TableAliases ();
            String baseTableLinkAlias = source_table_aliases.Add(BaseTable);

			System.Text.StringBuilder sb = new StringBuilder();
			System.Text.StringBuilder fields = new StringBuilder();
			StringBuilder where = new StringBuilder();
			StringBuilder sort = new StringBuilder();
			StringBuilder from = new StringBuilder();
			StringBuilder group = new StringBuilder();
			StringBuilder innerWhere = new StringBuilder();
			StringBuilder innerSort = new StringBuilder();
			StringBuilder innerGroup = new StringBuilder();
			StringBuilder customFields = new StringBuilder();
			StringBuilder aggregate = new StringBuilder();

			sb.Append ("Select       ");

			// Example: for "TF" with parameter 1 = "x" the clause is "from <table>('x') as base",
			// for "P" the text is "exec <proc> x". Other type codes match no case and write no
			// FROM.
			switch (this.BaseTableXType)
			{
				case null:
				case "U":
				case "V":
					from.Append ("\r\nfrom        ");
					from.AppendFormat (@"{0} as {1}", SafeBaseTable, baseTableLinkAlias);
					break;
				case "TF":
					from.Append ("\r\nfrom        ");
					from.AppendFormat (@"{0}{2} as {1}", SafeBaseTable, baseTableLinkAlias, paramsString);
					break;
				case "FN":
					fields.AppendFormat (@"{0}{1}", SafeBaseTable, paramsString);
					break;
				case "P":
					sb = new StringBuilder ();
					sb.AppendFormat ("exec         {0}{1}", SafeBaseTable, paramsString);
					break;
			}

			int aggregateColumnCount = 0;
		    // Columns without an aggregate add to fields, joins, filters, sorting and grouping;
		    // aggregate columns write into customFields and aggregate instead, each numbered by
		    // its position among aggregates, 0, 1, and so on.
		    cColumns.ToList().ForEach(col =>
			{
				if (col.Aggregate == null || col.Aggregate == "")
				{
					col.BuildSelectStatement(dbOwner, source_table_aliases, fields, from, where, sort, group, innerWhere, innerSort, innerGroup, customFields);
				}
				else
				{
					col.BuildAggregateSelectStatement (dbOwner, source_table_aliases, customFields, aggregate, aggregateColumnCount++);
				}
			});

			// Tables, views and table functions with no plain columns still get a valid select
			// list; procedures and scalar calls need none.
			if (BaseTableXType != "P" && BaseTableXType != "FN" && fields.Length == 0)
			{
				fields.Append ("'No Columns Selected' as 'Error'");
			}
            fieldList = fields.ToString();

			// When custom fields exist the query becomes "Select <custom fields> from ( select
			// <fields> from ... <inner where, order by, group by> ) as results", followed by the
			// aggregate text and the outer where, order by and group by clauses.
			if (customFields.Length > 0)
			{
				sb.Append (customFields.ToString());
				sb.Append ("\r\nfrom\t(\r\nselect\t");
			}
			sb.Append (fieldList);

			if (from.Length > 0)
			{
				sb.Append (from.ToString());
			}
			if (innerWhere.Length > 0)
			{
				whereClause = innerWhere.ToString();
				sb.Append ("\r\nwhere       ");
				sb.Append (whereClause);
			}
			if (innerSort.Length > 0)
			{
				sortClause = innerSort.ToString();
				sb.Append ("\r\norder by    ");
				sb.Append (sortClause);
			}
			if (innerGroup.Length > 0)
			{
				groupClause = innerGroup.ToString();
				sb.Append ("\r\ngroup by    ");
				sb.Append (groupClause);
			}
			if (customFields.Length > 0)
			{
				sb.Append (")\tas results");
			}
			if (aggregate.Length > 0)
			{
				sb.Append (aggregate.ToString());
			}

			if (where.Length > 0)
			{
				whereClause = where.ToString();
				sb.Append ("\r\nwhere       ");
				sb.Append (whereClause);
			}

			if (sort.Length > 0)
			{
				sortClause = sort.ToString();
				sb.Append ("\r\norder by    ");
				sb.Append (sortClause);
			}

			if (group.Length > 0)
			{
				groupClause = group.ToString();
				sb.Append ("\r\ngroup by    ");
				sb.Append (groupClause);
			}

			sb.Append (';');

			return sb.ToString();
		}
		
		public string BaseTableNameWithParams()
		{
			if (funcParams == null) 
				return SafeBaseTable;
			string name = SafeBaseTable; 
			name += "()";
			return null;
		}

		/// <summary>
		/// Folder icon for nodes with children, otherwise the precompiled or layout-report icon;
		/// the indices come from PrepareImageList.
		/// </summary>
		public void SetTreeIcon()
		{
		    int imageIndex = folderIndex;
		    if (Nodes.Count == 0)
		    {
				if (this.IsPrecompiled)
				{
					imageIndex = compiledReportIndex;
				}
				else
				{
					imageIndex = reportIndex;
				}
		    }
			SelectedImageIndex = imageIndex;
			ImageIndex = imageIndex;
		}

		/// <summary>
		/// This method assumes 1) the data has alreeady been generated; and when the report was
		/// initialized.
		/// </summary>
		private bool ShowPreviewHook()
		{
			if (report == null) return false;
			// Drops pages already built in the printing system before previewing; HookUpEvents
			// adds handlers only if the report object changed.
			this.ReportClearContent();
			HookUpEvents();
			ReportShowPreview();
			return true;
		}


		/// <summary>
		/// Fetches data with no row limit when the view is missing or empty, or holds exactly
		/// fcSqlReportFilter.maxPreviewRows + 1 rows. A precompiled report is created and
		/// initialized and must expose ShowPreview; a layout report must already exist. Any
		/// exception is logged with the node's text and ID, stored in LastError, and gives false.
		/// </summary>
		public bool ShowPreview()
		{
			try
			{
                DataView dv = DataView;
                if (dv == null || dv.Table == null || dv.Table.Rows.Count == 0 || dv.Table.Rows.Count == fcSqlReportFilter.maxPreviewRows + 1)
				{
					DataTable generated = GenerateData(-1);
					if (generated != null)
					{
						DataView = generated.DefaultView;
					}
				}
				if (IsPrecompiled)
				{
					if (report == null && !CreatePrecompiledReport())
					{
						return false;
					}
					InitializePrecompiledReport();
					MethodInfo mi = GetMethod (report, "ShowPreview", null);
					if (mi == null)
					{
						return false;
					}
					return this.ShowPreviewHook ();
				}
				else
				{
					if (report == null) return false;
					return this.ShowPreviewHook ();
				}
			}
			catch (Exception ex)
			{
				lastError = ex;
				fcTracing.LogInformation ("Report: {0} ({1})", this.Text, this.ID);
				fcTracing.LogError(ex);
			}
			return false;
		}

		/// <summary>
		/// Opens the designer only for layout reports; precompiled reports and failures return
		/// false, failures being logged with the ID.
		/// </summary>
		public bool ShowDesigner()
		{
			try
			{
				if (!IsPrecompiled)
				{
					ReportShowDesigner();
					return true;
				}
			}
			catch (Exception ex)
			{
				fcTracing.LogInformation ("While trying to show designer for report ID {0}...", this.ID);
				fcTracing.LogError(ex);
			}
			return false;
		}


		public string SortClause()
		{
			if (sortClause == null) SelectStatement ();
			return sortClause;
		}

		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public virtual String SqlConnection
		{
			// Walks up parent fcReportNodes until one has a connection string; null when none
			// does.
			get
			{
				if (sqlConnection != null)
				{
					return sqlConnection;
				}
				if (Parent is fcReportNode)
				{
					return (Parent as fcReportNode).SqlConnection;
				}
				return null;
			}
			set {sqlConnection = value;}
		}

		public string WhereClause()
		{
			if (whereClause == null) SelectStatement();
			return whereClause;
		}

		/// <summary>
		/// Declared without override, so it hides TreeNode.Tag only when accessed through
		/// fcReportNode; code holding a TreeNode reference reaches the base property.
		/// </summary>
		public bool Tag
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Subreports without data get this report's data source first; then, if the report has no
		/// data source and a base table is set, the DataView's table is assigned.
		/// </summary>
		private void BeforePrint (object sender, PrintEventArgs e)
		{
			this.HookUpSubReports();

			if (this.ReportDataSource == null)
			{
				if (BaseTable != null)
				{
					DataView dv = this.DataView;
					this.ReportDataSource = dv == null ? null : dv.Table;
				}
			}
		}

		#endregion

		#region - Private methods

		/// <summary>
		/// Searches for the node with the given ID: itself, then its descendants when searchDown,
		/// then each previous and each next sibling with their descendants when searchSide, then
		/// the parent with upward and sideways search but no downward search, so this branch is not
		/// searched twice. ID must be non-null, since ID.Equals is called on it.
		/// </summary>
		private fcReportNode FindNode (object id, bool searchUp, bool searchSide, bool searchDown)
		{
			if (ID.Equals(id)) return this;
			fcReportNode node;
			if (searchDown)
			{
				foreach (fcReportNode child in Nodes)
				{
					node = child.FindNode (id, false, false, true);
					if (node != null) return node;
				}
			}
			if (searchSide)
			{
				node = PrevNode as fcReportNode;
				while (node != null)
				{
					fcReportNode kid = node.FindNode(id, false, false, true);
					if (kid != null) return kid;
					node = node.PrevNode as fcReportNode;
				}
				node = NextNode as fcReportNode;
				while (node != null)
				{
					fcReportNode kid = node.FindNode(id, false, false, true);
					if (kid != null) return kid;
					node = node.NextNode as fcReportNode;
				}
			}
			if (searchUp)
			{
				if (Parent != null)
				{
					fcReportNode pappy = (Parent as fcReportNode).FindNode (id, true, true, false);
					if (pappy != null) return pappy;
				}
			}
			return null;
		}

		protected virtual fcReportNode NewNode()
		{
			return new fcReportNode 
				();
		}

		private object hookedReport;

		/// <summary>
		/// hookedReport remembers which report object received the handlers, so calling this again
		/// for the same report adds no duplicates, while a replacement report gets its own.
		/// </summary>
		private void HookUpEvents()
		{
			if (report == null || hookedReport == report) return;
			hookedReport = report;
			AddReportBeforePrint(new PrintEventHandler(BeforePrint));
			ReportStartPrint(new PrintDocumentEventHandler(StartPrint));
		}

		/// <summary>
		/// Subreports without data of their own print from this report's data.
		/// </summary>
		private void HookUpSubReports()
		{
			XtraReport xtraReport = report as XtraReport;
			if (xtraReport == null) return;
			foreach (Band band in xtraReport.Bands)
				HookUpSubReports(band.Controls);
		}

		/// <summary>
		/// Walks every control tree under each band recursively, so subreports nested inside other
		/// controls are found too.
		/// </summary>
		private void HookUpSubReports(XRControlCollection controls)
		{
			foreach (XRControl control in controls)
			{
				XRSubreport subreport = control as XRSubreport;
				if (subreport != null && subreport.ReportSource != null && subreport.ReportSource.DataSource == null)
					subreport.ReportSource.DataSource = ReportDataSource;
				HookUpSubReports(control.Controls);
			}
		}

		/// <summary>
		/// Applies Printer, when set, to the print document just before printing; null leaves the
		/// default printer.
		/// </summary>
		private void StartPrint (object sender, DevExpress.XtraPrinting.PrintDocumentEventArgs e)
		{
			if (printer != null)
			{
				e.PrintDocument.PrinterSettings.PrinterName = printer;
			}
		}

		#endregion

		#region Standard D/B functions

		/// <summary>
		/// Deletes the specified report and its children from the database.
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public bool DeleteReport(fcSql db)
		{
			if (ID == null || DataControls.fcRowGuid.Empty.Equals(ID))
			{
				return true;
			}
            tag_ReportDatabaseInfo = fcReportNode.ReportDatabaseInfo.Get(db.ConnectionString, false);
            if (tag_ReportDatabaseInfo == null)
            {
                return true;
            }
            // With a parent column, deletes grandchildren, then children, then the node itself,
            // one statement per level, so only three levels are covered. A null or empty ID, or no
            // reports table found, returns true without touching the database.
            if (tag_ReportDatabaseInfo.ParentColumn != null)
            {
                return db.Execute(string.Format(@"
Delete {0} where {1} in (Select {2} from {0} where {1}={3})	-- grandchildren
Delete {0} where {1}={3}	-- children
Delete {0} where {2}={3}	-- the node itself", tag_ReportDatabaseInfo.ReportsTableName, tag_ReportDatabaseInfo.ParentColumn, tag_ReportDatabaseInfo.IDColumn, fcSql.ToString(ID)));
            }
            return  db.Execute(string.Format(@"
	Delete {0} where {1}={2}", tag_ReportDatabaseInfo.ReportsTableName, tag_ReportDatabaseInfo.IDColumn, fcSql.ToString(ID)));
		}

        /// <summary>
		/// This function creates a fcReportNode to enumerate the reports that
		/// are available in the database, and then calls EnumerateSubReports to do the
		/// actual enumeration.
		/// </summary>
		/// <param name="db">A connected fcSql structure</param>
		/// <param name="nodeType">The type of the report nodes to be created</param>
		/// <returns>The populated root node collection</returns>

		public static TreeNodeCollection EnumerateReports(fcSql db, Type nodeType)
		{
			// A null db is replaced by a default fcSql; a new root node with no ID enumerates the
			// top level.
			if (db == null)
			{
				db = new fcSql ();
			}
			fcReportNode rxi = new fcReportNode();
			return rxi.EnumerateSubReports (db, nodeType);
		}

		/// <summary>
		/// versus the static version above, this performs the operation in the same context
		/// of this instance.
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		public TreeNodeCollection EnumerateSubReports(fcSql db)
		{
			return EnumerateSubReports (db, this.GetType());
		}

		public TreeNodeCollection EnumerateSubReports(Type nodeType)
		{
			return EnumerateSubReports (dataSource as fcSql, nodeType);
		}

		public TreeNodeCollection EnumerateSubReports()
		{
			return EnumerateSubReports (dataSource as fcSql, this.GetType());
		}

		/// <summary>
		/// The meat - given a database connection and a root node (which may have been
		/// loaded with a report node record), enumerate the child report nodes and
		/// populate the node collection.
		/// </summary>
		/// <param name="db">the database</param>
		/// <param name="nodeType">the type of the report nodes to be created</param>
		/// <returns></returns>
		public TreeNodeCollection EnumerateSubReports(fcSql db, Type nodeType)
		{
			// Nodes are collected under a temporary TreeNode, and that node's collection is what
			// gets returned.
			TreeNode parent = new TreeNode();
		    try
		    {

		        if (db == null)
		        {
		            db = new fcSql();
		        }
                // Without an existing reports table nothing is created and an empty collection is
                // returned.
                this.tag_ReportDatabaseInfo = fcReportNode.ReportDatabaseInfo.Get(db.ConnectionString, false);
                if (this.tag_ReportDatabaseInfo == null)
                {
                    return parent.Nodes;
                }
				Dictionary<object,fcReportNode> existingNodes = new Dictionary<object, fcReportNode>();
		        if (this.ID != null)
		        {
                    existingNodes.Add(this.ID, this);
		        }

		        String checkParent = string.Empty;
		        if (tag_ReportDatabaseInfo.ParentColumn != null)
		        {
		            // determine if it's the root
		            bool isRootFolder = Parent == null || ID == null || fcRowGuid.Empty.Equals(ID);

		            // determine if we've been enumerated already
		            bool needsEnumeration = this.Nodes.Count == 0;

		            // if it is the root, we need to also enumerate those nodes that either have
		            // a null or non-existent parent.  Remember that this node's parent won't be
		            // set up, so we match the clause with 'null'.
		            String q = string.Format (" = {0}", ID);
		            // For the root the filter admits rows with no parent and rows whose parent is
		            // a top-level row, so two levels come back at once; for any other node it is
		            // "= ID".
		            if (isRootFolder)
		            {
		                q = string.Format (" is null or {0} in (select {1} from {2} where {0} is null)",
                            tag_ReportDatabaseInfo.ParentColumn,
                            tag_ReportDatabaseInfo.IDColumn,
                            tag_ReportDatabaseInfo.ReportsTableName);
		            }
                    // A node with no children yet loads its direct children; one that already has
                    // children loads the next level down, rows whose parent is one of its
                    // children.
                    if (needsEnumeration)
                    {
                        checkParent = string.Format(@"where	{0} {1}", tag_ReportDatabaseInfo.ParentColumn, q);
                    }
		            else
		            {             
                        checkParent = string.Format(@"where	{0} in (select {1} from {2} where {0} {3})",
                            tag_ReportDatabaseInfo.ParentColumn,
                            tag_ReportDatabaseInfo.IDColumn,
                            tag_ReportDatabaseInfo.ReportsTableName,
                            q);
                    }
                }
                // existingNodes starts with this node and its current children, so deferred rows
                // can find their parent and reloaded children can replace old ones.
                foreach (fcReportNode node in this.Nodes)
                {
                    if (!existingNodes.ContainsKey (node.ID))
                    {
                        existingNodes.Add (node.ID, node);
                    }
                }
                // Columns are read by position: 0 ID, 1 display name, 2 parent, 3 DLL type name.
                // Missing optional columns are selected as null, and without an order column rows
                // are sorted by select column 2, the display name.
                String select = string.Format(@"
Select		{0}, {1}, {2}, {3}
from		{4}
{5}
order by	{6}",
                    tag_ReportDatabaseInfo.IDColumn, 
                    tag_ReportDatabaseInfo.DisplayNameColumn, 
                    tag_ReportDatabaseInfo.ParentColumn ?? "null as ParentID", 
                    tag_ReportDatabaseInfo.DllTypeNameColumn ?? "null as DllTypeName",
                    tag_ReportDatabaseInfo.ReportsTableName, 
                    checkParent, 
                    tag_ReportDatabaseInfo.OrderColumn ?? "2");

                // enumerate the root level or child level reports
		        Type[] argsTypes = new Type[] {};
		        object[] argsObject = new object[] {};

				List<fcReportNode> deferredProcessing = new List<fcReportNode>();
                // nodeType needs a public parameterless constructor and must derive from
                // fcReportNode, or the lookup or cast fails and the error is logged.
                System.Reflection.ConstructorInfo ci = nodeType.GetConstructor(argsTypes);
                foreach (DataRow row in db.GetRows(select))
                {
                    fcReportNode child = (fcReportNode)ci.Invoke(argsObject);
                    child.DataConnector = db;
                    child.DllTypeName = row.IsNull(3) ? null : row [3].ToString();
                    child.ID = new fcRowGuid (row [0]);
					child.ParentID = row.IsNull(2) ? fcRowGuid.Empty : new fcRowGuid (row [2]);
					child.SetTreeIcon();
                    child.tag_ReportDatabaseInfo = tag_ReportDatabaseInfo;
                    child.Text = row [1].ToString();
					// Rows with no parent or with this node as parent go into the returned
					// collection, first removing any existing child with the same ID from this
					// node; other rows wait until all rows are read.
					if (child.ParentID == null || fcRowGuid.Empty.Equals(child.ParentID) || child.ParentID.Equals(ID))
					{
						if (existingNodes.ContainsKey (child.ID))
						{
							this.Nodes.Remove (existingNodes [child.ID]);
							existingNodes [child.ID] = child;
						}
						else
						{
							existingNodes.Add (child.ID, child);
						}
						parent.Nodes.Add (child);
					}
					else
					{
						deferredProcessing.Add(child);
					}
                }

				// Each deferred row is attached under the node for its ParentID; a parent neither
				// returned nor already present throws, which is logged and ends the enumeration
				// with what was collected so far.
				foreach (fcReportNode node in deferredProcessing)
				{
					existingNodes[node.ParentID].Nodes.Add (node);
				}
		    }
		    catch (Exception ex)
		    {
		        fcTracing.LogError(ex);
		    }

			return parent.Nodes;
		}

		/// <summary>
		/// Answers assembly loads the runtime could not satisfy by searching folders near the
		/// application's startup path.
		/// </summary>
		private class AssemblyResolver
		{
			public AssemblyResolver ()
			{
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler (CurrentDomain_AssemblyResolve);
				AppDomain.CurrentDomain.SetupInformation.PrivateBinPath = "Legacy";
			}

			/// <summary>
			/// Turns a display name into a file name, e.g. "Report.Lib, Version=..." becomes
			/// "report.lib.dll", then climbs from the startup folder past trailing bin, debug,
			/// release and x86 folders, e.g. "...\App\bin\x86\Debug" becomes "...\App". It checks
			/// that folder, then its Legacy subfolder, then UserManual\Common Files, returning the
			/// first existing path or null.
			/// </summary>
			private string FindFile (string name)
			{
				int comma = name.IndexOf (',');
				if (comma > 0)
				{
					name = name.Substring (0, comma);
				}
				name = name.ToLower ();
				if (!(name.EndsWith (".dll") || name.EndsWith (".exe")))
				{
					name = name + ".dll";
				}
				// Assume it's in the bin directory of the startup path
				string path = Application.StartupPath;

				// If the last directory is debug or release, assume that we want to drop down to the Sequel root
				string lastDir;
				bool going;
				do
				{
					lastDir = Path.GetFileName (path).ToLower ();
					going = true;
					switch (lastDir)
					{
						case "bin":
						case "debug":
						case "release":
						case "x86":
							path = Path.GetDirectoryName (path);
							going = false;
							break;
					}
				} while (!going);

				string file = Path.Combine (path, name);
				if (File.Exists (file))
				{
					return file;
				}

				// Else look for it in the legacy directory if it's there
				file = Path.Combine (path, "Legacy");
				if (Directory.Exists (file))
				{
					file = Path.Combine (file, name);
					if (File.Exists (file))
					{
						return file;
					}
				}
				// Else look for it in the User manual common files
				file = Path.Combine (path, @"UserManual\Common Files");
				if (Directory.Exists (file))
				{
					file = Path.Combine (file, name);
					if (File.Exists (file))
					{
						return file;
					}
				}
				return null;
			}

			/// <summary>
			/// Requests for resource assemblies are declined at once; for others a found file is
			/// loaded by its AssemblyName, and a miss is logged and returns null, leaving the load
			/// failed.
			/// </summary>
			private Assembly CurrentDomain_AssemblyResolve (object sender, ResolveEventArgs e)
			{
				if (e.Name.ToLower ().Contains (@".resources"))
				{
					return null;
				}

				string file = FindFile (e.Name);

				if (file != null)
				{
					AssemblyName name = AssemblyName.GetAssemblyName (file);
					return AppDomain.CurrentDomain.Load (name);
				}
				fcTracing.LogError (new Exception ("Can't resolve assembly " + e.Name));
				return null;
			}
		}

		/// <summary>
		/// Holds where and how reports are stored for one connection string: the reports table, its
		/// discovered column names and the save procedure. Entries are cached by the exact
		/// connection string.
		/// </summary>
		protected class ReportDatabaseInfo
		{
			private static Dictionary<String,ReportDatabaseInfo> cache;
		    /// <summary>
		    /// Synchronized on the type, so concurrent calls run one at a time. A cached entry
		    /// whose save procedure is found is returned directly, after a procedure is generated
		    /// for it when it has none and createIfMissing. Otherwise the table is located or, when
		    /// allowed, created, a save procedure is generated when allowed, and the entry is
		    /// cached. Returns null when no table exists and none may be created.
		    /// </summary>
		    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		    public static ReportDatabaseInfo Get(String connectionString, bool createIfMissing)
		    {
		        ReportDatabaseInfo rdi = null;
				fcSql fcdb = new fcSql(connectionString);
				if (fcReportNode.ReportDatabaseInfo.cache == null)
		        {
					fcReportNode.ReportDatabaseInfo.cache = new Dictionary<string,ReportDatabaseInfo>(); 
		        }
		        if (fcReportNode.ReportDatabaseInfo.cache.ContainsKey(connectionString))
		        {
		            ReportDatabaseInfo cached = fcReportNode.ReportDatabaseInfo.cache [connectionString];
                    if (cached.ReportSaveProcedureName == null && createIfMissing)
                            cached.CreateReportsSaver(fcdb);
					rdi = cached;
		            // FindReportsSaver queries the server on every call for a cached entry.
		            if (rdi.FindReportsSaver (fcdb))
                    {
                        return rdi;
                    }
		        }
		        else
		        {
		            rdi = new ReportDatabaseInfo () {ConnectionString = connectionString};
		        }

		        if (!rdi.FindReportsTable(fcdb))
		        {
		            if (!createIfMissing || !rdi.CreateReportsTable(fcdb))
		            {
		                return null;
		            }
		        }

		        if (createIfMissing)
                    rdi.CreateReportsSaver(fcdb);
                if (!fcReportNode.ReportDatabaseInfo.cache.ContainsKey(connectionString))
		        {
		            fcReportNode.ReportDatabaseInfo.cache.Add(connectionString, rdi);
                }

		        return rdi;
		    }

            public String ConnectionString { get; set;}
            public String ReportSaveProcedureName {get;set;}
            public String ReportsTableName {get;set;}
            public String IDColumn {get;set;}
            public String ParentColumn {get;set;}
            public String DisplayNameColumn {get;set;}
            public String OrderColumn {get;set;}
            public String LayoutColumn {get;set;}
            public String DllTypeNameColumn {get;set;}
            public String BaseTableColumn {get;set;}
            public String DataSpecColumn {get;set;}
            public String DestinationColumn {get;set;}
            public String ExportTypeColumn {get;set;}
            public String CommentsColumn {get;set;}

		    /// <summary>
		    /// Collects procedures whose lowercased name, without any ";n" suffix, contains both
		    /// "save" and "report", across both result sets, one filtered to SaveReport and one
		    /// unfiltered, then takes the first whose sp_sproc_columns listing has exactly twelve
		    /// rows. Returns false when the reader is null or none qualifies.
		    /// </summary>
		    private bool FindReportsSaver(fcSql db)
            {
                List<string> sprocs = new List<string>();
                SqlDataReader reader = db.GetReader ("exec sp_stored_procedures 'SaveReport'; exec sp_stored_procedures");
                if (reader == null) return false;
                do
                {
                    while (reader.Read())
                    {
                        string owner = reader.GetString(1);
                        string str2 = reader.GetString(2).ToLower();
                        str2 = str2.Split(new char[] { ';' })[0];
                        if (str2.Contains("save") && str2.Contains("report"))
                        {
                            string sproc = fcSql.SafeSqlName(owner, str2);
                            if (!sprocs.Contains(sproc))
                            {
                                sprocs.Add(sproc);
                            }
                        }
                    }
                } while (reader.NextResult());
                reader.Close();

                foreach (string fullname in sprocs)
		        {
                    string tableOwner;		
		            string tableName;
		            fcSql.UnsafeSqlName(fullname, out tableOwner, out tableName);
		            DataRowCollection rows = db.GetRows (string.Format("sp_sproc_columns '{0}','{1}'", tableName, tableOwner));
		            int namecolCount = rows.Count;
					if (namecolCount == 12)
		            {
		                ReportSaveProcedureName = string.Format ("[{0}].[{1}]", tableOwner, tableName);
		                return true;
		            }
		        }
				
                return false;
            }
		    /// <summary>
		    /// With a table and ID column already known, confirms the table exists via sp_tables,
		    /// swapping "schema.table" into "table,schema" to match that procedure's argument
		    /// order. Otherwise a catalog query scans user tables and views whose names contain
		    /// "report", picks a column for each role from name patterns and the type codes
		    /// commented inline, keeps candidates with id, name and layout columns, orders them by
		    /// table name length then name, and accepts the first that IsReportsTable approves.
		    /// </summary>
		    private bool FindReportsTable(fcSql db)
		    {
		        if (IDColumn != null && ReportsTableName != null)
		        {
		            string[] parts = ReportsTableName.Split('.');
		            if (parts.Length == 2)
		            {
		                string part = parts[0];
		                parts [0] = parts [1];
		                parts [1] = part;
		            }
		            DataRowCollection drc = db.GetRows(string.Format ("sp_tables {0}", string.Join (",", parts)));
					foreach (DataRow row in drc)
					{
						return true;
					}
		        }
		        string s = @"
Select		top 1 *
from
(
	Select		[schema]=u.name, 
				[table]=t.name, 
				[length]=len(t.name),

				idCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 36 then 0 -- unique identifier
										when 56 then 1 -- int
										when 52 then 3 -- smallint
										when 48 then 3 -- tinyint
										when 127 then 3 -- bigint
										else 4
									end
						from		sysColumns c
						where		c.id = t.id
							and		c.name like '%ID' 
							and		c.name not like '%parent%'
						order by	3,2
					) a
					where t < 4
				),

				nameCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 231 then 0 -- nVarChar
										when 167 then 0 -- varChar
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%name' then 0 
										when c.Name like '%name%' then 1 
										else 2 
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 2 
						and	t < 2
				),

				layoutCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 34 then 0 -- image
										when 19 then 1 -- varBinary
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%layout' then 0 
										when c.Name like '%layout%' then 1 
										else 2 
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where t < 2
				),

				parentCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 36 then 0 -- unique identifier
										when 56 then 1 -- int
										when 52 then 3 -- smallint
										when 48 then 3 -- tinyint
										when 127 then 3 -- bigint
										else 4
									end
						from		sysColumns c
						where		c.id = t.id
							and		c.name like '%parent%'
						order by	3,2
					) a
					where t < 4
				),

				destCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 231 then 0 -- nVarChar
										when 167 then 0 -- varChar
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%dest%' then 0 
										when c.Name like '%output%' then 1 
										when c.Name like '%target%' then 2
										else 3
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 3
						and	t < 2
				),

				baseCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 231 then 0 -- nVarChar
										when 167 then 0 -- varChar
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%base%' then 0 
										when c.Name like '%table%' then 1 
										else 2
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 2
						and	t < 2
				),

				dllCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 231 then 0 -- nVarChar
										when 167 then 0 -- varChar
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%dll%' then 0 
										when c.Name like '%export%' and c.Name like '%type%' then 1 
										else 2
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 2
						and	t < 2
				),

				orderCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 56 then 0 -- int
										when 52 then 0 -- smallint
										when 48 then 0 -- tinyint
										when 127 then 0 -- bigint
										when 231 then 1 -- nVarChar
										when 167 then 1 -- varChar
										else 2
									end,
									n=case 
										when c.Name like '%order%' then 0 
										when c.Name like '%sequence%' then 1 
										when c.Name like '%no' then 2 
										else 3
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 3
						and	t < 2
				),

				exportCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 231 then 0 -- nVarChar
										when 167 then 0 -- varChar
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%export%' then 0 
										when c.Name like '%type%' then 1 
										when c.Name like '%output' then 2 
										else 3
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 3
						and	t < 2
				),

				dataCol=(
					Select		top 1 [name]
					from
					(
						Select		top 1 
									c.name,l=len(c.name),
									t=case c.xType 
										when 231 then 0 -- nVarChar
										when 167 then 0 -- varChar
										when 99 then 1 -- nText
										when 35 then 1 --Text
										else 2
									end,
									n=case 
										when c.Name like '%data%' then 0 
										when c.Name like '%spec%' then 1 
										when c.Name like '%source' then 2 
										when c.Name like '%query' then 3 
										when c.Name like '%select' then 4
										else 5
									end
						from		sysColumns c
						where		c.id = t.id
						order by	4,3,2
					) a
					where	n < 5
						and	t < 2
				)

	from		sysObjects t

	inner join	sysUsers u
		on		u.uId = t.uId

	where		t.xType in ('U','V') 
		and		t.name like '%report%'
		and		left(t.name, 1) <> '#'

) a
where		idCol is not null
	and		nameCol is not null
	and		layoutCol is not null

order by	3,2";

		        DataRowCollection colRdr = db.GetRows (s);
		        foreach (DataRow dr in colRdr)
		        {
		            if (IsReportsTable (db, dr))
		                return true;
		        }
                return false;
		    }

            /// <summary>
            /// Records the table as schema.table and every column role that is not DBNull; roles
            /// that are DBNull keep any earlier value. Returns true only when layout, id and name
            /// columns are all present, which the query above already requires of its rows.
            /// </summary>
            private bool IsReportsTable(fcSql db, DataRow dr)
            {
                string schema = dr["schema"].ToString();
                string table = dr["table"].ToString();
                this.ReportsTableName = string.Format(@"{0}.{1}",
                    DataControls.fcSql.SafeSqlName(schema), DataControls.fcSql.SafeSqlName(table));

				string colName;

				colName = "idCol";
				Object              idcol = dr[colName];
		        bool idColMissing       = idcol is DBNull;
				colName = "nameCol";
                Object              namecol = dr[colName];
                bool nameColMissing     = namecol is DBNull;
				colName = "layoutCol";
                Object              layoutcol = dr[colName];
                bool layoutColMissing   = layoutcol is DBNull;
				colName = "parentCol";
                Object              parentcol = dr[colName];
                bool parentColMissing   = parentcol is DBNull;
				colName = "destCol";
                Object              destcol = dr[colName];
                bool destColMissing     = destcol is DBNull;
				colName = "baseCol";
                Object              basecol = dr[colName];
                bool baseColMissing     = basecol is DBNull;
				colName = "dllCol";
                Object              dllcol = dr[colName];
                bool dllColMissing      = dllcol is DBNull;
				colName = "orderCol";
                Object              ordercol = dr[colName];
                bool orderColMissing    = ordercol is DBNull;
				colName = "exportCol";
                Object              exportcol = dr[colName];
                bool exportColMissing   = exportcol is DBNull;
				colName = "dataCol";
                Object              datacol = dr[colName];
                bool dataColMissing     = datacol is DBNull;

				if (!nameColMissing) DisplayNameColumn = namecol.ToString ();
				if (!idColMissing) IDColumn = idcol.ToString ();
				if (!parentColMissing) ParentColumn = parentcol.ToString ();
				if (!destColMissing) DestinationColumn = destcol.ToString ();
                if (!baseColMissing) BaseTableColumn = basecol.ToString();
           		if (!dllColMissing) DllTypeNameColumn = dllcol.ToString();
				if (!orderColMissing) OrderColumn = ordercol.ToString();
				if (!exportColMissing) ExportTypeColumn = exportcol.ToString();
                if (!dataColMissing) DataSpecColumn = datacol.ToString();
                if (!layoutColMissing) LayoutColumn = layoutcol.ToString();

				if (!layoutColMissing)
				{
					if (!idColMissing)
					{
						return !nameColMissing; 
					}
				}
				return false;
            }

		    private static void AddColumn(StringBuilder update, StringBuilder columns, StringBuilder values, string col, string param)
            {
                if (col == null) return;
                update.AppendFormat(@",{0}={1}
			", col, param);
                columns.Append(',');
                columns.Append(col);
                values.Append("," + param);
            }

		    private bool CreateReportsSaver(fcSql db)
		    {
                StringBuilder update = new StringBuilder();
                StringBuilder cols = new StringBuilder();
                StringBuilder vals = new StringBuilder();

		        AddColumn(update, cols, vals, DisplayNameColumn, "@displayName");
                AddColumn(update, cols, vals, ParentColumn, "@parentId");
                AddColumn(update, cols, vals, DestinationColumn, "@destination");
                AddColumn(update, cols, vals, BaseTableColumn, "@baseTable");
                AddColumn(update, cols, vals, DllTypeNameColumn, "@dllTypeName");
                AddColumn(update, cols, vals, OrderColumn, "@order");
                AddColumn(update, cols, vals, ExportTypeColumn, "@exportType");
                AddColumn(update, cols, vals, DataSpecColumn, "@dataSpec");
                AddColumn(update, cols, vals, CommentsColumn, "@comments");
                if (update.Length > 0)
                    update.Remove (0, 1);

                db.Safe = false;
				string createAlter = "Create";
		        foreach (DataRow r in db.GetRows (@"
Select		u.name as [schema], a.name as [procedure]
from		sysObjects a
inner join	sysUsers u
	on		u.uid = a.uid
where		xType='P' 
	and		a.name='SaveReport'
"))
				{
		            db.Safe = false;
		            String schema = DataControls.fcSql.SafeSqlName(r [0] as string);
		            String sproc = DataControls.fcSql.SafeSqlName(r [1] as string);
		            if (schema != db.UserName)
		            {
                        if (!db.Execute (string.Format ("Drop procedure {0}.{1}", schema, sproc)))
                        {
				            fcTracing.LogError(db.LastError);
                        }
                        break;
		            }
		            createAlter = "Alter";
		            break;
				}

				// ServerVersion is compared as text: a version string sorting before "10" gets
				// nText, any other gets nVarChar(max).
				string txtType =  db.Connection.ServerVersion.CompareTo("10") < 0 ? "nText" : "nVarChar(max)";
				// The procedure updates the row by ID, touching the layout only when @layout is
				// not null, and inserts a row when the update affected none. Layout is typed image
				// when the database name contains "sequel" and nText otherwise.
				string s = string.Format(@"
{0} procedure [{1}].SaveReport
(
	@id				uniqueIdentifier,
	@displayName	nVarChar(4000)='New Report',
	@parentId		uniqueIdentifier=null,
	@destination	nVarChar(4000)=null,
	@baseTable		nVarChar(4000)='Reports',
	@layout			{2}=null,
	@order			int=0,
	@exportType		int=1,
	@dllTypeName	nVarChar(4000)=null,
	@dataSpec		{3}=null,
	@comments		{3}=null
)
as

--	Try to update the existing report row
	If @layout is not null --	Update the layout only if passed in
		Update	{4} 
		set		{6} 
				,{9}=@layout
		where	{5}=@id
	else
		Update	{4} 
		set		{6} 
		where	{5}=@id

	If @@rowCount = 0	-- Try to insert a new report row
		If @layout is not null --	Update the layout only if passed in
			Insert	{4}({5} {7}, {9})
			values	(@id {8}, @layout)
		else
			Insert	{4}({5} {7})
			values	(@id {8})
", createAlter, db.SchemaName, (db.Database.ToLower().Contains("sequel") ? "image" : "nText"),
                txtType,
                this.ReportsTableName, this.IDColumn, update, cols, vals, this.LayoutColumn);

				// On success the procedure is recorded under the user-name schema.
				if (db.Execute (s))
				{
					ReportSaveProcedureName = string.Format ("{0}.{1}", fcSql.SafeSqlName(db.UserName), "SaveReport");
					return true;
				}
		        return false;
		    }

            /// <summary>
            /// Creates a Reports table with a fixed column set, attaches a description of the
            /// rExportType codes as an extended property on that column, and then runs
            /// FindReportsTable so the new columns are discovered like those of any existing table.
            /// A failing step returns false.
            /// </summary>
            private bool CreateReportsTable(fcSql db)
            {
                return db.Execute(@"
Set ansi_nulls on
Set quoted_identifier on
Set ansi_padding on
Create table Reports(
	rID					uniqueIdentifier	rowGuidCol  not null default (newid()),
	rDisplayName		nVarChar(100)		not null,
	rParentID			uniqueIdentifier	null,
	rDestination		nVarChar(max)		null,
	rBaseTable			nVarChar(255)		not null default ('Reports'),
	rLayout				image				null,
	rOrder				int 				not null default (0),
	rExportType			int 				not null default (1),
	rDllType			varChar(255)		null,
	rDataSource			nVarChar(max)		null,
    rComments			nVarChar(max)		null,

	constraint PK_Reports_rID primary key clustered 
	(
		rID asc
	)
)
Set ansi_padding off") &&
                       db.Execute(@"
sys.sp_addExtendedProperty @name=N'MS_Description', 
	@value=N'0 printer, 1 pdf, 2 excel, 3 html, 4 rtf, 5 txt, 6 tiff' , 
	@level0type=N'SCHEMA',
	@level0name=N'drabetro sequel',
	@level1type=N'TABLE',
	@level1name=N'Reports',
	@level2type=N'COLUMN',
	@level2name=N'rExportType'") &&
                       FindReportsTable(db);
            }
        }
        #endregion
    }
}
