using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.VisualBasic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using DataControls;

namespace BusinessRules
{
    public static class Declarations
    {
        public enum GpEditType               // Values to signal gp type edit
        {
            GpNew,
            GpSave,
            GpAmend,
            GpRemove
        }

        /// <summary>
        /// Numbered from 1, so a default-initialised value of 0 matches none of these results.
        /// </summary>
        public enum LogOnResult    // Values to signal result of select userid
        {
            FailedAuthentication = 1,
            Authenticated = 2,
            DRABETROAdmin = 3
        }

        public enum wdDurationType
        {
            wdDay,
            wdWeek,
            wdMonth,
            wdYear
        }

        public enum wdConnectionType
        {
            wdStart2Start,
            wdStart2End,
            wdEnd2Start,
            wdEnd2End
        }

        public enum TrafficStatus
        {
            AllOff,
            Green,
            Amber,
            Red
        }

        /// <summary>
        /// Numbered from 1; PROGRAM_TYPE holds 0 until it is assigned, which is none of these
        /// members.
        /// </summary>
        public enum ProgramType
        {
            ProfessionalCashflow = 1,
            ProfessionalWorkflow = 2,
            Enterprise = 3
        }        

        // Scheme Types
        public enum SchemeTypes
        {
            GeneralNeeds = 1,
            SharedOwnership = 2,
            SupportedHsg = 3,
            PrivateFinance = 4
        }

        public enum AppraisalImport
        {
            /// <summary>
            /// aiRetain is zero, so it sets no bit and cannot be told apart from "no flags" when
            /// testing with a bitwise AND.
            /// </summary>
            aiRetain = 0,
            aiOverwriteBudget = 1,
            aiAddToBudget = 2,
            /// <summary>
            /// Flag values combine by bitwise OR, so aiBudgets (3) is aiOverwriteBudget (1) |
            /// aiAddToBudget (2), and aiLEs (12) is 4 | 8.
            /// </summary>
            aiBudgets = 3, // Of course, this equals aiOverwriteBudget + aiAddToBudget
            aiOverwriteLE = 4,
            aiAddToLE = 8,
            aiLEs = 12, // Of course, this equals aiOverwriteLE + aiAddToLE
            aiOverwriteForecast = 16,
            aiAddToForecast = 32,
            /// <summary>
            /// aiForecasts is 16 | 32 = 48, so it covers only the two forecast flags and not the
            /// budget or LE ones; a value meaning every flag would be 3 | 12 | 48 = 63.
            /// </summary>
            aiForecasts = 48 // All of them !
        }
        public enum TransReport  // To allow easier CR Selection
        {
            CodeInMonth = 1,
            CodeToMonth = 2,
            CodeToDate = 3,
            CodeTypeInMonth = 4,
            CodeTypeToMonth = 5,
            CodeTypeToDate = 6,
            AllCodesInMonth = 7,
            AllCodesToMonth = 8,
            AllCodesToDate = 9
        }

        // Note types
        public const int USER_NOTE = 1;
        public const int PROJECT_NOTE = 2;
        public const int TASK_NOTE = 3;
        public const int CASHFLOW_NOTE = 4;
        public const int ORG_NOTE = 5;
        public const int APPRAISAL_NOTE = 6;
        public const int PROPERTY_NOTE = 7;

        // Security levels
        public const byte GUEST = 1;
        public const byte VIEW_DATA = 2;
        public const byte SAVE_DATA = 3;
        public const byte ERASE_DATA = 4;
        public const byte ADMIN = 5;

        public const int GN = 1;
        public const int LCHO = 2;
        public const int SH = 3;
        public const int CONS = 4;

        public const int ACTIVE = 1;
        public const int NOT_ACTIVE = 2;

        /// <summary>
        /// Power-of-ten multipliers; from one hundred thousand upward they are long because short
        /// stops at 32,767.
        /// </summary>
        public const short M_ONE = 1;
        public const short M_TEN = 10;
        public const short M_HUNDRED = 100;
        public const short M_THOUSAND = 1000;
        public const short M_TENTHOUSAND = 10000;
        public const long M_HUNDREDTHOUSAND = 100000L;
        public const long M_MILLION = 1000000L;

        /// <summary>
        /// Custom numeric format: the part before ";" is for zero and positive values, the part
        /// after for negatives; 1234.5 shows as "1,234" with PLAIN_MONEY and "£1,234.50" with
        /// POUND_MONEY.
        /// </summary>
        public const string PLAIN_MONEY = "#,##0;-#,##0";
        public const string POUND_MONEY = "£#,##0.00;-£#,##0.00";

