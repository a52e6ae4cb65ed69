// Stands in for SQL Server: a TDS server on 127.0.0.1 that keeps each database as a SQLite file.
// Usage: SqlServer <port> <data folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
            Directory.CreateDirectory(folder);
            // Listens only on the loopback address and the given port, unlike SQL Server, which
            // can also take connections on other network interfaces.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port + ", data in " + folder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, folder).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>
    /// One client connection: pre-login, login, then batches and RPC calls until it closes.
    /// </summary>
    class Session
    {
        private readonly TcpClient client;
        private readonly TdsStream tds;
        private readonly Engine engine;

        public Session(TcpClient client, string folder)
        {
            this.client = client;
            tds = new TdsStream(client.GetStream());
            engine = new Engine(folder);
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] data = tds.ReadMessage(out type);
                    // A connection taken again from the client's pool starts afresh, as after
                    // its login.
                    if ((tds.Status & 0x08) != 0) engine.Reset();
                    switch (type)
                    {
                        case TdsStream.PreLogin: tds.WriteMessage(TdsStream.Reply, PreLoginReply()); break;
                        case TdsStream.Login7: tds.WriteMessage(TdsStream.Reply, Login(data)); break;
                        case TdsStream.SqlBatch: tds.WriteMessage(TdsStream.Reply, engine.Batch(Encoding.Unicode.GetString(data, HeadersLength(data), data.Length - HeadersLength(data)), null)); break;
                        case TdsStream.Rpc: tds.WriteMessage(TdsStream.Reply, Rpc(data)); break;
                        // An attention message (type 6) gets a plain DONE with no
                        // attention-acknowledged status bit, unlike SQL Server, which sets that
                        // bit on the DONE that ends the cancelled request.
                        case 6: tds.WriteMessage(TdsStream.Reply, Done()); break;
                        // A transaction manager request (type 14) is answered with a plain DONE
                        // and neither begins nor commits anything, unlike SQL Server, which
                        // carries out the request and reports the transaction through an
                        // environment change.
                        case 14: tds.WriteMessage(TdsStream.Reply, Done()); break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException)
            {
            }
            finally
            {
                engine.Dispose();
                client.Close();
            }
        }

        private static byte[] Done() { TdsWriter w = new TdsWriter(); w.Done(0, 0); return w.Buffer.ToArray(); }

        private static int HeadersLength(byte[] data) { return data.Length >= 4 ? BitConverter.ToInt32(data, 0) : 0; }

        /// <summary>
        /// Version, no encryption, no instance, no thread id, no MARS.
        /// </summary>
        private static byte[] PreLoginReply()
        {
            byte[] options = { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF };
            MemoryStream ms = new MemoryStream();
            ms.Write(options, 0, options.Length);
            ms.Write(new byte[] { 16, 0, 0, 0, 0, 0 }, 0, 6);
            ms.WriteByte(2);
            ms.WriteByte(0);
            ms.WriteByte(0);
            return ms.ToArray();
        }

        private static string LoginField(byte[] data, int at)
        {
            int offset = BitConverter.ToUInt16(data, at), length = BitConverter.ToUInt16(data, at + 2);
            return Encoding.Unicode.GetString(data, offset, length * 2);
        }

        private byte[] Login(byte[] data)
        {
            // Only the user name and database name are read from the login record and no password
            // is checked, so any login to an existing database succeeds, unlike SQL Server, which
            // authenticates the login first.
            string user = LoginField(data, 40), database = LoginField(data, 68);
            TdsWriter w = new TdsWriter();
            if (database.Length == 0) database = "master";
            if (!engine.Use(database, user))
            {
                w.Message(true, 4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.", 1);
                w.Message(true, 18456, 14, "Login failed for user '" + user + "'.", 1);
                w.Done(2, 0);
                return w.Buffer.ToArray();
            }
            w.EnvChange(1, database, "master");
            w.Collation();
            w.LoginAck();
            // The packet size is always reported as 4096, whatever size the client asked for.
            w.EnvChange(4, "4096", "4096");
            w.Done(0, 0);
            return w.Buffer.ToArray();
        }

        /// <summary>
        /// A procedure call: sp_executesql runs its statement with the parameters, other names
        /// run the stand-in's own procedures.
        /// </summary>
        private byte[] Rpc(byte[] data)
        {
            RpcReader r = new RpcReader(data, HeadersLength(data));
            string name = r.ProcName();
            Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<object> positional = new List<object>();
            while (r.More)
            {
                string pname = r.ParamName();
                object value = r.Value();
                if (pname.Length > 0) parameters[pname] = value; else positional.Add(value);
            }
            if (name == "10" || name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = positional.Count > 0 ? Convert.ToString(positional[0]) : Convert.ToString(parameters["@stmt"]);
                parameters.Remove("@stmt");
                parameters.Remove("@params");
                return engine.Batch(sql, parameters);
            }
            return engine.Procedure(name, parameters);
        }
    }

    /// <summary>
    /// Reads the procedure name and the parameters of an RPC request.
    /// </summary>
    class RpcReader
    {
        private readonly byte[] d;
        private int p;
        public RpcReader(byte[] data, int start) { d = data; p = start; }
        public bool More { get { return p < d.Length && d[p] != 0x80 && d[p] != 0xFF; } }

        private ushort U16() { ushort v = BitConverter.ToUInt16(d, p); p += 2; return v; }
        private string Chars(int n) { string s = Encoding.Unicode.GetString(d, p, n * 2); p += n * 2; return s; }

        public string ProcName()
        {
            ushort length = U16();
            string name = length == 0xFFFF ? U16().ToString() : Chars(length);
            p += 2;
            return name;
        }

        public string ParamName()
        {
            int length = d[p++];
            string name = Chars(length);
            p++;
            return name;
        }

        public object Value()
        {
            byte type = d[p++];
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E: case 0x28: case 0x29: case 0x2A:
                    {
                        if (type == 0x28) { int n0 = d[p++]; if (n0 == 0) return null; DateTime day = new DateTime(1, 1, 1).AddDays(d[p] | d[p + 1] << 8 | d[p + 2] << 16); p += 3; return day; }
                        byte maxLength = type == 0x29 || type == 0x2A ? (byte)0 : d[p++];
                        byte scale = type == 0x29 || type == 0x2A ? d[p++] : (byte)0;
                        int n = d[p++];
                        if (n == 0) { return null; }
                        byte[] v = new byte[n];
                        Array.Copy(d, p, v, 0, n);
                        p += n;
                        switch (type)
                        {
                            case 0x26: return n == 1 ? v[0] : n == 2 ? BitConverter.ToInt16(v, 0) : n == 4 ? BitConverter.ToInt32(v, 0) : (object)BitConverter.ToInt64(v, 0);
                            case 0x68: return v[0] != 0;
                            case 0x6D: return n == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                            case 0x24: return new Guid(v);
                            case 0x6E: return n == 4 ? BitConverter.ToInt32(v, 0) / 10000m : ((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
                            case 0x6F: return n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2)) : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(BitConverter.ToInt32(v, 4) / 0.3);
                            default:
                                {
                                    byte[] ticks = new byte[8];
                                    Array.Copy(v, 0, ticks, 0, n - 3);
                                    long t = BitConverter.ToInt64(ticks, 0);
                                    for (int i = scale; i < 7; i++) t *= 10;
                                    return new DateTime(1, 1, 1).AddDays(v[n - 3] | v[n - 2] << 8 | v[n - 1] << 16).AddTicks(t);
                                }
                        }
                    }
                case 0x6A: case 0x6C:
                    {
                        p++;
                        byte scale = d[++p];
                        p++;
                        int n = d[p++];
                        if (n == 0) return null;
                        bool positive = d[p] == 1;
                        byte[] mag = new byte[16];
                        Array.Copy(d, p + 1, mag, 0, n - 1);
                        p += n;
                        decimal value = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, scale);
                        return value;
                    }
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                    {
                        ushort max = U16();
                        if (type != 0xA5 && type != 0xAD) p += 5;
                        byte[] bytes;
                        if (max == 0xFFFF)
                        {
                            long total = BitConverter.ToInt64(d, p); p += 8;
                            if (total == -1) return null;
                            MemoryStream ms = new MemoryStream();
                            while (true) { int chunk = BitConverter.ToInt32(d, p); p += 4; if (chunk == 0) break; ms.Write(d, p, chunk); p += chunk; }
                            bytes = ms.ToArray();
                        }
                        else
                        {
                            ushort n = U16();
                            if (n == 0xFFFF) return null;
                            bytes = new byte[n]; Array.Copy(d, p, bytes, 0, n); p += n;
                        }
                        if (type == 0xA5 || type == 0xAD) return bytes;
                        return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        int max = BitConverter.ToInt32(d, p); p += 4;
                        if (type != 0x22) p += 5;
                        int tableParts = d[p++];
                        for (int i = 0; i < tableParts; i++) { int l = U16(); p += l * 2; }
                        if (d[p++] == 0) return null;
                        p += 24;
                        int n = BitConverter.ToInt32(d, p); p += 4;
                        byte[] bytes = new byte[n]; Array.Copy(d, p, bytes, 0, n); p += n;
                        return type == 0x22 ? bytes : type == 0x63 ? Encoding.Unicode.GetString(bytes) : (object)Encoding.Latin1.GetString(bytes);
                    }
                default:
                    // Parameter types not handled above, such as table-valued, XML or sql_variant
                    // parameters, throw here, where SQL Server accepts them.
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }
    }
}
