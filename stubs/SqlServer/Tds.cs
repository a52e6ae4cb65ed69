// Stands in for SQL Server: the TDS 7.4 messages that System.Data.SqlClient exchanges with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Reads and writes TDS messages: an 8-byte header per packet, the last packet of a message
    /// marked end of message.
    /// </summary>
    class TdsStream
    {
        public const byte SqlBatch = 1, Rpc = 3, Reply = 4, Login7 = 16, PreLogin = 18;
        private readonly NetworkStream stream;
        public int PacketSize = 4096;

        public TdsStream(NetworkStream stream) { this.stream = stream; }

        private void ReadExactly(byte[] buffer, int count)
        {
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) throw new EndOfStreamException();
                read += n;
            }
        }

        /// <summary>
        /// The status of the last message's first packet (0x08: the client resets the connection).
        /// </summary>
        public byte Status;

        public byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            while (true)
            {
                ReadExactly(header, 8);
                if (message.Length == 0) Status = header[1];
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                ReadExactly(body, body.Length);
                message.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0) return message.ToArray();
            }
        }

        public void WriteMessage(byte type, byte[] data)
        {
            int max = PacketSize - 8, offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                byte[] packet = new byte[n + 8];
                packet[0] = type;
                packet[1] = (byte)(offset + n >= data.Length ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
        }
    }

    /// <summary>
    /// The tokens of a reply: results, messages and done markers.
    /// </summary>
    class TdsWriter
    {
        public readonly MemoryStream Buffer = new MemoryStream();
        private readonly BinaryWriter w;
        public TdsWriter() { w = new BinaryWriter(Buffer, Encoding.Unicode); }

        public void BVarchar(string s) { s = s ?? ""; w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        public void UsVarchar(string s) { s = s ?? ""; w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        private void Token(byte token, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter b = new BinaryWriter(ms);
            body(b);
            w.Write(token);
            w.Write((ushort)ms.Length);
            w.Write(ms.ToArray());
        }

        private static void BVar(BinaryWriter b, string s) { b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }
        private static void UsVar(BinaryWriter b, string s) { b.Write((ushort)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }

        public void LoginAck()
        {
            // Always reports TDS 7.4 and a fixed program name and version, where SQL Server sends
            // its own name and build.
            Token(0xAD, b => { b.Write((byte)1); b.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(b, "SQL Server stand-in"); b.Write(new byte[] { 16, 0, 0, 0 }); });
        }

        public void EnvChange(byte type, string value, string old)
        {
            Token(0xE3, b => { b.Write(type); BVar(b, value); BVar(b, old); });
        }

        public void Collation()
        {
            // Sends the same collation whatever the database, where SQL Server sends the collation
            // of the database in use.
            Token(0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); b.Write((byte)0); });
        }

        /// <summary>
        /// An error (class 11 and up) or a message such as PRINT's (class 0).
        /// </summary>
        public void Message(bool error, int number, byte severity, string text, int line)
        {
            Token(error ? (byte)0xAA : (byte)0xAB, b =>
            {
                b.Write(number); b.Write((byte)1); b.Write(severity);
                UsVar(b, text); BVar(b, "127.0.0.1"); BVar(b, ""); b.Write(line);
            });
        }

        public void Done(ushort status, long rows, byte token = 0xFD)
        {
            // The current-command field is always 0xC1, whatever the statement was, where SQL
            // Server sends the code of the command that ran.
            w.Write(token); w.Write(status); w.Write((ushort)0xC1); w.Write(rows);
        }

        public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

        // Column types: the kind decides both the metadata and how values are written.
        // A decimal kind carries its scale: Decimal + scale.
        public enum Kind { TinyInt, SmallInt, Int, BigInt, Float, Bit, DateTime, Guid, Text, Binary, Decimal = 100 }

        public void ColumnMetadata(IList<KeyValuePair<string, Kind>> columns)
        {
            w.Write((byte)0x81); w.Write((ushort)columns.Count);
            foreach (var c in columns)
            {
                // Every column gets user type 0 and the same flags, and every decimal gets
                // precision 38, where SQL Server reports each column's own nullability, flags and
                // precision.
                w.Write(0); w.Write((ushort)0x0009);
                if (c.Value >= Kind.Decimal) { w.Write((byte)0x6A); w.Write((byte)17); w.Write((byte)38); w.Write((byte)(c.Value - Kind.Decimal)); BVarchar(c.Key); continue; }
                switch (c.Value)
                {
                    case Kind.TinyInt: w.Write((byte)0x26); w.Write((byte)1); break;
                    case Kind.SmallInt: w.Write((byte)0x26); w.Write((byte)2); break;
                    case Kind.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                    case Kind.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                    case Kind.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                    case Kind.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                    case Kind.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                    case Kind.Guid: w.Write((byte)0x24); w.Write((byte)16); break;
                    case Kind.Binary: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
                    default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
                }
                BVarchar(c.Key);
            }
        }

        private void Plp(byte[] data)
        {
            w.Write((long)data.Length);
            if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
            w.Write(0);
        }

        public void Row(IList<KeyValuePair<string, Kind>> columns, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < columns.Count; i++)
            {
                object v = values[i];
                Kind kind = columns[i].Value;
                bool isNull = v == null || v is DBNull;
                if (kind == Kind.Text || kind == Kind.Binary)
                {
                    if (isNull) { w.Write(-1L); continue; }
                    Plp(kind == Kind.Binary ? (v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v))) : Encoding.Unicode.GetBytes(Values.Text(v)));
                    continue;
                }
                if (isNull) { w.Write((byte)0); continue; }
                if (kind >= Kind.Decimal)
                {
                    // Sign, then the value times ten to the scale as a 128-bit integer.
                    decimal d = decimal.Round(Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture), kind - Kind.Decimal);
                    int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, kind - Kind.Decimal)));
                    w.Write((byte)17); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                    continue;
                }
                try
                {
                    switch (kind)
                    {
                        case Kind.TinyInt: w.Write((byte)1); w.Write(Convert.ToByte(v)); break;
                        case Kind.SmallInt: w.Write((byte)2); w.Write(Convert.ToInt16(v)); break;
                        case Kind.Int: w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
                        case Kind.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
                        case Kind.Float: w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
                        case Kind.Bit: w.Write((byte)1); w.Write((byte)(Values.Bool(v) ? 1 : 0)); break;
                        case Kind.DateTime:
                            DateTime d = Values.Date(v);
                            w.Write((byte)8); w.Write((d.Date - new DateTime(1900, 1, 1)).Days); w.Write((int)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)); break;
                        case Kind.Guid: w.Write((byte)16); w.Write(Values.Guid(v).ToByteArray()); break;
                    }
                }
                catch (FormatException) { w.Write((byte)0); }
            }
        }
    }

    /// <summary>
    /// Conversions between SQLite's stored values and the types of SQL Server.
    /// </summary>
    static class Values
    {
        public static string Text(object v) { return v is byte[] b ? Convert.ToBase64String(b) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static bool Bool(object v) { return v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v) != 0; }
        public static DateTime Date(object v) { return v is string s ? DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : DateTime.FromOADate(Convert.ToDouble(v)); }
        public static Guid Guid(object v) { return v is byte[] b && b.Length == 16 ? new System.Guid(b) : System.Guid.Parse(Convert.ToString(v)); }
    }
}