        /// <summary>
        /// Several of these constants share the value 1 or 2, so a value only has meaning next to
        /// the parameter it is passed to.
        /// </summary>
        public const short CHANGE_USER = 1;
        public const short CHANGE_PROJECT = 2;
        public const short NOTCON = 1;
        public const short CON = 2;
        public const short INC = 1;
        public const short NOTINC = 2;
        public const short BOTH_INCEXP = 3;
        public const short FIRST_DATE = 1;
        public const short LAST_DATE = 2;
        public const short DATE_TYPE = 1;
        public const short PERIOD_TYPE = 2;
        public const short ONLY_FC = 1;
        public const short ONLY_TRANS = 2;
        public const short NEW_RECORD = 1;
        public const short EXISTING_RECORD = 2;
        public const short MAIN_HEADING = 1;
        public const short SUB_HEADING = 2;
        public const short ALL_HEADINGS = 3;
        /// <summary>
        /// Signals that a parameter should be ignored; it must stay outside the 1 to 3 range used
        /// by the codes above.
        /// </summary>
        public const short IGNORE_PARAM = 99;

        // Export formats
        public const int Export_PDF = 1;
        public const int Export_Excel = 2;
        public const int Export_HTML = 3;
        public const int Export_RichText = 4;
        public const int Export_PlainText = 5;

        static public string BACKDOORUSR = "<BACKDOOR_USER>";
        static public string BACKDOORPWD = "<BACKDOOR_PASSWORD>";         // Set in Usr.Login (Declarations.BACKDOORUSR & Declarations.BACKDOORPWD)

        static public ProgramType PROGRAM_TYPE;

        static public string PROGRAM_NAME = "DRABETRO Sequel";
        static public string PROGRAM_SHORTNAME = "DRABETRO Sequel";
        static public string PROGRAM_EDITION = "";
        /// <summary>
        /// A double, so a release such as 4.10 would be stored as 4.1 and compare equal to it.
        /// </summary>
        static public double PROGRAM_VERSION = 4.5; // Used in email to tell support team the release
        static public string PROGRAM_SUPPLIER = "Example Software Ltd";
        static public string SUPPLIER_ADDRESS = "1 Example House,\r\nExample Street,\r\nExample Town,\r\nExampleshire EX1 1AA";
        static public string SUPPLIER_CORPORATE_WEBSITE = "www.supplier.example"; // Used in help
        static public string SUPPLIER_SUPPORT_WEBSITE = "www.support.example"; // Used in help for email addresses
        static public string SUPPLIER_CORPORATE_EMAIL = "enquiries@supplier.example"; // Used in help
        static public string SUPPLIER_SUPPORT_EMAIL = "support@support.example"; // Used in help
        static public string SUPPLIER_CORPORATE_TEL = "0000 000 0 000"; // Used in help
        static public string SUPPLIER_SUPPORT_TEL = "0000 000 0 000"; // Used in help

        static public string sqlUpdateUserName = "DRABETRO Sequel";
        static public string sqlUpdatePassword = "<SQL_UPDATE_PASSWORD>";
        static public string sqlReportUserName = "DRABETRO Query";
        static public string sqlReportPassword = "<SQL_REPORT_PASSWORD>";

        static public bool DontScrollIncUp = false;     // Will be set to True if the mouse is over a Sticky control
        static public bool DontScrollIncDown = false;   // Will be set to True if the mouse is over a Sticky control
        static public bool DontScrollExpUp = false;     // Will be set to True if the mouse is over a Sticky control
        static public bool DontScrollExpDown = false;   // Will be set to True if the mouse is over a Sticky control

        static public string ExpiryString = "";
        /// <summary>
        /// Unit is not fixed here; the value starts at 10.
        /// </summary>
        static public int IdleTimeOut = 10;

        /// <summary>
        /// Because myCashflow is a struct, updates must be made through Declarations.myCF itself; a
        /// member set on a copy leaves this field unchanged.
        /// </summary>
        static public myCashflow myCF = new myCashflow();
        static public bool NodesClearing = false;
        static public string gPeriodPattern = "";
        static public bool launchSearchFacility = false;
        static public string emailserver = "";
        /// <summary>
        /// Keyed lookups for the current user; both start empty and stay empty until filled
        /// elsewhere.
        /// </summary>
        static public Hashtable UserMaySee = new Hashtable();
        static public Hashtable UserMayInteract = new Hashtable();

        static public bool EditFlag = false;

        static public Color FormBackColour;

