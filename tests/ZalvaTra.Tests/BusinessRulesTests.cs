/*
 * Exercises the BusinessRules DataAccess helpers through xUnit facts: SQL literal formatting,
 * compression round trips, persisted settings and connection strings. Each fact stands alone; the
 * only state they share is the thread culture, which one fact changes and restores, and the
 * settings stores written and read back.
 */
using System;
using System.Text;
using BusinessRules;
using Xunit;

namespace ZalvaTra.Tests
{
    public class BusinessRulesTests
    {
        [Fact]
        public void SqlLiteralsQuoteAndFormatValues()
        {
            // Quotes inside text are doubled and the whole value wrapped, so O'Neil becomes
            // 'O''Neil'; null becomes the bare word null and true becomes 1.
            Assert.Equal("'O''Neil'", DataAccess.SafeSqlValue("O'Neil"));
            Assert.Equal("null", DataAccess.SafeSqlValue(null));
            Assert.Equal("1", DataAccess.SafeSqlValue(true));
            Assert.Equal("42", DataAccess.SafeSqlValue(42));
            // SQL takes a point for the decimals, whatever the machine's culture.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes one and a half as 1,5, so getting a point back shows the
            // literal does not follow the current culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            // The finally block restores the culture even when an assertion fails, so later facts
            // do not run under German rules.
            try
            {
                Assert.Equal("1.5", DataAccess.SafeSqlValue(1.5));
                // Under this culture the filter text 1,5 is read as one and a half, yet the result
                // uses a point and seven decimals.
                Assert.Equal("1.5000000", SelveVik.fcSqlReportFilter.FormatFilterValue("1,5", typeof(double)));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            object day = new DateTime(2024, 5, 6);
            // A date alone gives year/month/day in quotes, while SafeSqlValue on a DateTime also
            // keeps hours, minutes and seconds.
            Assert.Equal("'2024/05/06'", DataAccess.SafeSqlDate(ref day));
            object time = new DateTime(2024, 5, 6, 7, 8, 9);
            Assert.Equal("'2024/05/06 07:08:09'", DataAccess.SafeSqlValue(time));
            Assert.Equal("0x0102", DataAccess.SafeSqlValue(new byte[] { 1, 2 }));
        }

        [Fact]
        public void LayoutsCompressAndDecompress()
        {
            string layout = new StringBuilder().Insert(0, "<Band Name=\"Detail\"/>", 200).ToString();
            byte[] small = DataAccess.CompressString(layout);
            Assert.True(small.Length < layout.Length);
            Assert.Equal(layout, DataAccess.DecompressString(small));
            Assert.Equal(Encoding.UTF8.GetBytes(layout), DataAccess.Decompress(DataAccess.Compress(Encoding.UTF8.GetBytes(layout))));
            // Data that does not shrink is kept as it is.
            Assert.Equal(new byte[] { 1, 2, 3 }, DataAccess.Compress(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void RegistryEntriesAndUserStoreRoundTrip()
        {
            // These calls write real settings under the Tests section; a key never written returns
            // the default given.
            DataAccess.SetRegEntry("Tests", "Colour", "Blue");
            Assert.Equal("Blue", DataAccess.GetRegEntry("Tests", "Colour", "None"));
            Assert.Equal("None", DataAccess.GetRegEntry("Tests", "Missing", "None"));

            DataAccess.SaveToUserStore("Tests", "Bounds", "1,2,3,4");
            Assert.Equal("1,2,3,4", DataAccess.GetFromUserStore("Tests", "Bounds", "none"));
        }

        [Fact]
        public void ConnectionStringsNameServerDatabaseAndLogin()
        {
            DataAccess db = new DataAccess();
            db.SqlServer = "127.0.0.1,14330";
            db.SqlDatabase = "Reports";
            db.UseSSPI = true;
            // With SSPI the string carries integrated security; without it, User ID and Password
            // take its place. GetConnectionString puts its argument, 7 here, as the final Connect
            // Timeout.
            Assert.StartsWith("Server=127.0.0.1,14330;Database=Reports;Integrated Security=SSPI;Connect Timeout=", db.ConnectionString());
            db.UseSSPI = false;
            db.UserName = "reporter";
            Assert.Contains(";User ID=reporter;Password=", db.ConnectionString());
            string fixedLogin = db.GetConnectionString(7);
            Assert.StartsWith("Server=127.0.0.1,14330;Database=Reports;User ID=", fixedLogin);
            Assert.EndsWith(";Connect Timeout=7", fixedLogin);
        }
    }
}
