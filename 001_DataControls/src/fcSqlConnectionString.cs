/*
 * Holds SQL Server connection-string settings as typed properties and converts between them and
 * connection-string text. On first construction MapAliases reads the alias and DefaultValue
 * attributes of the public properties into three static maps; the string indexer uses them to
 * route any key to its property, and the ConnectionString getter uses them to emit each
 * non-default setting under its recorded alias, while keys with no alias go to a separate
 * case-insensitive dictionary. Address is also exposed split into Protocol, Server, Instance and
 * Port, which are rebuilt through SetAddress. Most setters raise Changed only when the value
 * really changes, and BeginUpdate/EndUpdate pairs collapse the changes in between into one
 * notification when the outermost pair closes.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.Threading;

namespace DataControls
{
    public class fcSqlConnectionString
    {
        #region Constructors and Events
        public fcSqlConnectionString()
        {
            // The static maps are built on the first instance, before Reset uses _Defaults to set
            // every mapped property.
            if (_Aliases == null)
                MapAliases();
            this.Reset();
        }
        public fcSqlConnectionString(string connectionString)
            : this()
        {
            // The setter resets again before parsing, so only keys present in the text differ from
            // the defaults.
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// Public delegate field invoked with null EventArgs by OnChange; handlers run on the
        /// thread that made the change.
        /// </summary>
        public EventHandler Changed;
        #endregion

        #region Explicit Properties (SQL Server)
        private string _applicationName;
        private bool _asynchronousProcessing;
        private string _attachDBFilename;
        private int _connectTimeoutSeconds;
        private int _connectionPoolLifetime;
        private bool _contextConnection;
        private string _currentLanguage;
        private string _address;
        private bool _encrypt;
        private bool _enlist;
        private string _failoverPartnerName;
        private string _databaseName;
        /// <summary>
        /// Backs TrustedConnection.
        /// </summary>
        private bool _integratedSecurity;
        private int _loadBalanceTimeout;
        private int _maxPoolSize;
        private int _minPoolSize;
        private bool _multipleActiveResultSets;
        private string _networkLibrary;
        private int _packetSizeBytes;
        private string _password;
        private bool _persistSecurityInfo;
        private bool _pooling;
        private bool _replication;
        private string _transactionBinding;
        private bool _trustServerCertificate;
        private string _typeSystemVersion;
        private string _userID;
        private bool _userInstance;
        private string _workstationID;

        /// <summary>
        /// Each SqlConnectionPropertyAlias names a key the indexer and parser accept for this
        /// property, matched ignoring case; aliases must be unique across all properties for
        /// MapAliases to succeed. The setter pattern here, shared by the plain properties, raises a
        /// change only when the value differs.
        /// </summary>
        [SqlConnectionPropertyAlias("app")]
        [SqlConnectionPropertyAlias("application name")]
        public string ApplicationName
        {
            get { return _applicationName; }
            set
            {
                if (value == _applicationName)
                    return;
                _applicationName = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("asynchronous processing")]
        [SqlConnectionPropertyAlias("async")]
        public bool AsynchronousProcessing
        {
            get { return _asynchronousProcessing; }
            set
            {
                if (value == _asynchronousProcessing)
                    return;
                _asynchronousProcessing = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("initial file name")]
        [SqlConnectionPropertyAlias("attachdbfilename")]
        public string AttachDBFilename
        {
            get { return _attachDBFilename; }
            set
            {
                if (value == _attachDBFilename)
                    return;
                _attachDBFilename = value;
                OnChange();
            }
        }

        /// <summary>
        /// DefaultValue is applied by Reset and suppresses output when the value is equal.
        /// </summary>
        [SqlConnectionPropertyAlias("timeout")]
        [SqlConnectionPropertyAlias("connection timeout")]
        [SqlConnectionPropertyAlias("connect timeout")]
        [DefaultValue(15)]
        public int ConnectTimeoutSeconds
        {
            get { return _connectTimeoutSeconds; }
            set
            {
                if (value == _connectTimeoutSeconds)
                    return;
                _connectTimeoutSeconds = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("connection lifetime")]
        public int ConnectionPoolLifetime
        {
            get { return _connectionPoolLifetime; }
            set
            {
                if (value == _connectionPoolLifetime)
                    return;
                _connectionPoolLifetime = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("context connection")]
        public bool ContextConnection
        {
            get { return _contextConnection; }
            set
            {
                if (value == _contextConnection)
                    return;
                _contextConnection = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("current language")]
        [SqlConnectionPropertyAlias("language")]
        public string CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                if (value == _currentLanguage)
                    return;
                _currentLanguage = value;
                OnChange();
            }
        }

        /// <summary>
        /// The full server address text; Server, Protocol, Port and Instance are read from and
        /// written back into this one string.
        /// </summary>
        [SqlConnectionPropertyAlias("address")]
        [SqlConnectionPropertyAlias("addr")]
        [SqlConnectionPropertyAlias("data source")]
        [SqlConnectionPropertyAlias("network address")]
        [SqlConnectionPropertyAlias("server")]
        public string Address
        {
            get { return _address; }
            set
            {
                if (value == _address)
                    return;
                _address = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("encrypt")]
        public bool Encrypt
        {
            get { return _encrypt; }
            set
            {
                if (value == _encrypt)
                    return;
                _encrypt = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("enlist")]
        [DefaultValue(true)]
        public bool Enlist
        {
            get { return _enlist; }
            set
            {
                if (value == _enlist)
                    return;
                _enlist = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("failover partner")]
        public string FailoverPartnerName
        {
            get { return _failoverPartnerName; }
            set
            {
                if (value == _failoverPartnerName)
                    return;
                _failoverPartnerName = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("initial catalog")]
        [SqlConnectionPropertyAlias("database")]
        public string Database
        {
            get { return _databaseName; }
            set
            {
                if (value == _databaseName)
                    return;
                _databaseName = value;
                OnChange();
            }
        }

        /// <summary>
        /// Backs onto _integratedSecurity; like the other bool properties it also accepts the texts
        /// yes, no and sspi through the indexer.
        /// </summary>
        [SqlConnectionPropertyAlias("trusted_connection")]
        public bool TrustedConnection
        {
            get { return _integratedSecurity; }
            set
            {
                if (value == _integratedSecurity)
                    return;
                _integratedSecurity = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("load balance timeout")]
        public int LoadBalanceTimeout
        {
            get { return _loadBalanceTimeout; }
            set
            {
                if (value == _loadBalanceTimeout)
                    return;
                _loadBalanceTimeout = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("max pool size")]
        public int MaxPoolSize
        {
            get { return _maxPoolSize; }
            set
            {
                if (value == _maxPoolSize)
                    return;
                _maxPoolSize = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("min pool size")]
        [DefaultValue(100)]
        public int MinPoolSize
        {
            get { return _minPoolSize; }
            set
            {
                if (value == _minPoolSize)
                    return;
                _minPoolSize = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("multipleactiveresultsets")]
        public bool MultipleActiveResultSets
        {
            get { return _multipleActiveResultSets; }
            set
            {
                if (value == _multipleActiveResultSets)
                    return;
                _multipleActiveResultSets = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("network")]
        [SqlConnectionPropertyAlias("network library")]
        [SqlConnectionPropertyAlias("net")]
        public string NetworkLibrary
        {
            get { return _networkLibrary; }
            set
            {
                if (value == _networkLibrary)
                    return;
                _networkLibrary = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("packet size")]
        [DefaultValue(8192)]
        public int PacketSizeBytes
        {
            get { return _packetSizeBytes; }
            set
            {
                if (value == _packetSizeBytes)
                    return;
                _packetSizeBytes = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("password")]
        [SqlConnectionPropertyAlias("pwd")]
        public string Password
        {
            get { return _password; }
            set
            {
                if (value == _password)
                    return;
                _password = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("persistsecurityinfo")]
        [SqlConnectionPropertyAlias("persist security info")]
        public bool PersistSecurityInfo
        {
            get { return _persistSecurityInfo; }
            set
            {
                if (value == _persistSecurityInfo)
                    return;
                _persistSecurityInfo = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("pooling")]
        [DefaultValue(true)]
        public bool Pooling
        {
            get { return _pooling; }
            set
            {
                if (value == _pooling)
                    return;
                _pooling = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("replication")]
        public bool Replication
        {
            get { return _replication; }
            set
            {
                if (value == _replication)
                    return;
                _replication = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("transaction binding")]
        [DefaultValue("implicit unbind")]
        private string TransactionBinding
        {
            get { return _transactionBinding; }
            set
            {
                // Null clears the binding. A non-null value other than "implicit unbind" or
                // "explicit unbind", compared ignoring case, raises ArgumentException. No change
                // notification is raised here.
                if (value == null)
                {
                    _transactionBinding = null;
                    return;
                }
                _transactionBinding = value;
                if (!this.ImplicitTransactionUnbind && !this.ExplicitTransactionUnbind)
                    throw new ArgumentException();
            }
        }

        public bool ImplicitTransactionUnbind
        {
            // True when the binding text is "implicit unbind" ignoring case, so a null binding
            // reads false here and in ExplicitTransactionUnbind.
            get { return string.Compare(_transactionBinding, "implicit unbind", true) == 0; }
            set
            {
                // Setting false selects explicit unbind instead, so after any set exactly one of
                // the two reads true. Neither property raises Changed.
                if (value)
                    _transactionBinding = "implicit unbind";
                else
                    this.ExplicitTransactionUnbind = true;
            }
        }

        public bool ExplicitTransactionUnbind
        {
            // Mirror of ImplicitTransactionUnbind: setting false switches the binding to "implicit
            // unbind".
            get { return string.Compare(_transactionBinding, "explicit unbind", true) == 0; }
            set
            {
                if (value)
                    _transactionBinding = "explicit unbind";
                else
                    this.ImplicitTransactionUnbind = true;
            }
        }

        [SqlConnectionPropertyAlias("trustservercertificate")]
        public bool TrustServerCertificate
        {
            get { return _trustServerCertificate; }
            set
            {
                if (value == _trustServerCertificate)
                    return;
                _trustServerCertificate = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("type system version")]
        public string TypeSystemVersion
        {
            get { return _typeSystemVersion; }
            set
            {
                if (value == _typeSystemVersion)
                    return;
                _typeSystemVersion = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("user id")]
        [SqlConnectionPropertyAlias("uid")]
        public string UserName
        {
            get { return _userID; }
            set
            {
                if (value == _userID)
                    return;
                _userID = value;
                OnChange();
            }
        }

        /// <summary>
        /// Read-only; returns UserName when it equals one fixed name, compared ignoring case, and
        /// "dbo" for any other user, null included.
        /// </summary>
        public string SchemaName
        {
            get
            {
                if (string.Compare("drabetro sequel", UserName, true) == 0)
                    return UserName;
                else
                    return "dbo";
            }
        }

        [SqlConnectionPropertyAlias("user instance")]
        public bool UserInstance
        {
            get { return _userInstance; }
            set
            {
                if (value == _userInstance)
                    return;
                _userInstance = value;
                OnChange();
            }
        }

        [SqlConnectionPropertyAlias("workstation id")]
        [SqlConnectionPropertyAlias("wsid")]
        public string WorkstationID
        {
            get { return _workstationID; }
            set
            {
                if (value == _workstationID)
                    return;
                _workstationID = value;
                OnChange();
            }
        }
        #endregion

        #region Abstracted Properties (SQL Server)
        /// <summary>
        /// Parses the Address form "protocol:server\instance,port". For example,
        /// "tcp:db1\\sql,1500" gives "db1". A null Address throws here.
        /// </summary>
        [DefaultValue("localhost")]
        public string Server
        {
            get
            {
                var s = this.Address;
                var ix = s.IndexOf(':') + 1;
                var ix2 = s.IndexOfAny(new char[] { ',', '\\' }, ix);
                return ix2 < 0 ? s.Substring(ix) : s.Substring(ix, ix2 - ix);
            }
            set
            {
                // Rebuilds Address from the current Protocol, Port and Instance plus the new
                // server; null becomes an empty server name.
                this.SetAddress(this.Protocol, value ?? string.Empty, this.Port, this.Instance);
            }
        }

        [DefaultValue("tcp")]
        public string Protocol
        {
            // Text before the first ':' of Address, e.g. "tcp" for "tcp:db1"; null when Address is
            // null or has no ':'.
            get
            {
                var s = this.Address;
                if (s == null)
                    return null;
                var ix = s.IndexOf(':');
                return ix < 0 ? null : s.Substring(0, ix);
            }
            set
            {
                // Setting reads Server, so Address needs to be set first.
                this.SetAddress(value, this.Server, this.Port, this.Instance);
            }
        }

        [DefaultValue(1433)]
        public int Port
        {
            // Digits after the first ',' up to any following backslash, e.g. 1500 for "db1,1500";
            // 1433 when Address is null or has no comma.
            get
            {
                var s = this.Address;
                if (s == null)
                    return 1433;
                var c = s.IndexOf(',');
                if (c < 0)
                    return 1433;
                var c2 = s.IndexOf('\\', c);
                if (c2 > c)
                    s = s.Substring(c + 1, c2 - c - 1);
                else
                    s = s.Substring(c + 1);

                var x = 1433;
                int.TryParse(s, out x);
                return x;
            }
            set
            {
                // SetAddress writes no port for 1433, so setting 1433 removes the port from
                // Address.
                this.SetAddress(this.Protocol, this.Server, value, this.Instance);
            }
        }

        public string Instance
        {
            get
            {
                var s = this.Address;
                if (s == null)
                    return null;
                var ix = s.IndexOf('\\');
                // Everything after the first backslash, up to any comma, is the instance name.
                return ix < 0 ? null : s.Substring(ix + 1).Split(',')[0];
            }
            set
            {
                this.SetAddress(this.Protocol, this.Server, this.Port, value);
            }
        }


        /// <summary>
        /// Builds "protocol:server\instance,port". Port 1433, or a port of 0 or less, is left out.
        /// </summary>
        public void SetAddress(string protocol, string serverNameOrIPaddress, int tcpPort, string serviceInstance)
        {
            var sb = new StringBuilder();
            if (protocol != null && protocol.Length > 0)
            {
                sb.AppendFormat("{0}:", protocol);
            }
            sb.Append(serverNameOrIPaddress);
            // An instance already at the end of the server text is not added twice, e.g. server
            // "db1\sql" with instance "sql" stays "db1\sql".
            if (serviceInstance != null && serviceInstance.Length > 0 && !serverNameOrIPaddress.EndsWith(serviceInstance))
            {
                sb.AppendFormat(@"\{0}", serviceInstance);
            }
            // Likewise a ",port" already in the text is not repeated. For example ("tcp", "db1",
            // 1500, "sql") gives "tcp:db1\sql,1500", and port 1433 gives "tcp:db1\sql".
            if (tcpPort > 0 && tcpPort != 1433 && !sb.ToString().Contains(string.Format(",{0}", tcpPort)))
            {
                sb.AppendFormat(",{0}", tcpPort);
            }
            // Assigning Address raises one change, and only if the text differs.
            this.Address = sb.ToString();
        }
        #endregion

        #region Connection String Parsing
        public string ConnectionString
        {
            get
            {
                // Writes one key=value; pair per mapped property under the alias stored in _Props,
                // skipping values equal to their default. _Defaults has an entry for every
                // property in _Props, since MapAliases adds a type default when no DefaultValue
                // exists, so the lookup and the casts below find a value of the same type.
                var sb = new StringBuilder();

                foreach (var pi in _Props.Keys)
                {
                    var k = _Props[pi];
                    var val = this[k];
                    var dflt = _Defaults[pi];
                    if (val != null)
                    {
                        var t = val.GetType();
                        // Ints and bools are written only when they differ from the default, bools
                        // as true or false; e.g. Encrypt true gives "encrypt=true;", while Enlist
                        // true, its default, is left out.
                        if (t == typeof(int))
                        {
                            var ix = (int)val;
                            if (ix != (int)dflt)
                                sb.AppendFormat("{0}={1};", k, ix);
                        }
                        else if (t == typeof(bool))
                        {
                            var b = (bool)val;
                            if (b != (bool)dflt)
                                sb.AppendFormat("{0}={1};", k, b ? "true" : "false");
                        }
                        else
                        {
                            // Strings are skipped when empty or equal to the default ignoring
                            // case, so a null or empty property never appears. A value holding ';'
                            // is wrapped in double quotes with inner quotes doubled, e.g. a;"b
                            // becomes "a;""b", which the setter's parser reads back as a;"b.
                            var s = val.ToString();
                            if (string.Compare(s, dflt as string, true) != 0 && s.Length > 0)
                            {
                                if (s.IndexOf(';') >= 0)
                                    sb.AppendFormat("{0}=\"{1}\";", k, s.Replace("\"", "\"\""));
                                else
                                    sb.AppendFormat("{0}={1};", k, s);
                            }
                        }
                    }
                }

                return sb.ToString();
            }
            set
            {
                // Batches all assignments into one Changed and starts from the defaults, so keys
                // missing from the text take their default values; a null string leaves just the
                // defaults.
                this.BeginUpdate();
                this.Reset();
                if (value == null)
                {
                    this.EndUpdate();
                    return;
                }
                // colon is true while a key is being read; quote marks a value that began with a
                // double quote; lastQuote marks that the previous character was a quote added to
                // the value, so a following quote is dropped as the second of a doubled pair and a
                // following ';' ends the value.
                var key = string.Empty;
                var val = string.Empty;
                var colon = true;
                var quote = false;
                var lastQuote = false;

                foreach (var c in value)
                {
                    // Characters are collected into the key until '='. Later '=' characters belong
                    // to the value. The key, and a value that is not quoted, are trimmed when
                    // stored.
                    if (colon)
                    {
                        if (c == '=')
                        {
                            colon = false;
                            val = string.Empty;
                        }
                        else
                            key += c;
                    }
                    else if (c == '\"')
                    {
                        // Only a quote as the value's first character opens a quoted value; any
                        // later quote is treated as literal or doubled.
                        if (val.Length == 0 && !quote)
                        {
                            quote = true;
                        }
                        else if (lastQuote)
                            lastQuote = false;
                        else
                        {
                            val += c;
                            lastQuote = true;
                        }
                    }
                    else if (c == ';' && (!quote || lastQuote))
                    {
                        // A quoted value ends at its closing quote, which was taken in as a
                        // literal one.
                        if (quote)
                            val = val.Substring(0, val.Length - 1);
                        // Goes through the indexer, so the key is matched to an alias and the text
                        // converted to the property type; e.g. "Encrypt = yes;" sets Encrypt to
                        // true.
                        this[key.Trim()] = quote ? val : val.Trim();
                        colon = true;
                        quote = lastQuote = false;
                        key = string.Empty;
                    }
                    else
                    {
                        lastQuote = false;
                        val += c;
                    }
                }
                // The last pair needs no trailing ';'. Traced on Server=db1;Password="x""y": db1
                // is stored at the ';', the doubled quote collapses to one, and at the end the
                // closing quote is removed, giving x"y.
                if (!colon)
                    this[key.Trim()] = quote && lastQuote ? val.Substring(0, val.Length - 1) : val.Trim();

                this.EndUpdate();
            }
        }
        #endregion

        #region Extended Properties (key,value pairs)
        /// <summary>
        /// Lists the alias each mapped property is written under, then the extra keys.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                if (_Props == null)
                    fcSqlConnectionString.MapAliases();
                foreach (var k in _Props.Keys)
                    yield return _Props[k];
                foreach (var k in _extra.Keys)
                    yield return k;
            }
        }

        /// <summary>
        /// Null gives an empty string and a bool gives true or false in lower case.
        /// </summary>
        private string ToString(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is bool)
                return ((bool)value) ? "true" : "false";
            return value.ToString();
        }

        /// <summary>
        /// Non-int values are parsed from their text, which gives 0 when it does not parse, e.g.
        /// "12" gives 12 and "abc" gives 0.
        /// </summary>
        private int ToInt(object value)
        {
            if (value is int)
                return (int)value;
            var ix = 0;
            int.TryParse(value.ToString(), out ix);
            return ix;
        }

        /// <summary>
        /// Non-bool values go through bool.TryParse, so only true or false, ignoring case, parse;
        /// any other text gives false.
        /// </summary>
        private bool ToBool(object value)
        {
            if (value is bool)
                return (bool)value;
            var b = false;
            bool.TryParse(value.ToString(), out b);
            return b;
        }

        /// <summary>
        /// Keys with no alias, kept with their raw values and matched ignoring case; Reset clears
        /// it.
        /// </summary>
        private Dictionary<string, object> _extra = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);

        public object this[string key]
        {
            get
            {
                // Keys are matched against aliases ignoring case, so "SERVER" and "Data Source"
                // both reach Address; other keys are read from _extra, and an unknown key reads as
                // null.
                if (_Aliases.ContainsKey(key))
                    return _Aliases[key].GetValue(this, _NullArray);
                if (_extra.ContainsKey(key))
                    return _extra[key];
                return null;
            }
            set
            {
                if (_Aliases.ContainsKey(key))
                {
                    var pi = _Aliases[key];
                    // The text is converted to the property type, so "abc" for an int throws
                    // FormatException; a bool also takes yes, no and sspi. The property setter
                    // raises its own change, so this path returns before OnChange.
                    if (pi.PropertyType == typeof(bool) && value is string && Regex.IsMatch((string)value, "^(yes|no|sspi)$", RegexOptions.IgnoreCase))
                        value = string.Compare((string)value, "no", true) != 0;
                    value = Convert.ChangeType(value, pi.PropertyType);
                    pi.SetValue(this, value, _NullArray);
                    return;
                }
                else
                {
                    // Unknown keys keep the value as given, unconverted, and raise a change even
                    // when the value is unchanged.
                    if (_extra.ContainsKey(key))
                        _extra[key] = value;
                    else
                        _extra.Add(key, value);
                }
                OnChange();
            }
        }
        #endregion

        #region Utility Methods
        private string GetApplicationName()
        {
            // Uses the entry assembly, or this assembly when there is none. The first product or
            // title attribute met is returned; without either, the text before the first ',' of
            // the full name, the assembly's simple name, is used.
            var asm = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            foreach (var attr in asm.GetCustomAttributes(true))
            {
                if (attr is AssemblyProductAttribute)
                {
                    return (attr as AssemblyProductAttribute).Product;
                }
                else if (attr is AssemblyTitleAttribute)
                {
                    return (attr as AssemblyTitleAttribute).Title;
                }
            }
            var s = asm.FullName.Split(',', '=');
            return s[0];
        }

        public void Reset()
        {
            // Sets each property in _Defaults through reflection; that includes Server, Protocol
            // and Port, which carry DefaultValue, so their setters rebuild Address through
            // SetAddress. Extra keys are then cleared and ApplicationName and WorkstationID filled
            // from the running assembly and the machine. The Begin/End pair turns these many
            // changes into at most one Changed.
            this.BeginUpdate();
            foreach (var pi in _Defaults.Keys)
                pi.SetValue(this, _Defaults[pi], null);

            _extra.Clear();

            this.ApplicationName = this.GetApplicationName();
            this.WorkstationID = Environment.MachineName;
            this.EndUpdate();
        }

        /// <summary>
        /// Scans the public properties once and fills the static maps: _Aliases from each alias to
        /// its property, _Props from each property to the first alias met, and _Defaults from each
        /// property with an alias or a DefaultValue to its default. A property with aliases but no
        /// DefaultValue gets false, 0 or null by type, e.g. Encrypt gets false and MaxPoolSize 0.
        /// Properties with neither attribute, such as Instance, are in no map.
        /// </summary>
        private static void MapAliases()
        {
            _Aliases = new Dictionary<string, PropertyInfo>(StringComparer.CurrentCultureIgnoreCase);
            _Props = new Dictionary<PropertyInfo, string>();
            _Defaults = new Dictionary<PropertyInfo, object>();
            foreach (var pi in typeof(fcSqlConnectionString).GetProperties())
            {
                var found = false;
                foreach (object attr in pi.GetCustomAttributes(false))
                {

                    if (attr is SqlConnectionPropertyAliasAttribute)
                    {
                        found = true;
                        var key = (attr as SqlConnectionPropertyAliasAttribute).Alias;
                        // Dictionary.Add throws when two attributes give the same alias, compared
                        // ignoring case.
                        _Aliases.Add(key, pi);
                        if (!_Props.ContainsKey(pi))
                            _Props.Add(pi, key);
                    }
                    else if (attr is DefaultValueAttribute)
                    {
                        found = true;
                        if (!_Defaults.ContainsKey(pi))
                            _Defaults.Add(pi, (attr as DefaultValueAttribute).Value);
                    }
                }
                if (found && !_Defaults.ContainsKey(pi))
                {
                    if (pi.PropertyType == typeof(bool))
                        _Defaults.Add(pi, false);
                    else if (pi.PropertyType == typeof(int))
                        _Defaults.Add(pi, 0);
                    else
                        _Defaults.Add(pi, null);
                }
            }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// _inUpdate counts open BeginUpdate calls; _hasQueuedUpdates records that a change
        /// happened while the count was above zero.
        /// </summary>
        private int _inUpdate;
        private bool _hasQueuedUpdates;
        /// <summary>
        /// While an update is open the change is only recorded; otherwise Changed is invoked after
        /// the lock is released.
        /// </summary>
        protected virtual void OnChange()
        {
            Monitor.Enter(this);
            try
            {
                if (_inUpdate > 0)
                {
                    _hasQueuedUpdates = true;
                    return;
                }
            }
            finally
            {
                Monitor.Exit(this);
            }

            if (this.Changed != null)
                this.Changed(this, null);
        }

        public void BeginUpdate()
        {
            Monitor.Enter(this);
            try
            {
                // Only the outermost call clears the queued flag, so nested pairs share one flag.
                // For example the ConnectionString setter opens level 1, Reset opens level 2 and
                // closes back to 1 without firing, and the final EndUpdate at 0 raises one Changed
                // if anything changed.
                if (Interlocked.Increment(ref _inUpdate) == 1)
                    _hasQueuedUpdates = false;
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each BeginUpdate needs one EndUpdate. The queued OnChange runs while this thread still
        /// holds the monitor, which Monitor allows because it is re-entrant, so handlers run under
        /// the lock.
        /// </summary>
        public void EndUpdate()
        {
            Monitor.Enter(this);
            try
            {
                if (Interlocked.Decrement(ref _inUpdate) == 0 && _hasQueuedUpdates)
                    OnChange();
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        #endregion

        #region Static Utility Members
        /// <summary>
        /// Applies "key=value" strings through the indexer, splitting at the first '=', so
        /// "pwd=a=b" sets a=b; entries with no '=' are ignored. Unlike the ConnectionString setter
        /// it neither resets first nor batches changes.
        /// </summary>
        public void ProcessParameters(string[] param)
        {
            foreach (var parameter in param)
            {
                var ix = parameter.IndexOf('=');
                if (ix >= 0)
                {
                    this[parameter.Substring(0, ix)] = parameter.Substring(ix + 1);
                }
            }
        }

        /// <summary>
        /// Empty index-argument array for PropertyInfo.GetValue and SetValue.
        /// </summary>
        private static object[] _NullArray = new object[0];
        /// <summary>
        /// Shared by all instances and filled by MapAliases; alias lookups ignore case under the
        /// current culture.
        /// </summary>
        private static Dictionary<string, PropertyInfo> _Aliases;
        private static Dictionary<PropertyInfo, string> _Props;
        private static Dictionary<PropertyInfo, object> _Defaults;
        #endregion
    }
}