        /// <summary>
        /// Derived from the first month of the financial year: a year starting in April gives 3,
        /// one starting in January gives 0.
        /// </summary>
        static public byte OffsetFromJan = 0;                // 0 if Jan, 1 in Feb, 2 in March, etc

		
		// This is where the calendar SQL functions are stored.... (we need to know if the cal functions are supported)
        // IF Microsoft SQLServer then these might look something like:
        //    DateAdd(yy, 10, +2008) = 01/11/18 (using British Date Order)
        //    DatePart(yy, 18/11/09) = 20090
        static public string CalDisplay;               // 'DateAdd''DateDiff' 
        /// <summary>
        /// 'yyyymm' or 'yymm'; a period written with the wrong pattern will not line up with
        /// periods written with the other one.
        /// </summary>
        static public string CalFormat;                // Defined in Usr.FinYearStart as 'yyyymm' or 'yymm'
        static public string FirstMonthInYear;         // Defined in Usr.FinYearStart as 'Jan' .. 'Dec'

        static public int MonthsToImport = 0;               // Defined in Organisations Spin Control !

        /// <summary>
        /// The order decides how a date such as 01/02 is read: 1 February under 'dmy', 2 January
        /// under 'mdy'.
        /// </summary>
        static public string DateType;            // 'dmy' or 'mdy'

        // This is now a string representation of a GUID !!
        // GUIDs - work in 'native' form under VB.NET....
        static public fcRowGuid UserID;

        /// <summary>
        /// Zero is below GUEST, so a user who has not logged in fails every level check.
        /// </summary>
        static public byte SecurityLevel = 0;
        static public string UserName;          // First + Last
        static public string User;              // Login name
        static public bool UserEdited = false;

        static public string UserEmail;
        static public string UserDept;
        static public bool UserIsReadOnly = false;      // Set True when user doesn't have permission to change data

        static public fcRowGuid ProjectID;           // the project that you are either looking at/working on...
        static public string ProjectName;
        static public bool ProjectEdited = false;

        static public fcRowGuid CashflowID;

        static public string CashflowName;
        static public bool CashflowEdited = false;

        static public double CurrentRate;           // Set in ctInterest but not used in Sequel ??

        static public fcRowGuid InterestLinkedAccountCode;

        static public fcRowGuid WorkflowID;
        static public string WorkflowName;
        static public bool WorkflowEdited = false;

        static public fcRowGuid TaskID;
        static public string TaskName;
        static public bool TaskEdited = false;

        static public fcRowGuid OrgID;
        static public string OrgName;
        static public bool OrgEdited = false;

        static public fcRowGuid AppraisalID;
        static public string AppraisalName;
        static public bool AppraisalEdited = false;

        static public fcRowGuid PropertyID;
        static public string PropertyName;
        static public bool PropertyEdited = false;

        static public bool ForecastChanged = false;             // Prob obsolete 

        static public bool FirstTimeFormOpened;

        static public fcRowGuid OrigID;
        static public int OrigKey;

        static public fcRowGuid CurrentOpenProjectID;    // Used for the Organisation search screen
        static public fcRowGuid CurrentOrganisationID;    // Used for the Organisation search screen

        /// <summary>
        /// The int holds the TrafficStatus ordinal, so AllOff is 0, Green 1, Amber 2 and Red 3;
        /// reordering the enum members would change what these stored ints mean.
        /// </summary>
        static public int wfStatus = Convert.ToInt32(TrafficStatus.AllOff); // 0 no errors, 1 Green, 2 Amber, 3 Red
        static public int cfStatus = Convert.ToInt32(TrafficStatus.AllOff); // 0 no errors, 1 Green, 2 Amber, 3 Red
        static public int tStatus = Convert.ToInt32(TrafficStatus.AllOff); // 0 no errors, 1 Green, 2 Amber, 3 Red

        static public string wfStatusText;
        static public string cfStatusText;
        static public int wfCount = 0;                      // Count of objects on a workflow
        static public int cfCount = 0;                      // Count of objects on a cashflow

        /// <summary>
        /// Sign convention for amounts; income and expenditure each have their own flag, so both
        /// may be positive at the same time.
        /// </summary>
        static public bool gIncomeIsPositive;    // Set when income is considered to be pos
        static public bool gExpenditureIsPositive;    // Set when expenditure is considered pos

        // Used for GanttChart display in fGP.Form
            public struct tag_fGP2
            {
                private fcRowGuid wdID;                      // Used to Identify Master and also fGP.Dependent if DT is dfGPDependencies
                private fcRowGuid wdDependentTaskID;                      // Used to Identify Dependent if DT is dfGPDependencies
                private fcRowGuid wdDependsOnTaskID;                      // Used to Identify this record from fGP.Dependents if DT is dfGPDependencies
                /// <summary>
                /// Counted in the units given by DT, so an offset of 2 with wdWeek means two weeks.
                /// </summary>
                private int OS;                      // Off Set in units
                /// <summary>
                /// Holds a wdDurationType ordinal: wdDay 0, wdWeek 1, wdMonth 2, wdYear 3.
                /// </summary>
                private int DT;                      // Duration type eg wdDay
                /// <summary>
                /// Holds a wdConnectionType ordinal: wdStart2Start 0, wdStart2End 1, wdEnd2Start 2,
                /// wdEnd2End 3.
                /// </summary>
                private int CT;                      // Connection Type wdStart2End etc

