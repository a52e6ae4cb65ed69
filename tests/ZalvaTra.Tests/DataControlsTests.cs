/*
 * Tests DataControls helpers that need neither a database nor a window: connection strings, SQL
 * names and literals, string compression, cashflow maths and its yearly table, per-value
 * statistics on a DataTable, Spreadsheet XML output, select-column filters, date-based codes,
 * licence checks and the trace log. Each test builds its own inputs; only the static trace log is
 * shared, and that test clears it before and after.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using DataControls;
using DataControls.Finance;
using Xunit;

namespace ZalvaTra.Tests
{
    /// <summary>
    /// The DataControls jobs that run without a database and without a window.
    /// </summary>
    public class DataControlsTests
    {
        [Fact]
        public void ConnectionStringParsesAndTakesCommandLineValues()
        {
            // In the verbatim string the password is quoted, so its semicolon stays in the value
            // and its doubled quote reads back as one quote. The Data Source yields server db1
            // without the tcp: prefix, port 1500 and instance sql.
            var cs = new fcSqlConnectionString(@"Data Source=tcp:db1,1500\sql;Initial Catalog=Sales;User ID=rep;Password=""a;b""""c""");
            Assert.Equal("db1", cs.Server);
            Assert.Equal(1500, cs.Port);
            Assert.Equal("sql", cs.Instance);
            Assert.Equal("Sales", cs.Database);
            Assert.Equal("a;b\"c", cs.Password);

            // Each entry is applied as key=value over the parsed values. The password keeps
            // everything after its first equals sign, and Server replaces both host and port. The
            // entry without an equals sign does not stop the later entries from being read.
            cs.ProcessParameters(new[] { "Database=Stock", "Server=127.0.0.1,1435", "ignored", "Password=a;b\"c=d", "Connect Timeout=0" });
            Assert.Equal("Stock", cs.Database);
            Assert.Equal(1435, cs.Port);
            Assert.Equal("a;b\"c=d", cs.Password);

            // Reparsing the rebuilt ConnectionString shows that host, database, user, the awkward
            // password and a zero timeout all survive the round trip.
            var copy = new fcSqlConnectionString(cs.ConnectionString);
            Assert.Equal("127.0.0.1", copy.Server);
            Assert.Equal("Stock", copy.Database);
            Assert.Equal("rep", copy.UserName);
            Assert.Equal("a;b\"c=d", copy.Password);
            Assert.Equal(0, copy.ConnectTimeoutSeconds);

            // The instance comes before the port.
            var named = new fcSqlConnectionString(@"Data Source=db1\sql,1500");
            Assert.Equal("sql", named.Instance);
            // Changing only the port rebuilds Address as server, backslash, instance, comma, port.
            named.Port = 1501;
            Assert.Equal(@"db1\sql,1501", named.Address);

            // Spaces around the separators, and yes, no or sspi for a flag, are read too.
            var spaced = new fcSqlConnectionString("Data Source = db2; Initial Catalog = Shop; Trusted_Connection = sspi; Pooling = no");
            Assert.Equal("db2", spaced.Server);
            Assert.Equal("Shop", spaced.Database);
            Assert.True(spaced.TrustedConnection);
            Assert.False(spaced.Pooling);
        }

        [Fact]
        public void SqlNamesAndLiterals()
        {
            // Plain identifiers pass through unchanged, a name with a space is bracketed, and the
            // two-part form brackets only the part that needs it. A name that already holds
            // brackets is double-quoted instead.
            Assert.Equal("Orders", fcSql.SafeSqlName("Orders"));
            Assert.Equal("[Order Lines]", fcSql.SafeSqlName("Order Lines"));
            Assert.Equal("dbo.[Order Lines]", fcSql.SafeSqlName("dbo", "Order Lines"));
            Assert.Equal("\"[x]\"", fcSql.SafeSqlName("[x]"));

            // Dates go through convert with style 111. Bytes become a 0x hex literal, so 1 and 171
            // give 01 and AB. Strings are single-quoted with inner quotes doubled.
            Assert.Equal("convert(dateTime, '2020/01/02 03:04:05', 111)", fcSql.ToString(new DateTime(2020, 1, 2, 3, 4, 5)));
            Assert.Equal("0x01AB", fcSql.ToString(new byte[] { 1, 171 }));
            Assert.Equal("'it''s'", fcSql.ToString("it's"));
            Guid g = Guid.NewGuid();
            // A row guid prints as a quoted literal, and the empty one prints as default. A guid
            // parsed from text equals one built from the boxed Guid, and DBNull gives an empty
            // guid.
            Assert.Equal("'" + g + "'", fcSql.ToString(new fcRowGuid(g)));
            Assert.Equal("default", fcSql.ToString(fcRowGuid.Empty));
            Assert.True(new fcRowGuid(g.ToString()) == new fcRowGuid((object)g));
            Assert.True(new fcRowGuid(DBNull.Value).isEmpty);
        }

        [Fact]
        public void CompressedTextComesBack()
        {
            // 200 copies of one short element, with a non-ASCII pound sign that must survive
            // encoding, make text that compresses well.
            string text = string.Concat(System.Linq.Enumerable.Repeat("<Report name=\"Sales £\"/>", 200));
            byte[] small = fcSql.CompressString(text);
            // Compressed output starts with the byte 'B' and must take under a quarter of the
            // character count.
            Assert.Equal((byte)'B', small[0]);
            Assert.True(small.Length < text.Length / 4);
            Assert.Equal(text, fcSql.DecompressString(small));
            // Text that does not shrink is kept as it is, and still reads back.
            Assert.Equal("ab", fcSql.DecompressString(fcSql.CompressString("ab")));
        }

        [Fact]
        public void CashflowMoneyMaths()
        {
            // The two flows are a year apart. At 10% the -100 outlay grows to -110 and cancels the
            // 110, so FV and PV are both zero; at 0% FV is the plain sum, 10.
            var cf = new Cashflow();
            cf.Add(-100, new DateTime(2020, 1, 1));
            cf.Add(110, new DateTime(2021, 1, 1));
            Assert.Equal(0, cf.FV(0.10), 6);
            Assert.Equal(0, cf.PV(0.10), 6);
            Assert.Equal(10, cf.FV(0), 6);
            // The internal rate of return is the rate of the negated flows.
            cf.Negate();
            Assert.InRange(cf.Rate(0), 0.095, 0.105);

            // Both flows and their dates must survive Serialize and Deserialize, which is checked
            // by the two copies having the same present value at 5%.
            var stream = new MemoryStream();
            cf.Serialize(stream);
            stream.Position = 0;
            var copy = Cashflow.Deserialize(stream);
            Assert.Equal(2, copy.Count);
            Assert.Equal(cf.PV(0.05), copy.PV(0.05), 9);
        }

        [Fact]
        public void LongTermCashflowWritesEveryYear()
        {
            // MasterData holds one appraisal with an opening loan of 1000 and every other figure
            // at 0.0 rather than DBNull. appCashflowData gives it revenue of 1200 in years 1 and
            // 2. The computed years land in a DetailData table of the same DataSet.
            var data = new System.Data.DataSet();
            var master = data.Tables.Add("MasterData");
            master.Columns.Add("AppraisalID", typeof(Guid));
            master.Columns.Add("DateIntoMgmt", typeof(DateTime));
            foreach (string name in "OpeningLoan ResidualCapValue rentUnits interRentedUnits kWInterRentedUnits outrightSaleUnits nBHomebuyUnits kWNBHomebuyUnits comRentedUnits comSalesUnits otherUnits totalNoUnits acquisition works devInterest devFees totalCapEx grant otherCapReceipts totalCapInc".Split(' '))
                master.Columns.Add(name, typeof(double)).DefaultValue = 0.0;
            Guid id = Guid.NewGuid();
            var unit = master.NewRow();
            unit["AppraisalID"] = id;
            unit["DateIntoMgmt"] = new DateTime(2020, 3, 15);
            unit["OpeningLoan"] = 1000.0;
            master.Rows.Add(unit);
            var flows = data.Tables.Add("appCashflowData");
            flows.Columns.Add("AppraisalID", typeof(Guid));
            flows.Columns.Add("YearNo", typeof(int));
            flows.Columns.Add("CapitalIncome", typeof(double));
            flows.Columns.Add("RevenueIncome", typeof(double));
            flows.Rows.Add(id, 1, 0.0, 1200.0);
            flows.Rows.Add(id, 2, 0.0, 1200.0);

            // Years end in March; the last rent falls on the second year-end, and that year is
            // written too.
            Cashflow.ComputeLongTermCashflow(data, 5, 1, 5, 2, 5, 2, 0.05, false, 0, 0, 3);
            var years = data.Tables["DetailData"].Rows;
            Assert.Equal(2, years.Count);
            Assert.Equal(new DateTime(2022, 3, 31), years[1]["YearEnd"]);
        }

        [Fact]
        public void StatisticsCountAddedRowsAndUndoRejectedChanges()
        {
            var table = new System.Data.DataTable();
            table.Columns.Add("Fruit");
            table.Rows.Add("Apple");
            table.AcceptChanges();
            // The counts table follows the rows as they change. Adding Pear and changing Apple to
            // Pear give Pear a count of 2 and remove Apple's entry.
            var stats = new fcStats(table);
            var counts = stats["Fruit"];
            var pear = table.NewRow();
            pear["Fruit"] = "Pear";
            table.Rows.Add(pear);
            table.Rows[0]["Fruit"] = "Pear";
            Assert.Equal(2, (int)counts.Select("Value = 'Pear'")[0]["Count"]);
            Assert.Empty(counts.Select("Value = 'Apple'"));
            // A row that is never added is not counted.
            table.NewRow()["Fruit"] = "Kiwi";
            Assert.Empty(counts.Select("Value = 'Kiwi'"));

            // Rejecting puts Apple back and drops the added row.
            table.RejectChanges();
            Assert.Equal(1, (int)counts.Select("Value = 'Apple'")[0]["Count"]);
            Assert.Empty(counts.Select("Value = 'Pear'"));
        }

        [Fact]
        public void ExcelWorkbookWritesSpreadsheetXml()
        {
            // Ampersands and angle brackets in the author and in a cell must be escaped in the
            // saved XML. Loading it with XmlDocument shows it is well formed, and InnerText gives
            // the original text back.
            var book = new ExcelWorkbook { Author = "R&D" };
            var sheet = book.Sheets.Add();
            sheet.Cells(2, 3).Value = "Fish & Chips <b>";
            // AB is column 28 (A=1, B=2, 1×26+2), which also sets ExpandedColumnCount.
            sheet["AB7"].Value = "AB7";
            var style = new ExcelStyle();
            style.Alignment.Horizontal = ExcelHorizontalAlignment.Right;
            sheet["A1"].Style = style;

            var stream = new MemoryStream();
            book.Save(stream);
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(stream.ToArray()));
            var ns = new System.Xml.XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            Assert.Equal("Sheet1", doc.SelectSingleNode("//ss:Worksheet/@ss:Name", ns).Value);
            Assert.Equal("Fish & Chips <b>", doc.SelectSingleNode("//ss:Row[@ss:Index='2']/ss:Cell/ss:Data", ns).InnerText);
            Assert.Equal("28", doc.SelectSingleNode("//ss:Table/@ss:ExpandedColumnCount", ns).Value);
            Assert.Equal("AB7", doc.SelectSingleNode("//ss:Row[@ss:Index='7']/ss:Cell[@ss:Index='28']/ss:Data", ns).InnerText);
            // Only the style given to A1 has right alignment; the Default style has none.
            Assert.Equal("Right", doc.SelectSingleNode("//ss:Style[@ss:ID='" + style.ID + "']/ss:Alignment/@ss:Horizontal", ns).Value);
            Assert.Null(doc.SelectSingleNode("//ss:Style[@ss:ID='Default']/ss:Alignment/@ss:Horizontal", ns));

            // With both flags false, column 26 is Z and 27 rolls over to AA. With both true, the
            // name is the sheet-qualified R1C1 form.
            Assert.Equal("C2", sheet.Cells(2, 3).Name(false, false));
            Assert.Equal("Z1", sheet.Cells(1, 26).Name(false, false));
            Assert.Equal("AA1", sheet.Cells(1, 27).Name(false, false));
            Assert.Equal("Sheet1!R7C28", sheet["AB7"].Name(true, true));
            Assert.Equal("AB7", sheet["AB7"].Name(false, false));
        }

        [Fact]
        public void SelectColumnLimitsTakeBools()
        {
            var column = new System.Data.DataTable().Columns.Add("Active", typeof(bool));
            // A select column over a bool column, with true among its constructor arguments,
            // passes true and refuses false.
            var select = new fcSelectColumn(null, column, "Active", null, null, true, null);
            Assert.True(select.ApplyFilter(true));
            Assert.False(select.ApplyFilter(false));
        }

        [Fact]
        public void ReproducableCodesFollowTheDate()
        {
            var day = new DateTime(2026, 12, 13);
            // A code depends only on the day and the length, and IsReproducable accepts a fresh
            // six-character code.
            string code = fcCodes.Reproducable(day, 8);
            Assert.Equal(8, code.Length);
            Assert.Equal(code, fcCodes.Reproducable(day, 8));
            Assert.NotEqual(code, fcCodes.Reproducable(day.AddDays(1), 8));
            Assert.True(fcCodes.IsReproducable(fcCodes.Reproducable(DateTime.Now, 6)));
        }

        [Fact]
        public void ForgedLicenceIsRefused()
        {
            // A signature that the licence key did not make, over a licence that claims much.
            var xml = new MemoryStream();
            // Gzips 128 zero bytes followed by the serialized licence XML, then base64-encodes the
            // result; the licence claims 1000 users and no expiry.
            new System.Xml.Serialization.XmlSerializer(typeof(DRABETROCoreLicence)).Serialize(xml,
                new DRABETROCoreLicence { Organisation = "Forger", FullUsers = 1000, Expires = false });
            var blob = new MemoryStream();
            using (var zip = new GZipStream(blob, CompressionMode.Compress))
            {
                zip.Write(new byte[128], 0, 128);
                xml.WriteTo(zip);
            }
            string forged = Convert.ToBase64String(blob.ToArray());

            // Both licence kinds refuse the text, and the core licence leaves its reason in the
            // static Verifiable.LastError.
            Assert.Null(DRABETROCoreLicence.FromString(forged));
            Assert.Equal("Certificate is not authentic", Verifiable.LastError);
            Assert.Null(DRABETROCustomerLicence.FromString(forged));
        }

        [Fact]
        public void TracingLogsErrorsAndSkipsInformationAtRelease()
        {
            // The log is static, so it is cleared first and again in finally, which keeps these
            // entries from other tests.
            fcTracing.Clear();
            try
            {
                fcTracing.Level = fcTracing.LoggingLevel.Release;
                fcTracing.LogInformation("step {0}", "one");
                // At Release level the error is kept with its inner exception's message on an
                // indented line, and the information message is dropped.
                fcTracing.LogError(new InvalidOperationException("disk full", new IOException("inner cause")));
                Assert.True(fcTracing.HasErrors);
                Assert.Contains("disk full", fcTracing.LogText);
                Assert.Contains("    inner cause", fcTracing.LogText);
                Assert.DoesNotContain("step one", fcTracing.LogText);

                fcTracing.Level = fcTracing.LoggingLevel.Info;
                fcTracing.LogInformation("step {0}", "two");
                Assert.Contains("step two", fcTracing.LogText);
            }
            finally
            {
                fcTracing.Clear();
            }
        }
    }
}
