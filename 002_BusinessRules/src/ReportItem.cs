/*
 * Loads, deletes and imports report definitions kept in the Reports and ReportCriteria tables, as
 * nodes of an fcReportNode tree. OnLoadRest picks or builds a DataAccess for whatever
 * DataConnector holds and passes it to Load. Load reads the report row and decodes its layout from
 * hex text or compressed bytes, or loads a precompiled report. When no data source is stored, Load
 * turns the criteria rows into field, sort and pivot lists. ImportReport reads a file: each
 * installable type in an assembly becomes a saved report, and any other file is stored whole as a
 * layout. Most methods catch exceptions and log them with DataAccess.WriteToErrorLog instead of
 * throwing.
 */
using System;
using System.Data;
using DataControls;
using SelveVik;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace BusinessRules
{
	/// <include file='FredComments.xml' path='Comments/Report/type[@name="ReportItem"]/*'/>
	public class ReportItem : fcReportNode
	{
        /// <summary>
        /// The Report class constructor sets the default report values.
        /// </summary>
        /// <include file='FredComments.xml' path='Comments/Report/type[@name="ReportItem"]/methods/method[@name="New"]/*'/>
		public ReportItem()
		{
			// A new item starts from the same defaults that Load falls back to when its row is
			// missing.
			Clear();
		}
		
		/// <summary>
		/// Resets the item to an unsaved state: default text, empty ID, and no destination, data
		/// spec or layout. The constructor calls it, and so does Load when no Reports row matches
		/// the ID.
		/// </summary>
		private void Clear()
		{
			try
			{
				this.Text = "New Report";
				ID = fcRowGuid.Empty;
				Destination = "";
				DataSpec = "";
				ReportLayout = null;
			}
			catch (Exception excep)
			{
				DataAccess.WriteToErrorLog(excep);
			}
		}

        /// <summary>
        /// Chooses a DataAccess from the runtime type of DataConnector. Because Load stores a
        /// non-null db back into DataConnector, the fcSql and fallback branches leave DataConnector
        /// set to the newly built DataAccess once the load has run.
        /// </summary>
        public override void OnLoadRest()
        {
            try
            {
                if (DataConnector is DataAccess)
                {
                    Load((DataAccess)DataConnector);
                }
                else if (DataConnector is fcSql)
                {
                    // An fcSql connector is cast to fcSqlConnectionString to get its connection
                    // string, so a connector that is not also that type fails the cast and is only
                    // logged.
                    DataAccess db = new DataAccess();
                    fcSql sc = (fcSql)DataConnector;
                    db.SqlConnection = ((fcSqlConnectionString)sc).ConnectionString;
                    Load(db);
                    db = null;
                }
                else
                {
                    DataAccess db = new DataAccess(true);
                    Load(db);
                    db = null;
                }
            }
            catch (Exception excep)
            {
                DataAccess.WriteToErrorLog(excep);
            }
        }

        /// <summary>
        /// Fills the item from its Reports row, found by ID. It must be called with ID already set.
        /// Any exception is logged and the fields set up to that point are kept, so a failure can
        /// leave the item partly loaded.
        /// </summary>
        public void Load(DataAccess db)
        {
            byte computedCriteria;
            string searchCriteria;
            fcSqlReportFilter cr;
            DataRow row;
            string FieldName, strFieldParts;
            string fieldListString = "";
            string[] parts;
            string[] pivotParts;
            string pivotString, sortString, enterCriteriaFieldName, criteriaString, userName, pivotField;
            byte[] bytes;
            string updateUserName;

            try
            {
                // With a null argument the current DataConnector is used. Otherwise the given db
                // becomes the connector, so later calls use the same connection.
                if (db == null)
                    db = (DataAccess)DataConnector;
                else
                    DataConnector = db;

                SqlConnection = db.GetConnectionString(15);

                // The schema owner for the Reports query depends on whether the database name
                // contains "sequel". The ReportCriteria and delete queries elsewhere always use
                // Declarations.sqlUpdateUserName.
                if (db.SqlDatabase.ToLower().Contains("sequel"))
                {
                    updateUserName = Declarations.sqlUpdateUserName;
                }
                else
                {
                    updateUserName = "dbo";
                }
                DataRow reportRow = db.GetDataRow("select * from [" + updateUserName + "].Reports where rID=" + DataAccess.SafeSqlValue(ID));
                // With no matching row, Clear resets the ID to empty as well, so the caller sees
                // an unsaved item instead of stale values.
                if (reportRow == null)
                {
                    Clear();
                    return;
                }
                
                // The display name is copied only when Text is empty. Any text already set is left
                // as it is.
                if (this.Text.Length == 0)
                {
                    this.Text = Conversions.ToString(reportRow["rDisplayName"]);
                }

                // Parent and order are filled only when no parent is set yet, so a parent assigned
                // by the caller beforehand, as ImportReport does, is kept. A missing rOrder column
                // gives order 0.
                if (ParentID == null || ParentID.isEmpty)
                {
                    if (Information.IsDBNull(reportRow["rParentID"]))
                    {
                        ParentID = fcRowGuid.Empty;
                    }
                    else
                    {
                        ParentID = new fcRowGuid(reportRow["rParentID"]);
                    }
                    if (reportRow.Table.Columns.Contains("rOrder"))
                    {
                        Order = Conversions.ToInteger(reportRow["rOrder"]);
                    }
                    else
                    {
                        Order = 0;
                    }
                }
                
                // Whether the rDllType column exists decides how the layout is read. If the column
                // exists and is null, the report has a layout in rLayout. If it holds a value,
                // rLayout holds a compressed precompiled assembly. Without the column, the layout
                // is hex text in rReportLayout.
                if (reportRow.Table.Columns.Contains("rDllType"))
                {
                    if (reportRow.IsNull("rDllType"))
                    {
                        DllTypeName = null;
                        // Outside "sequel" databases the layout is stored as its "0x..." text.
                        object stored = reportRow["rLayout"];
                        if (stored is byte[] text && text.Length > 1 && text[0] == '0' && text[1] == 'x')
                            stored = System.Text.Encoding.ASCII.GetString(text);
                        // A string layout has its two-character "0x" prefix dropped before hex
                        // decoding. Any other value is passed to DataAccess.Decompress.
                        ReportLayout = stored is string ? HexToByteArray(((string)stored).Substring(2)) : (byte[])DataAccess.Decompress(stored);
                    }
                    else
                    {
                        DllTypeName = Conversions.ToString(reportRow["rDllType"]);
                        bytes = (byte[])reportRow["rLayout"];
                        DllImage = (byte[])DataAccess.Decompress(bytes);
                        // The decompressed assembly bytes must be in DllImage before
                        // CreatePrecompiledReport runs.
                        CreatePrecompiledReport();
                    }
                }
                else
                {
                    ReportLayout = HexToByteArray(Conversions.ToString(reportRow["rReportLayout"]).Substring((int)2));
                }
                if (reportRow.Table.Columns.Contains("rDestination") && !Information.IsDBNull(reportRow["rDestination"]))
                {
                    Destination = Conversions.ToString(reportRow["rDestination"]);
                }
                // An empty destination is stored as null, so after a load both a missing column
                // and an empty value look the same.
                if (Destination != null && Destination.Length == 0)
                {
                    Destination = null;
                }
                BaseTable = Conversions.ToString(reportRow["rBaseTable"]);

                if (reportRow.Table.Columns.Contains("rExportType"))
                {
                    ExportType = Conversions.ToInteger(reportRow["rExportType"]);
                }
                else
                {
                    ExportType = 0;
                }

                // Data source details are read only for "sequel" databases or when rDataSource
                // holds a value. A stored data source is used as is. Otherwise one is built from
                // the criteria rows.
                if (db.SqlDatabase.ToLower().Contains("sequel") || (reportRow.Table.Columns.Contains("rDataSource") && !Information.IsDBNull(reportRow["rDataSource"])))
                {
                        if (reportRow.Table.Columns.Contains("rDataSource") && (!Information.IsDBNull(reportRow["rDataSource"])))
                        {
                            searchCriteria = Conversions.ToString(reportRow["rDataSource"]);
                            // Underscores are replaced with "·" only when the first underscore
                            // comes after the first colon. For example "t:a_b" has underscore at 3
                            // and colon at 1, so it becomes "t:a·b". With no underscore, IndexOf
                            // gives -1 and nothing changes. With an underscore but no colon, the
                            // colon index is -1, so the underscores are replaced.
                            if (searchCriteria.IndexOf("_") > searchCriteria.IndexOf(":"))
                            {
                                searchCriteria = searchCriteria.Replace("_", "·");
                            }
                            DataSpec = searchCriteria;
                        }
                        else
                        {

                            DataSpec = "";
                            fieldListString = "";
                            computedCriteria = (byte)0;
                            searchCriteria = "";
                            enterCriteriaFieldName = "";
                            sortString = "";
                            // Criteria rows are read in rcOrder, which sets the order of the
                            // field, sort and pivot lists built below. Each list gets a leading
                            // comma per entry, and that comma is removed afterwards.
                            foreach (DataRow criterionRow in db.GetDataTable("select * from [" + Declarations.sqlUpdateUserName + "].ReportCriteria where rcReportID=" + this.ID.ToString() + " order by rcOrder").Rows)
                            {
                                row = criterionRow;
                                FieldName = Conversions.ToString(row["rcField"]);
                                parts = FieldName.Split('.');
                                // The index is the last element, so strFieldParts is the final
                                // dotted segment. For example "Orders.Customer.Name" gives "Name".
                                strFieldParts = parts[(int)System.Math.Round((double)parts.Length - 1)];
                                fieldListString = fieldListString + "," + FieldName;
                                if (!Information.IsDBNull(row["rcCriteria"]))
                                {
                                    userName = Conversions.ToString(row["rcCriteria"]);
                                    if (userName.Length > 0)
                                    {
                                        // Placeholders are replaced from most specific to least.
                                        // "[¿]" and ".¿" take the last segment, and then a bare
                                        // "¿" takes the full field name with dots turned into
                                        // underscores. For field "Orders.Total", "¿ > 5" becomes
                                        // "Orders_Total > 5". Doing the bare replacement first
                                        // would consume the other two forms.
                                        userName = userName.Replace("[¿]", strFieldParts);
                                        userName = userName.Replace(".¿", "." + strFieldParts);
                                        userName = userName.Replace("¿", FieldName.Replace(".", "_"));
                                        enterCriteriaFieldName = enterCriteriaFieldName + " AND " + userName;
                                    }
                                }
                                    // An rcSort of 1 adds the field ascending and 2 adds it with
                                    // DESC. Any other value leaves the field out of the sort.
                                    computedCriteria = Conversions.ToByte(row["rcSort"]);
                                    switch (computedCriteria)
                                    {
                                        case (byte)1:
                                            sortString = sortString + "," + FieldName;
                                            break;
                                        case (byte)2:
                                            sortString = sortString + "," + FieldName + " DESC";
                                            break;
                                    }
                                    pivotString = Conversions.ToString(row["rcPivot"]);
                                    if (pivotString.Length > 0)
                                    {
                                        // Each comma-separated pivot entry wraps the field's last
                                        // segment. For "SUM,AVG" on field "Orders.Total" this
                                        // appends ",SUM(Total),AVG(Total)". The searchCriteria
                                        // variable is reused here to hold the pivot clause.
                                        pivotParts = pivotString.Split(',');
                                        for (int s = 0; s < pivotParts.Length; s = s + 1)
                                        {
                                            pivotField = pivotParts[s];
                                            searchCriteria = searchCriteria + "," + pivotField + "(" + strFieldParts + ")";
                                        }
                                    }
                            }
                            cr = new fcSqlReportFilter();
                            // The filter is given this report's values through CopyTo before the
                            // three lists are set on it.
                            CopyTo(cr);
                    
                            if (fieldListString.Length > 0)
                            {
                                // Substring(1) removes the leading comma added with the first
                                // entry. For example ",A,B" becomes "A,B".
                                cr.FieldList = fieldListString.Substring((int)1);
                            }
                            if (sortString.Length > 0)
                            {
                                cr.SortClause = sortString.Substring((int)1);
                            }
                            if (searchCriteria.Length > 0)
                            {
                                cr.PivotClause = searchCriteria.Substring((int)1);
                            }
                            cr.ReportNode = null;
                            cr = null;
                        }
                }
            }
            catch(Exception Exception)
            {
                DataAccess.WriteToErrorLog(Exception);
            }
            finally
            {
                row = null;
                fieldListString = null;
                searchCriteria = null;
                enterCriteriaFieldName = null;
                sortString = null;
                FieldName = null;
                parts = null;
                strFieldParts = null;
                userName = null;
                computedCriteria = (byte)0;
                pivotString = null;
                pivotField = null;
                cr = null;
            }
        }
        
        /// <summary>
        /// Decodes two hex characters per byte. For example "0A10" has length 4, so the array has 2
        /// bytes and the loop runs i = 0..1, giving 10 and 16. The caller must already have removed
        /// any "0x" prefix.
        /// </summary>
        private byte[] HexToByteArray(string hex)
        {
            //Replaces the Hex string characters with their ascii alternatives. For example 0x41 would become 65.
            int strLen = hex.Length;
            byte[] arr = new byte[(int)(System.Math.Round((double)strLen / (double)2))];
            for (int i = 0; i <= (int)(System.Math.Round((double)strLen / (double)2 - (double)1)); i++)
            {
                arr[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return arr;
        }

        /// <summary>
        /// Removes one level of children as well as the report itself. Children of those children
        /// are not matched by the rParentID subqueries.
        /// </summary>
        public void DeleteReport(DataAccess oDB)
        {
            //Deletes the specified report, its child reports and their criteria from the Reports and ReportCriteria tables.
			try
			{
                // An item with an empty ID has never been saved, so nothing is deleted.
                if (!fcRowGuid.Empty.Equals(ID))
                {
                    // Child criteria have to go first. Their subquery finds child IDs in Reports,
                    // and those rows would be gone once the next statement ran.
                    oDB.ExecSQL("DELETE [" + Declarations.sqlUpdateUserName + "].ReportCriteria WHERE rcReportID IN (SELECT rID FROM [" + Declarations.sqlUpdateUserName + "].Reports WHERE rParentID = " + ID.ToString() + ")");
                    oDB.ExecSQL("DELETE [" + Declarations.sqlUpdateUserName + "].Reports WHERE rID IN (SELECT rID FROM [" + Declarations.sqlUpdateUserName + "].Reports WHERE rParentID = " + ID.ToString() + ")");
                    oDB.ExecSQL("DELETE [" + Declarations.sqlUpdateUserName + "].ReportCriteria WHERE rcReportID=" + ID.ToString());
                    oDB.ExecSQL("DELETE [" + Declarations.sqlUpdateUserName + "].Reports WHERE rID=" + ID.ToString());
                    // Resetting the ID makes a second call do nothing.
                    ID = fcRowGuid.Empty;
                }
			}
			catch (Exception excep)
			{
				DataAccess.WriteToErrorLog(excep);
			}
		}
		
		/// <summary>
		/// Factory used by the base tree to create child nodes. Each child shares this item's
		/// DataConnector. On failure null is returned after logging.
		/// </summary>
		protected override fcReportNode NewNode()
		{
            fcReportNode b;
            ReportItem ri;
			try
			{
                ri = new ReportItem();
                ri.DataConnector = DataConnector;
                b =  ri;
			}
			catch (Exception excep)
			{
				DataAccess.WriteToErrorLog(excep);
                b = null;
			}
            return b;
		}
		
		public static ReportItem ImportReport(string filename, DataAccess oDB, ReportItem parentReport)
		{
			// The file is opened read-only. The stream overload closes it after reading.
			System.IO.Stream fileStream = System.IO.File.Open(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            return ImportReport(fileStream, filename, oDB, parentReport);
		}
		
		/// <summary>
		/// Returns the report created, which is the last one when an assembly has several
		/// installable types. Returns null when no type qualifies, when a save of an assembly
		/// report fails, or on any exception.
		/// </summary>
		public static ReportItem ImportReport(System.IO.Stream fileStream, string filename, DataAccess oDB, ReportItem parentReport)
		{
			byte[] filecontent;
			int cnt;
			System.IO.MemoryStream MStream;
			System.IO.FileStream fs;
            ReportItem item = null;
            DataRow row;
            System.Reflection.Assembly reportAssembly;
            Type currentType;
            System.Reflection.MethodInfo initializeMethod, installMethod, currentMethod;
            System.Reflection.ParameterInfo[] parameterList;
            System.Collections.ArrayList objs;
            object initializer, installer;
			
			try
			{
				MStream = new System.IO.MemoryStream();
                // The stream must be a FileStream. Any other stream fails this cast, which is
                // logged, and null is returned.
                fs = (System.IO.FileStream)fileStream;
				filecontent = new byte[checked((int)(fs.Length + 1))];
				cnt = fs.Read(filecontent, 0, (int)fs.Length);
				MStream.Write(filecontent, 0, cnt);
				fs.Close();
				// ToArray returns exactly the cnt bytes written, not the larger buffer.
				filecontent = MStream.ToArray();
                // The first two bytes, 77 and 90, decide between loading the file as an assembly
                // and storing it as a layout.
                if ((filecontent[0] == 77) & (filecontent[1] == 90)) //It is a dll
                {
                    reportAssembly = System.Reflection.Assembly.Load(filecontent);
                    objs = new System.Collections.ArrayList();

                    Type[] types = reportAssembly.GetTypes();
                    // Every type in the assembly is checked, and each type with public methods
                    // named install and initialize, in any letter case, becomes its own saved
                    // report.
                    foreach (Type currentType_loopVariable in types)
                    {
                        currentType = currentType_loopVariable;
                        initializeMethod = null;
                        installMethod = null;
                        
                        System.Reflection.MethodInfo[] methods = currentType.GetMethods();
                        foreach (System.Reflection.MethodInfo currentMethod_loopVariable in methods)
                        {
                            currentMethod = currentMethod_loopVariable;
                            //...one of its methods must be Install & Initialize
                            switch (currentMethod.Name.ToLower())
                            {
                                case "install":
                                    installMethod = currentMethod;
                                    break;
                                case "initialize":
                                    initializeMethod = currentMethod;
                                    break;
                            }
                        }

                        if ((initializeMethod != null) & (installMethod != null))
                        {
                            item = new ReportItem();
                            item.LoadAll();
                            item.DataConnector = oDB;
                            item.SqlConnection = oDB.GetConnectionString(15);
                            // The type name with underscores turned into spaces becomes the
                            // display name. For example "Sales_By_Region" becomes "Sales By
                            // Region".
                            item.Text = currentType.Name.Replace("_", " ");
                            item.DllTypeName = currentType.Name;
                            item.DllImage = filecontent;
                                
                            if (parentReport == null)
                            {
                                // The query returns two columns. Column 0 is the ID of any report
                                // that already has this display name. Column 1 is the highest
                                // order, either across all reports or only among the parent's
                                // children.
                                string sql = string.Format("Select   (select rID from [{0}].reports where rDisplayName={1}),          (select max(rOrder) from [{0}].reports)", Declarations.sqlUpdateUserName, DataAccess.SafeSqlValue(item.Text));
                                row = oDB.GetDataRow(sql);
                            }
                            else
                            {
                                string sql = string.Format("Select   (select rID from [{0}].reports where rDisplayName={1}),          (select max(rOrder) from [{0}].reports where rParentID={2})", Declarations.sqlUpdateUserName, DataAccess.SafeSqlValue(item.Text), parentReport.ID);
                                // The parent is set before Load runs later, so Load keeps it
                                // instead of reading rParentID.
                                item.ParentID = (fcRowGuid)parentReport.ID;
                                row = oDB.GetDataRow(sql);
                            }


                            // The new report goes after the last one. A maximum order of 4 gives
                            // 5, and no existing rows gives 1.
                            if (Information.IsDBNull(row[1]))
                            {
                                item.Order = 1;
                            }
                            else
                            {
                                item.Order = Conversions.ToInteger(Operators.AddObject(1, row[1]));
                            }

                            // A clashing display name gets the current date and time appended, in
                            // dd/MM/yyyy HH:mm format.
                            if (!Information.IsDBNull(row[0]))
                            {
                                item.Text = item.Text + " " + DateAndTime.Now.ToString("dd/MM/yyyy HH:mm");
                            }

                            if (!item.Save())
                            {
                              return null;
                            }
                            // The assembly is registered under the report's ID only after a
                            // successful save.
                            fcReportNode.ReportDLLs.Add(item.ID, reportAssembly);

                            //Creates the instance of the class used to get the reportform instance.
                            parameterList = installMethod.GetParameters();
                            // The argument array is padded with nulls to the install method's
                            // parameter count, so the invoke gets the right number of arguments.
                            while (objs.Count < parameterList.Length)
                            {
                                objs.Add(null);
                            }
                            if (parameterList.Length > 0)
                            {
                                // The first parameter's type must have a constructor taking one
                                // string. It is built with the report's connection string. If no
                                // such constructor exists, the null result throws and the
                                // exception is logged.
                                Type parameterType = parameterList[0].ParameterType;
                                System.Reflection.ConstructorInfo con = parameterType.GetConstructor(new Type[] { typeof(string) });
                                object connection = con.Invoke(new object[] { item.SqlConnection });
                                objs[0] = connection;
                            }
                            initializer = reportAssembly.CreateInstance(currentType.FullName);
                            if (initializer != null)
                            {
                                fcRowGuid reportID = (fcRowGuid)item.ID;
                                if (objs.Count > 1)
                                {
                                    // The second argument, when present, is the saved report's
                                    // Guid.
                                    objs[1] = reportID.Guid;
                                }
                                object reportPrestentationLayer = installMethod.Invoke(initializer, objs.ToArray());
                                // A null result from install counts as success, and the item is
                                // added under the parent. Any other result is shown to the user in
                                // a message box.
                                if (reportPrestentationLayer == null)
                                {
                                    if ((parentReport != null))
                                    {
                                        parentReport.Nodes.Add(item);
                                    }
                                }
                                else
                                {
                                    Interaction.MsgBox(reportPrestentationLayer, MsgBoxStyle.OkOnly, null);
                                }
                                initializer = null;
                            }
                            // Reloads the saved row through Load. Text and ParentID are already
                            // set, so Load keeps them.
                            item.Load(oDB);
                        }
                    }
                }
                else
                {
                    item = new ReportItem();
                    item.LoadAll();
                    item.DataConnector = oDB;
                    // A layout file is named after its file name without extension, and its order
                    // and name clash are handled the same way as for an assembly.
                    item.Text = System.IO.Path.GetFileNameWithoutExtension(filename);
                    
                    if (parentReport == null)
                    {
                        string sql = string.Format("Select   (select rID from [{0}].reports where rDisplayName={1}),          (select max(rOrder) from [{0}].reports)", Declarations.sqlUpdateUserName, DataAccess.SafeSqlValue(item.Text));
                        row = oDB.GetDataRow(sql);
                    }
                    else
                    {
                        string sql = string.Format("Select   (select rID from [{0}].reports where rDisplayName={1}),          (select max(rOrder) from [{0}].reports where rParentID={2})", Declarations.sqlUpdateUserName, DataAccess.SafeSqlValue(item.Text), parentReport.ID);
                        item.ParentID = (fcRowGuid)parentReport.ID;
                        row = oDB.GetDataRow(sql);
                    }


                    if (Information.IsDBNull(row[1]))
                    {
                        item.Order = 1;
                    }
                    else
                    {
                        item.Order = Conversions.ToInteger(Operators.AddObject(1, row[1]));
                    }
                    
                    if (!Information.IsDBNull(row[0]))
                    {
                        item.Text = item.Text + " " + DateAndTime.Now.ToString("dd/MM/yyyy HH:mm");
                    }

                    item.BaseTable = null;
                    // The whole file is stored as the layout, with no base table.
                    item.ReportLayout = filecontent;
                    item.Save();
                    //Store the report presentation information.
                }
                return item;
			}
			catch (Exception excep)
			{
				// Failures are logged and reported to the caller only as a null result.
				DataAccess.WriteToErrorLog(excep);
                return null;
			}
			finally
			{
                MStream = null;
                fs = null;
                filecontent = null;
                cnt = 0;
                // Setting item to null here does not change the value already returned.
                item = null;
                row = null;
                reportAssembly = null;
                currentType = null;
                installMethod = null;
                initializeMethod = null;
                currentMethod = null;
                installer = null;
                initializer = null;
                parameterList = null;
                objs = null;
			}
			
		}
	}
}