                public fcRowGuid ItemID
                {
                    get { fcRowGuid gtag_fGP1_tag_fGP2_ItemID = wdID; return gtag_fGP1_tag_fGP2_ItemID; }
                    set { wdID = value; }
                }

                public fcRowGuid DependsOnTaskID
                {
                    get { fcRowGuid gtag_fGP1_tag_fGP2_DependsOnTaskID = wdDependsOnTaskID; return gtag_fGP1_tag_fGP2_DependsOnTaskID; }
                    set { wdDependsOnTaskID = value; }
                }

                public fcRowGuid DependentTaskID
                {
                    get { fcRowGuid gtag_fGP1_tag_fGP2_DependentTaskID = wdDependentTaskID; return gtag_fGP1_tag_fGP2_DependentTaskID; }
                    set { wdDependentTaskID = value; }
                }

                public int OffSet
                {
                    get { int gtag_fGP1_tag_fGP2_OffSet = OS; return gtag_fGP1_tag_fGP2_OffSet; }
                    set { OS = value; }
                }

                public int DurationType
                {
                    get { int gtag_fGP1_tag_fGP2_DurationType = DT; return gtag_fGP1_tag_fGP2_DurationType; }
                    set { DT = value; }
                }

                public int ConnectionType
                {
                    get { int gtag_fGP1_tag_fGP2_ConnectionType = CT; return gtag_fGP1_tag_fGP2_ConnectionType; }
                    set { CT = value; }
                }
            }

            // Used for GanttChart display in fGP.Form
            public class tag_fGP1
            {
                private string iParent;
                private string iName;
                private fcRowGuid iID;
                private string iURL;
                /// <summary>
                /// Stored as an int rather than a bool.
                /// </summary>
                private int iActive;    // taken from fGP.levelActive (ie True if not Child), false if Missing ETC
                private int iCashItem;
                private int iAffectsTL;
                /// <summary>
                /// Its meaning depends on the screen: an organisation ID during an organisation
                /// search, or a timebar ID while timebar properties are in use.
                /// </summary>
                private fcRowGuid iSpare;  // used for organisation ID during org search or TimeBarID when cfTimebarProperties is being used
                private DateTime iDate;                      // Not used yet....
                /// <summary>
                /// A tag_fGP1 describes either a task or timebar, or a dependency, never both;
                /// DepObj is filled only in the dependency case.
                /// </summary>
                private tag_fGP2 DepObj;    // Either the object is a TASK/TIMEBAR or a dependency.  
                //It cannot be both (hence the use of the structure if it is a dependency
                private object iObj;                      // Not used yet....

                private int iInt;                      // Not used yet....
                private double iDbl;                      // Not used yet....

                public double SpareDouble
                {
                    get { double gtag_fGP1_SpareDouble = iDbl; return gtag_fGP1_SpareDouble; }
                    set { iDbl = value; }
                }

                public int SpareInt
                {
                    get { int gtag_fGP1_SpareInt = iInt; return gtag_fGP1_SpareInt; }
                    set { iInt = value; }
                }

                public object ItemSpare
                {
                    get { object gtag_fGP1_ItemSpare = iObj; return gtag_fGP1_ItemSpare; }
                    set { iObj = value; }
                }

                public fcRowGuid ItemID
                {
                    get { fcRowGuid gtag_fGP1_ItemID = iID; return gtag_fGP1_ItemID; }
                    set { iID = value; }
                }

                public string ItemName
                {
                    get { string gtag_fGP1_ItemName = iName; return gtag_fGP1_ItemName; }
                    set { iName = value; }
                }

                public string ItemParent
                {
                    get { string gtag_fGP1_ItemParent = iParent; return gtag_fGP1_ItemParent; }
                    set { iParent = value; }
                }

                public string ItemURL
                {
                    get { string gtag_fGP1_ItemURL = iURL; return gtag_fGP1_ItemURL; }
                    set { iURL = value; }
                }

                public int ItemActive
                {
                    get { int gtag_fGP1_ItemActive = iActive; return gtag_fGP1_ItemActive; }
                    set { iActive = value; }
                }

                public int ItemCashItem
                {
                    get { return iCashItem; }
                    set { iCashItem = value; }
                }

