/*
 * Queries DNS through the Windows dnsapi.dll DnsQuery_W function and turns the native linked list
 * of result records into an ArrayList of DNS objects. Each DNS object holds a record type and a
 * boxed struct with that record's data. Lookup is the only place that makes the native call: it
 * marshals each record header into Record, lets GetData read the type-specific data that follows
 * the header, and follows pNext until it is zero. LookupAll, LookupMX and LookupA fix the record
 * type and the TREAT_AS_FQDN option, and MXComparer orders MX data by preference for callers that
 * sort the results.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections;


namespace SelveVik
{

    public class DNS
    {

        #region DNS.dll Part
        /// <summary>
        /// Native query entry point; Lookup passes the record type as a short and the options as an
        /// int, and on success receives through prr the address of the first record of a native
        /// linked list.
        /// </summary>
        [DllImport("dnsapi.dll", EntryPoint = "DnsQuery_W")]
        static extern int DnsQuery(
            [MarshalAs(UnmanagedType.LPWStr)]String lpstrName,
            [MarshalAs(UnmanagedType.U2)]short wType,
            [MarshalAs(UnmanagedType.U4)]int fOptions,
            [MarshalAs(UnmanagedType.U4)]int t1,
            ref IntPtr prr,
            [MarshalAs(UnmanagedType.U4)]int t3
            );

        /// <summary>
        /// Resolver configuration query; Length goes by reference, so the native call can both read
        /// and write it.
        /// </summary>
        [DllImport("dnsapi.dll", EntryPoint = "DnsQueryConfig_W")]
        static extern int DnsQueryConfig(
            [MarshalAs(UnmanagedType.U4)]int Config,
            [MarshalAs(UnmanagedType.U4)]int Flag,
            [MarshalAs(UnmanagedType.LPWStr)]String AdapterName,
            [MarshalAs(UnmanagedType.U4)]int Zero,
            [MarshalAs(UnmanagedType.U4)]IntPtr Result,
            [MarshalAs(UnmanagedType.U4)]ref int Length
            );

        /// <summary>
        /// DNS record type codes; Lookup casts the chosen member to short for wType, so a code
        /// above 0x7FFF such as WINS = 0xFF01 becomes the negative short -255 but keeps the same 16
        /// bits.
        /// </summary>
        public enum Records_Enum : ushort
        {
            A = 0x0001, NS = 0x0002, MD = 0x0003, MF = 0x0004, CNAME = 0x0005, SOA = 0x0006, MB = 0x0007, MG = 0x0008, MR = 0x0009, NULL = 0x000A,
            WKS = 0x000B, PTR = 0x000C, HINFO = 0x000D, MINFO = 0x000E, MX = 0x000F, TEXT = 0x0010, RP = 0x0011, AFSDB = 0x0012, X25 = 0x0013, ISDN = 0x0014,
            RT = 0x0015, NSAP = 0x0016, NSAPPTR = 0x0017, SIG = 0x0018, KEY = 0x0019, PX = 0x001A, GPOS = 0x001B, AAAA = 0x001C, LOC = 0x001D, NXT = 0x001E,
            SRV = 0x0021, ATMA = 0x0022, NBSTAT = 0xFF02, TKEY = 0x00F9, TSIG = 0x00FA, MAILB = 0x00FD, MAILA = 0x00FE, ANY = 0x00ff,
            WINS = 0xFF01, WINSR = 0xFF02, ALL = 0x00ff, AXFR = 0x00fc, IXFR = 0x00fb
        };

        /// <summary>
        /// Option bits that can be OR-ed together; Lookup casts the value to int, which keeps the
        /// low 32 bits, so RESERVED = 0xff000000 still reaches the native call as those bits.
        /// </summary>
        public enum Query_Enum : long
        {
            STANDARD = 0x00000000,
            ACCEPT_TRUNCATED_RESPONSE = 0x00000001,
            USE_TCP_ONLY = 0x00000002,
            NO_RECURSION = 0x00000004,
            BYPASS_CACHE = 0x00000008,
            CACHE_ONLY = 0x00000010,
            SOCKET_KEEPALIVE = 0x00000100,
            TREAT_AS_FQDN = 0x00001000,
            ALLOW_EMPTY_AUTH_RESPONSE = 0x00010000,
            DONT_RESET_TTL_VALUES = 0x00100000,
            RESERVED = 0xff000000
        }
        #endregion

        #region record classes

        /// <summary>
        /// Managed layouts for the type-specific data part of a native record; GetData reads one of
        /// them from the bytes right after the Record header. Only the layouts named in GetData's
        /// switch are ever filled by Lookup.
        /// </summary>
        public class Records
        {
            public struct A
            {
                /// <summary>
                /// The four IPv4 address bytes as they lie in memory; DirectSmtp passes this value
                /// through uint to IPAddress, whose long constructor takes the first address byte
                /// from the lowest-order byte.
                /// </summary>
                public int IpAddress;
            };

            public struct AAAA
            {
                public Records.IP6_ADDRESS Ip6Address;
            };

            public struct ATMA
            {
                public byte AddressType;
                public string Address;
            };

            /// <summary>
            /// Eight 16-bit words of an IPv6 address, in memory order.
            /// </summary>
            public struct IP6_ADDRESS
            {
                public short IP6Word1;
                public short IP6Word2;
                public short IP6Word3;
                public short IP6Word4;
                public short IP6Word5;
                public short IP6Word6;
                public short IP6Word7;
                public short IP6Word8;
            };

            public struct KEY
            {
                public short wFlags;
                public byte chProtocol;
                public byte chAlgorithm;
                public byte Key;
            };

            public struct LOC
            {
                public short wVersion;
                public short wSize;
                public short wHorPrec;
                public int dwLatitude;
                public int dwLongitude;
                public int dwAltitude;
            };

            public struct MINFO
            {
                public string pNameMailbox;
                public string pNameErrorsMailbox;
            };

            /// <summary>
            /// Unicode CharSet makes the string field marshal from a pointer to a wide string,
            /// matching the strings returned by the wide-character DnsQuery_W.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct MX
            {
                public string pNameExchange;
                /// <summary>
                /// Lower values are preferred; MXComparer sorts on this field.
                /// </summary>
                public short wPreference;
                public short wPad;
            };

            public struct NULL
            {
                public int dwByteCount;
                public string pData;
            };

            public struct NXT
            {
                public string pNameNext;
                public byte bTypeBitMap;
            };

            /// <summary>
            /// A single host-name pointer; GetData uses this layout for NS and CNAME data as well
            /// as PTR.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct PTR
            {
                public string pNameHost;
            };

            public struct SIG
            {
                public string pNameSigner;
                public short wTypeCovered;
                public byte chAlgorithm;
                public byte chLabelCount;
                public int dwOriginalTtl;
                public int dwExpiration;
                public int dwTimeSigned;
                public short wKeyTag;
                public short Pad;
                public byte Signature;			// 1st element of variable length 
                // byte array
            };

            public struct SOA
            {
                public string pNamePrimaryServer;
                public string pNameAdministrator;
                public int dwSerialNo;
                public int dwRefresh;
                public int dwRetry;
                public int dwExpire;
                public int dwDefaultTtl;
            };

            public struct SRV
            {
                public string pNameNext;
                public short wPriority;
                public short wWeight;
                public short wPort;
                public short Pad;
            };

            public struct TKEY
            {
                public string pNameAlgorithm;
                public IntPtr pAlgorithmPacket;
                public IntPtr pKey;
                public IntPtr pOtherData;
                public int dwCreateTime;
                public int ExpireTime;
                public short wMode;
                public short wError;
                public short wKeyLength;
                public short wOtherLength;
                public char cAlgNameLength;
                public bool bPacketPointers;
            };

            public struct TSIG
            {
                public string pNameAlgorithm;
                public IntPtr pAlgorithmPacket;
                public IntPtr pKey;
                public IntPtr pOtherData;
                public Int64 i64CreateTime;
                public short wFudgeTime;
                public short wOriginalXid;
                public short wError;
                public short wKeyLength;
                public short wOtherLength;
                public char cAlgNameLength;
                public bool bPacketPointers;
            };

            public struct TXT
            {
                public int dwstringCount;
                public string pstringArray;
            };

            public struct WINS
            {
                public int dwMappingFlag;
                public int dwLookupTimeout;
                public int dwCacheTimeout;
                public int cWinsServerCount;
                public int WinsServers;
            };

            public struct WINSR
            {
                public int dwMappingFlag;
                public int dwLookupTimeout;
                public int dwCacheTimeout;
                public string pNameResultDomain;
            }
        }
        #endregion


        /// <summary>
        /// Header of each native result record, read with Marshal.PtrToStructure. Its marshaled
        /// size is the offset at which GetData starts reading the record's data, so adding,
        /// removing or resizing a field here moves every data read.
        /// </summary>
        private struct Record
        {
            /// <summary>
            /// Address of the next record, zero at the end of the list; Lookup's loop stops on
            /// zero.
            /// </summary>
            public IntPtr pNext;

            public string pName;

            [MarshalAs(UnmanagedType.U2)]
            public Records_Enum wType;
            [MarshalAs(UnmanagedType.U2)]
            public short wDataLength;
            public Record_FLAGS flags;

            [MarshalAs(UnmanagedType.U4)]
            public int dwTtl;
            [MarshalAs(UnmanagedType.U4)]
            public int dwReserved;



            /// <summary>
            /// DW and S are two names for the same four bytes, both at offset 0.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            public struct Record_FLAGS
            {
                [MarshalAs(UnmanagedType.U4)]
                [FieldOffset(0)]
                public int DW;		// flags as DWORD

                [MarshalAs(UnmanagedType.U4)]
                [FieldOffset(0)]
                public int S;
            };
        }


        /// <summary>
        /// Set by Lookup from the native record header; DirectSmtp checks it before casting
        /// dnsData.
        /// </summary>
        public Records_Enum dnsType;
        /// <summary>
        /// Boxed record struct chosen by wType in GetData, or null for types GetData does not
        /// handle.
        /// </summary>
        public Object dnsData;


        /// <summary>
        /// Private, so instances come only from Lookup.
        /// </summary>
        private DNS() { }

        /// <summary>
        /// Asks for every record type (ANY) for the name.
        /// </summary>
        public static ArrayList LookupAll(string strDomain)
        {
            return Lookup(strDomain, Records_Enum.ANY, Query_Enum.TREAT_AS_FQDN);
        }

        /// <summary>
        /// Shared instance that DirectSmtp.Send passes to ArrayList.Sort.
        /// </summary>
        public static MXComparer DefaultComparer = new MXComparer();

        public class MXComparer : IComparer
        {
            #region IComparer Members

            /// <summary>
            /// Both arguments must be boxed Records.MX values, or the cast throws. Preferences 10
            /// and 20 give -10, so the lower preference sorts first; the short operands are widened
            /// to int, so the subtraction cannot overflow.
            /// </summary>
            public int Compare(object x, object y)
            {
                return ((Records.MX)x).wPreference - ((Records.MX)y).wPreference;
            }

            #endregion
        }

        /// <summary>
        /// Tries the MX query up to three times and returns the first non-empty result. Lookup
        /// always returns a list, so after three empty tries the third empty list comes back rather
        /// than null.
        /// </summary>
        public static ArrayList LookupMX(string strDomain)
        {
            ArrayList ret = null;
            for (int i = 0; i < 3; i++)
            {
                ret = Lookup(strDomain, Records_Enum.MX, Query_Enum.TREAT_AS_FQDN);
                if (ret.Count > 0)
                {
                    return ret;
                }
            }
            return ret;
        }

        public static ArrayList LookupA(string strDomain)
        {
            return Lookup(strDomain, Records_Enum.A, Query_Enum.TREAT_AS_FQDN);
        }

        /// <summary>
        /// Returns an empty list when the native status is not zero. If marshaling throws partway
        /// through the chain, the exception goes to Trace and the records read so far are still
        /// returned.
        /// </summary>
        public static ArrayList Lookup(string strDomain, Records_Enum dnstype, Query_Enum querytype)
        {
            IntPtr pQueryResultsSet = IntPtr.Zero;
            Record record;
            DNS ret;

            // Data is passed by ref to GetData, which replaces it for every record, so each list
            // entry gets its own boxed struct.
            Object Data = new object();
            ArrayList retar = new ArrayList();



            try
            {
                int ir = DnsQuery(strDomain, (short)dnstype, (int)querytype, 0, ref pQueryResultsSet, 0);
                // zero == no error!

                if (ir == 0)
                {
                    IntPtr pt = pQueryResultsSet;

                    do
                    {
                        record = (Record)Marshal.PtrToStructure(pt, typeof(Record));
                        // Passes the record's own address; GetData moves past the header to find
                        // the data.
                        DNS.GetData(pt.ToInt64(), ref record, ref Data);

                        ret = new DNS();
                        ret.dnsType = record.wType;
                        ret.dnsData = Data;
                        retar.Add(ret);


                        pt = record.pNext;
                    } while (pt.ToInt64() != 0);
                }
            }
            catch (Exception ex)
            {
                Trace.Write(ex);
            }

            return retar;
        }

        /// <summary>
        /// ptr is the record's address; adding the marshaled size of the header gives the start of
        /// the data block that the switch reads.
        /// </summary>
        private static void GetData(long ptr, ref Record dnsrec, ref Object Data)
        {
            ptr += Marshal.SizeOf(dnsrec);

            switch (dnsrec.wType)
            {
                case Records_Enum.A: Data = (Records.A)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.A)); break;

                // NS, CNAME and PTR data is a single host-name pointer, so all three are read with
                // the PTR layout.
                case Records_Enum.NS:
                case Records_Enum.CNAME:
                case Records_Enum.PTR: Data = (Records.PTR)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.PTR)); break;

                case Records_Enum.TEXT: Data = (Records.TXT)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.TXT)); break;

                case Records_Enum.MX: Data = (Records.MX)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.MX));  break;

                case Records_Enum.NULL: Data = (Records.NULL)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.NULL));  break;

                case Records_Enum.SOA: Data = (Records.SOA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.SOA)); break;

                case Records_Enum.AAAA: Data = (Records.AAAA)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.AAAA)); break;

                case Records_Enum.LOC: Data = (Records.LOC)Marshal.PtrToStructure(new IntPtr(ptr), typeof(Records.LOC)); break;

                // Other types, such as SRV and KEY, get null data; DirectSmtp checks dnsType
                // before it casts.
                default: Data = null; break;
            }
        }

    }
}