                public int ItemAffectsTL
                {
                    get { return iAffectsTL; }
                    set { iAffectsTL = value; }
                }

                public fcRowGuid ItemSpareID
                {
                    get { fcRowGuid gtag_fGP1_ItemSpareID = iSpare; return gtag_fGP1_ItemSpareID; }
                    set { iSpare = value; }
                }

                public DateTime ItemDate
                {
                    get { DateTime gtag_fGP1_ItemDate = iDate; return gtag_fGP1_ItemDate; }
                    set { iDate = value; }
                }

                /// <summary>
                /// Returns a copy of the struct; to change a dependency field, read it, modify it
                /// and assign it back to ItemDependency.
                /// </summary>
                public tag_fGP2 ItemDependency
                {
                    get { tag_fGP2 gtag_fGP1_ItemDependency = DepObj; return gtag_fGP1_ItemDependency; }
                    set { DepObj = value; }
                }
            }
        
            // Used for Subfunction display
            public struct tag_fSF1
            {
                private string Desc;
                private fcRowGuid ccID;
                private fcRowGuid acID;

                public string Description
                {
                    get { string gtag_fSF1_Description = Desc; return gtag_fSF1_Description; }
                    set { Desc = value; }
                }

                public fcRowGuid CostCodeID
                {
                    get { fcRowGuid gtag_fSF1_CostCodeID = ccID; return gtag_fSF1_CostCodeID; }
                    set { ccID = value; }
                }

                public fcRowGuid AccountCodeID
                {
                    get { fcRowGuid gtag_fSF1_AccountCodeID = acID; return gtag_fSF1_AccountCodeID; }
                    set { acID = value; }
                }
            }

        // Used for Organisation screen
        public class tag_fOP1
        {
            private string pName;
            private fcRowGuid pID;
            private fcRowGuid oID;
            private fcRowGuid uID;
            private fcRowGuid gID;
            private string oName;
            private string uName;
            private System.DateTime dCreated;
            private System.DateTime sDate;
            private System.DateTime fDate;
            private short pSecurity;
            private bool pActive;
            private string pProjectNotes;
            // Int added for the B15
            private int pFinStart;
            private bool pIncPositive;
            private bool pExpPositive;

            private int pImportMonths;

            /// <summary>
            /// Recalculated on every read of Duration, so it always reflects the current StartDate
            /// and FinishDate and is never stored.
            /// </summary>
            private string Dur()
            {
                // Month difference is calendar-boundary based, not elapsed days: 31 Jan to 1 Feb
                // gives "1", and a FinishDate before StartDate gives a negative string such as
                // "-3".
                string a = Convert.ToString(DateAndTime.DateDiff(DateInterval.Month, this.StartDate, this.FinishDate, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
                return a;
            }

            public fcRowGuid OrgID { get { fcRowGuid gtag_fOP1_OrgID = gID; return gtag_fOP1_OrgID; } set { gID = value; } }
            public string OrgName { get { string gtag_fOP1_OrgName = oName; return gtag_fOP1_OrgName; } set { oName = value; } }
            public string ProjectName { get { string gtag_fOP1_ProjectName = pName; return gtag_fOP1_ProjectName; } set { pName = value; } }
            public fcRowGuid ProjectID { get { fcRowGuid gtag_fOP1_ProjectID = pID; return gtag_fOP1_ProjectID; } set { pID = value; } }
            public fcRowGuid OwnerID { get { fcRowGuid gtag_fOP1_OwnerID = oID; return gtag_fOP1_OwnerID; } set { oID = value; } }
            public fcRowGuid UserID { get { fcRowGuid gtag_fOP1_UserID = uID; return gtag_fOP1_UserID; } set { uID = value; } }
            public string UserName { get { string gtag_fOP1_UserName = uName; return gtag_fOP1_UserName; } set { uName = value; } }
            public System.DateTime DateCreated { get { System.DateTime gtag_fOP1_DateCreated = dCreated; return gtag_fOP1_DateCreated; } set { dCreated = value; } }
            public System.DateTime StartDate { get { System.DateTime gtag_fOP1_StartDate = sDate; return gtag_fOP1_StartDate; } set { sDate = value; } }
            public System.DateTime FinishDate { get { System.DateTime gtag_fOP1_FinishDate = fDate; return gtag_fOP1_FinishDate; } set { fDate = value; } }
            /// <summary>
            /// Read-only; derived from StartDate and FinishDate through Dur, so it cannot be set
            /// directly.
            /// </summary>
            public string Duration { get { string gtag_fOP1_Duration = Dur(); return gtag_fOP1_Duration; } }
            public short Security { get { short gtag_fOP1_Security = pSecurity; return gtag_fOP1_Security; } set { pSecurity = value; } }
            public bool Active { get { bool gtag_fOP1_Active = pActive; return gtag_fOP1_Active; } set { pActive = value; } }
            public string ProjectNotes { get { string gtag_fOP1_ProjectNotes = pProjectNotes; return gtag_fOP1_ProjectNotes; } set { pProjectNotes = value; } }
            public int FinYearStart { get { return pFinStart; } set { pFinStart = value; } }
            public bool IncomeIsPositive { get { return pIncPositive; } set { pIncPositive = value; } }
            public bool ExpIsPositive { get { return pExpPositive; } set { pExpPositive = value; } }

            public int MonthsToImport { get { return pImportMonths; } set { pImportMonths = value; } }
        }

        // Used for setting up a new tblOrganisationCashflow objects plus Transactions
        public struct myCashflow
        {
            private fcRowGuid CfID;                     // Needed for import of transactions
            private string CfName;                  // Needed for import of transactions
            private fcRowGuid cfProjID;                 // Needed for import of transactions
            private string SchCode;               // Used to set the Scheme
            private double IntRate;               // Needed for import of transactions
            private string TFile;               // Names the last TransFile this cashflow has been involved in
            private string PEnd;                // A string representation of the PeriodEnd of the CF
            private System.DateTime PEndDate;
            private System.DateTime LEdited;
            private string LEditedBy;
            private System.DateTime FForecastDate;
            private System.DateTime LForecastDate;
            private System.DateTime FTransDate;
            private System.DateTime LTransDate;
            private System.DateTime FPostedDate;
            private System.DateTime LPostedDate;

            private double IncBU;                   // Income Balance Updates...
            private double IncLE;               // Income LE Adjustments...
            private double IncCM;               // Income Current Month...
            private double IncSP;               // Income Sales Profile (Forecast)
            private double ExpBU;                   // Expenditure Balance Updates...
            private double ExpLE;               // Expenditure LE Adjustments...
            private double ExpCM;               // Expenditure Current Month...
            private double ExpSP;               // Expenditure Sales Profile (Forecast)

            /// <summary>
            /// Stays null until assigned, so a freshly created myCashflow has no notes collection
            /// to add to.
            /// </summary>
            private Microsoft.VisualBasic.Collection OSN;       // Collection of recent OS Notes

            public fcRowGuid CashflowID { get { fcRowGuid gmyCashflow_CashflowID = CfID; return gmyCashflow_CashflowID; } set { CfID = value; } }
            public string CashflowName { get { string gmyCashflow_CashflowName = CfName; return gmyCashflow_CashflowName; } set { CfName = value; } }
            public fcRowGuid cfProjectID { get { fcRowGuid gmyCashflow_cfProjectID = cfProjID; return gmyCashflow_cfProjectID; } set { cfProjID = value; } }
            public string SchemeCode { get { string gmyCashflow_SchemeCode = SchCode; return gmyCashflow_SchemeCode; } set { SchCode = value; } }
            public double InterestRate { get { double gmyCashflow_InterestRate = IntRate; return gmyCashflow_InterestRate; } set { IntRate = value; } }
            public string TransFile { get { string gmyCashflow_TransFile = TFile; return gmyCashflow_TransFile; } set { TFile = value; } }
            public string PeriodEnd { get { string gmyCashflow_PeriodEnd = PEnd; return gmyCashflow_PeriodEnd; } set { PEnd = value; } }
            public System.DateTime PeriodEndDate { get { System.DateTime gmyCashflow_PeriodEndDate = PEndDate; return gmyCashflow_PeriodEndDate; } set { PEndDate = value; } }
            public System.DateTime LastEdited { get { System.DateTime gmyCashflow_LastEdited = LEdited; return gmyCashflow_LastEdited; } set { LEdited = value; } }
            public string LastEditedBy { get { string gmyCashflow_LastEditedBy = LEditedBy; return gmyCashflow_LastEditedBy; } set { LEditedBy = value; } }
            public System.DateTime FirstForecastDate { get { return FForecastDate; } set { FForecastDate = value; } }
            public System.DateTime LastForecastDate { get { return LForecastDate; } set { LForecastDate = value; } }
            public System.DateTime FirstTransDate { get { return FTransDate; } set { FTransDate = value; } }
            public System.DateTime LastTransDate { get { return LTransDate; } set { LTransDate = value; } }
            public System.DateTime FirstPostedDate { get { return FPostedDate; } set { FPostedDate = value; } }
            public System.DateTime LastPostedDate { get { return LPostedDate; } set { LPostedDate = value; } }

            public double IncB { get { double gmyCashflow_IncB = IncBU; return gmyCashflow_IncB; } set { IncBU = value; } }
            public double IncL { get { double gmyCashflow_IncL = IncLE; return gmyCashflow_IncL; } set { IncLE = value; } }
            public double IncC { get { double gmyCashflow_IncC = IncCM; return gmyCashflow_IncC; } set { IncCM = value; } }
            public double IncS { get { double gmyCashflow_IncS = IncSP; return gmyCashflow_IncS; } set { IncSP = value; } }

            public double ExpB { get { double gmyCashflow_ExpB = ExpBU; return gmyCashflow_ExpB; } set { ExpBU = value; } }
            public double ExpL { get { double gmyCashflow_ExpL = ExpLE; return gmyCashflow_ExpL; } set { ExpLE = value; } }
            public double ExpC { get { double gmyCashflow_ExpC = ExpCM; return gmyCashflow_ExpC; } set { ExpCM = value; } }
            public double ExpS { get { double gmyCashflow_ExpS = ExpSP; return gmyCashflow_ExpS; } set { ExpSP = value; } }

            /// <summary>
            /// The OSNotes reference is shared between struct copies, so adding a note through any
            /// copy changes the same collection.
            /// </summary>
            public Microsoft.VisualBasic.Collection OSNotes { get { return OSN; } set { OSN = value; } }
        }

        // Used for setting up a new tblNote object in Notes COM module
        public class NotesDetail
        {
            private fcRowGuid nID;                         // Needed when displaying Notes
            private string nDesc;                       // Needed when displaying Notes

            public fcRowGuid NoteID
            {
                get
                {
                    fcRowGuid gNonteDetails_NoteID = nID; return gNonteDetails_NoteID;
                }

                set
                {
                    nID = value;
                }
            }

            public string NoteDescription
            {
                get
                {
                    string gNonteDetails_NoteDescription = nDesc; return gNonteDetails_NoteDescription;
                }

                set
                {
                    nDesc = value;
                }
            }
        }

        // Used for setting up a transaction (File) and held by the ItemDetail object for imports
        public class TransDetail : CollectionBase
        {
            // Used for Transaction Import

            private string sCode;                   // Needed for import of transactions
            private fcRowGuid aCode;                    // Needed for import of transactions
            private string theirAcode;              // Not used yet, but will be able to use their codes on Import
            private string tPeriod;                     // Also may be used by ProcessInfo.WriteToLog - tbl doesn't appear to be used
            private System.DateTime tDate;                  // Expected by tblOrganisationTransaction formula, Used if want to override posted
            private System.DateTime tPDate;                 // Expected by tblOrganisationTransaction formula, Can override Trans
            private double dAmount;                 // Needed for import of transactions
            private short sDC;                      // Needed for import of transactions
            private string Ref;                     // Needed for import of transactions
            private string Desc;                        // Needed for import of transactions
            private string SuppCode;                    // Needed for storage of payment to whom
            private fcRowGuid cID;                      // Used for the format string, Set when dealing with a trans file NOT used on single trans import
            private string pEnd;                        // Used for the format string, Set when dealing with a trans file NOT used on single trans import
            private System.DateTime pEndDate;               // Used for the format string, Set when dealing with a trans file NOT used on single trans import
            private fcRowGuid pid;                      // Set if wish to reset project ..
            private string sCFName;             // Set if wish to reset cashflowname..
            // These 4 (sCFName to iErrorCode) are sent to Trans COM when importing a file - Not to Excel !
            private double iInt;                // Used for import but need to ref Cashflow object tho ....
            private string sFile;               // Used to mark the transaction as applying to a specific Trans - used if force the TransFile..
            private int iErrorCode;             // Error code - used in ProcessInfo.WriteToLog
            private string sErrorMsg;                   // Error message - used in ProcessInfo.WriteToLog

            /// <summary>
            /// Returns the zero-based index of the added item; a null item is allowed by the
            /// underlying list.
            /// </summary>
            public int Add(TransDetail value)
            {
                return this.List.Add(value);
            }

            /// <summary>
            /// Searches the list for a boxed int; the list is filled only through Add with
            /// TransDetail items, so an int is never found and the result is -1.
            /// </summary>
            public int IndexOf(int value)
            {
                return this.List.IndexOf(value);
            }

            /// <summary>
            /// The cast fails with InvalidCastException if an element is not a TransDetail, and an
            /// index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            /// </summary>
            public TransDetail this[int index]
            {
                get
                {
                    return ((TransDetail)(this.List[index]));
                }
                set
                {
                    this.List[index] = value;
                }
            }

            // "tID" is the eventual UniqueValue on the tblTransaction after this object has been 
            // passed to BusinessRules.Processing - this MUST be set

            // Others are optional so long as they are set to "" or "."
            public string SchemeCode { get { string gTransDetail_SchemeCode = sCode; return gTransDetail_SchemeCode; } set { sCode = value; } }
            public fcRowGuid AccountCode { get { fcRowGuid gTransDetail_AccountCode = aCode; return gTransDetail_AccountCode; } set { aCode = value; } }
            public string CustAccCode { get { string gTransDetail_CustAccCode = theirAcode; return gTransDetail_CustAccCode; } set { theirAcode = value; } }
            public string TransPeriod { get { string gTransDetail_TransPeriod = tPeriod; return gTransDetail_TransPeriod; } set { tPeriod = value; } }
            public System.DateTime TransDate { get { System.DateTime gTransDetail_TransDate = tDate; return gTransDetail_TransDate; } set { tDate = value; } }
            public System.DateTime PostedDate { get { System.DateTime gTransDetail_PostedDate = tPDate; return gTransDetail_PostedDate; } set { tPDate = value; } }
            public double Amount { get { double gTransDetail_Amount = dAmount; return gTransDetail_Amount; } set { dAmount = value; } }
            /// <summary>
            /// Debit or credit indicator as a short; its values are not fixed by any constant in
            /// this file.
            /// </summary>
            public short DC { get { short gTransDetai_DC = sDC; return gTransDetai_DC; } set { sDC = value; } }
            public string Reference { get { string gTransDetail_Reference = Ref; return gTransDetail_Reference; } set { Ref = value; } }
            public string Description { get { string gTransDetail_Description = Desc; return gTransDetail_Description; } set { Desc = value; } }
            public string SupplierCode { get { string gTransDetail_SupplierCode = SuppCode; return gTransDetail_SupplierCode; } set { SuppCode = value; } }
            public fcRowGuid CashflowID { get { fcRowGuid gTransDetail_CashflowID = cID; return gTransDetail_CashflowID; } set { cID = value; } }

            // since a project may have more than one cashflow it is preferred to enter cashflow id
            public string PeriodEnd { get { string gTransDetail_PeriodEnd = pEnd; return gTransDetail_PeriodEnd; } set { pEnd = value; } }
            public System.DateTime PeriodEndDate { get { System.DateTime gTransDetail_PeriodEndDate = pEndDate; return gTransDetail_PeriodEndDate; } set { pEndDate = value; } }
            public string CashflowName { get { return this.sCFName; } set { this.sCFName = value; } }   // optional

            // since a project may have more than one cashflow it is preferred to enter cashflow id or it will re-lookup but will enter
            // the first cashflow in the list if there are more than one cashflows associated with the project
            public fcRowGuid ProjectID { get { return this.pid; } set { this.pid = value; } }          // optional

            // used for the pfc-Trans.cTransfer.ImportOneTransaction as opposed to the pfc-Trans.cTransfer.ImportOneTransactionFile which
            // will calculate the interest as it goes along, current interest rate will override the cashflow record
            public double InterestRate { get { return this.iInt; } set { this.iInt = value; } } // optional

            public string TransFile { get { return this.sFile; } set { this.sFile = value; } } // optional 

            public int ErrorCode { get { return this.iErrorCode; } set { this.iErrorCode = value; } }
            public string ErrorMsg { get { return this.sErrorMsg; } set { this.sErrorMsg = value; } }
        }

        // Used for passing a stream of transactions (File)
        public class Transaction
        {
            private TransDetail TD;                         // An object consisting of various user-held values

            public TransDetail TransDetail
            {
                get { TransDetail gTransaction_TransDetail = TD; return gTransaction_TransDetail; }
                set { TD = value; }
            }
        }

        // Used for getting People Objects - mostly in PeopleProject form code
        public class aPerson : ListViewItem
        {
            public fcRowGuid id;
            public string comment;
        }

        // Used for getting Order Objects - mostly in OrderOrganisation form code
        public class anOrder : ListViewItem
        {
            public fcRowGuid id;                                  // ID of the Order (not to be confused with ID of the cashflow)
            /// <summary>
            /// This is compared with the cashflow ID and is not the order's own id.
            /// </summary>
            public fcRowGuid orgID;                               // Usually the same as the CashflowID
            public fcRowGuid oclID;                               // ID of the OrganisationCashflow (so that we know which one it is off)
            public fcRowGuid projID;                              // ID of the Project
            public fcRowGuid cashflowID;                          // ID of the Cashflow this Order will post to
            public fcRowGuid pccID;                               // This is the FK to the tblProjectCostCode to use
            public System.DateTime orderDate;                     
            public string @ref;      
            public string scope;      
            public string value;      
            public string start;      
            public string finish;      
            public bool isValid;       
            public string datepaid;   
        }
    }
}
