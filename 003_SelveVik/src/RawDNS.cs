/*
 * Sends DNS queries over UDP to one configured server and parses the replies into lists of answers
 * keyed by message ID. Query or ReverseQuery builds a wire-format packet with ConstructQuery and
 * counts it in sent. On first use, or after the listener has exited, the packet goes to a
 * thread-pool Listen loop; otherwise it is sent directly on the shared UdpClient. Listen copies
 * each reply into unmanaged memory, bounds-checks names against the managed bytes with SkipName
 * and RecordNamesValid, then walks the question and answer sections with ParseString and the
 * Response_Records constructors. Results land in the responses table, which callers poll with
 * HasReceivedResponse and read with GetResponse.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;

namespace SelveVik {
    /// <summary>
    /// One socket, one response table and the sent/received counters are shared between the
    /// caller's thread and the Listen worker.
    /// </summary>
    public class RawDNS {
        /// <summary>
        /// These Winsock imports swap 16- and 32-bit values between network (big-endian) and host
        /// byte order, which ties the class to Windows.
        /// </summary>
        [DllImport("Ws2_32.dll")]
        public static extern int ntohl(int param);
        [DllImport("Ws2_32.dll")]
        public static extern short ntohs(short param);
        [DllImport("Ws2_32.dll")]
        public static extern int htonl(int param);
        [DllImport("Ws2_32.dll")]
        public static extern short htons(short param);

        /// <summary>
        /// Created lazily by the first Query or ReverseQuery; the same socket sends every query and
        /// receives every reply.
        /// </summary>
        private UdpClient sock;

        /// <summary>
        /// True while a Listen call is running; Query and ReverseQuery read it to choose between
        /// starting a listener and sending directly.
        /// </summary>
        private volatile bool listening;
        /// <summary>
        /// Checked at the top of each Listen iteration, so setting it ends the loop only after the
        /// current Receive returns.
        /// </summary>
        private volatile bool quit;

        /// <summary>
        /// Maps a boxed short message ID to the ArrayList of Answer objects for that reply. Keys
        /// are boxed shorts, so lookups must also pass a short; an int with the same value would
        /// not match.
        /// </summary>
        private Hashtable responses = new Hashtable();

        /// <summary>
        /// Starts at a random 16-bit value; each query casts it to short and increments it, so IDs
        /// above 32767 become negative, e.g. 40000 becomes -25536.
        /// </summary>
        private int lastID = RandomID();

        /// <summary>
        /// Combines two random bytes big-endian into a value from 0 to 65535, e.g. bytes 0x12, 0x34
        /// give 4660.
        /// </summary>
        private static int RandomID() {
            byte[] b = new byte[2];

            RandomNumberGenerator.Create().GetBytes(b);

            return b[0] * 256 + b[1];
        }

        /// <summary>
        /// Listen stops once received equals sent, so it exits when every outstanding query has a
        /// stored reply; the next query then starts a new listener.
        /// </summary>
        private volatile int sent;
        private volatile int received;

        /// <summary>
        /// Used as the send destination, and resolved in Listen to the set of addresses whose
        /// replies are accepted.
        /// </summary>
        string server = "";

        /// <summary>
        /// Holds the message of the last SocketException caught in Listen; nothing in the class
        /// clears it.
        /// </summary>
        public string error;

        /// <summary>
        /// Listen resolves the server's addresses once at its start, so a change made while a
        /// listener is running affects sends but not that listener's source filter.
        /// </summary>
        public string Server {
            get {
                return server;
            }

            set {
                server = value;
            }
        }

        /// <summary>
        /// Reads a wire-format name at p, returns its labels joined with dots, and advances p past
        /// the name as stored there. When the name contains a pointer, p ends just after the two
        /// pointer bytes. Example: bytes 01 'a' 02 'b' 'c' 00 give "a.bc" and move p six bytes.
        /// Reads are not checked against the reply length, so callers run SkipName on the managed
        /// copy first.
        /// </summary>
        public static string ParseString(IntPtr ptrBase, ref IntPtr p) {
            string s = "";

            while(true) {
                int b = Marshal.ReadByte(p);

                // p moves past the length byte before it is interpreted, so a zero byte leaves p
                // just after the terminator.
                p = new IntPtr(p.ToInt64() + 1);

                if(b == 0)
                    break;

                // Any length byte above 63 is handled as a pointer. Its low six bits and the
                // following byte form an offset from ptrBase. q keeps the position of that second
                // byte, and p moves past it so the caller resumes after the two-byte pointer.
                if(b > 63) {	// class "11": reference
                    IntPtr q = p;
                    p = new IntPtr(p.ToInt64() + 1);

                    while(true) {
                        if(b > 63) {
                            // Example: pointer bytes C0 0C give (0xC0 & 0x3f) * 256 + 0x0C = 12,
                            // the first byte after the 12-byte header, where the question name
                            // starts.
                            b = (b & 0x3f) * 256 + Marshal.ReadByte(q);
                            q = new IntPtr(b + ptrBase.ToInt64());
                            // The loop reads the length byte at the target. Further pointers are
                            // followed in the same loop, and the name ends at a zero byte.
                            b = Marshal.ReadByte(q);
                            q = new IntPtr(1 + q.ToInt64());
                        }
                        else if(b == 0)
                            return s;
                        else {
                            // Dots are added only between labels, so the result never starts with
                            // a dot.
                            if(s.Length > 0)
                                s += '.';

                            s += Marshal.PtrToStringAnsi(q, b);
                            q = new IntPtr(b + q.ToInt64());
                            b = Marshal.ReadByte(q);
                            q = new IntPtr(1 + q.ToInt64());
                        }
                    }
                }
                else {	/* class "00": label */
                    // An inline label is copied as ANSI text of exactly b bytes, and p steps over
                    // it to the next length byte.
                    if(s.Length > 0)
                        s += '.';

                    s += Marshal.PtrToStringAnsi(p, b);
                    p = new IntPtr(b + p.ToInt64());
                }
            }

            return s;
        }

        /// <summary>
        /// Bounds-checked counterpart of ParseString over the managed reply. It returns the offset
        /// just past the name as stored at offset, or -1 if any read would leave the packet. end
        /// records the position after the first pointer, so later jumps do not change the result.
        /// Example: at offset 20, bytes C0 0C set end to 22 and jump to 12; that walk ends at a
        /// zero byte, and 22 is returned.
        /// </summary>
        private static int SkipName(byte[] packet, int offset) {
            int end = -1;
            int jumps = 0;

            while(true) {
                // Checked on every pass, including right after a jump, so a pointer past the end
                // fails here.
                if(offset < 0 || offset >= packet.Length)
                    return -1;

                int b = packet[offset++];

                if(b == 0)
                    break;

                if(b > 63) {
                    // A pointer needs its second byte inside the packet. Capping jumps at the
                    // packet length makes a pointer cycle return -1 instead of looping forever.
                    if(offset >= packet.Length || ++jumps > packet.Length)
                        return -1;

                    if(end < 0)
                        end = offset + 1;

                    offset = (b & 0x3f) * 256 + packet[offset];
                }
                else {
                    // A label must fit before the end of the packet; offset + b equal to the
                    // length is allowed, and the next pass then fails on the missing terminator.
                    if(offset + b > packet.Length)
                        return -1;

                    offset += b;
                }
            }

            return end < 0 ? offset : end;
        }

        /// <summary>
        /// Checks that every name inside a record's RDATA, which starts at offset, can be walked
        /// safely before the constructors parse it through unmanaged pointers. Types that hold no
        /// names, such as A, AAAA and LOC, pass without checks.
        /// </summary>
        private static bool RecordNamesValid(byte[] packet, int offset, ResourceRecordTypes type) {
            switch(type) {
                case ResourceRecordTypes.PTR:
                case ResourceRecordTypes.NS:
                case ResourceRecordTypes.CNAME:
                    return SkipName(packet, offset) >= 0;
                case ResourceRecordTypes.MX:
                    // An MX name follows a two-byte preference.
                    return SkipName(packet, offset + 2) >= 0;
                case ResourceRecordTypes.SOA: {
                    // An SOA record holds two names back to back, so the second check starts where
                    // the first name ends.
                    int next = SkipName(packet, offset);
                    return next >= 0 && SkipName(packet, next) >= 0;
                }
                case ResourceRecordTypes.TEXT: {
                    // Builds the same big-endian 32-bit count the TXT constructor reads, using 0
                    // for bytes past the end. A count is negative when its top byte is 0x80 or
                    // more, and such records are rejected. Counts under 255 are checked as that
                    // many names after the count.
                    int count = 0;

                    for(int i = 0; i < 4; i++)
                        count = (count << 8) | (offset + i < packet.Length ? packet[offset + i] : 0);

                    if(count < 0)
                        return false;

                    if(count < 255) {
                        int next = offset + 4;

                        for(int i = 0; i < count; i++) {
                            next = SkipName(packet, next);

                            if(next < 0)
                                return false;
                        }
                    }

                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on a thread-pool thread with the first query packet as state. Sending before the
        /// first Receive gives the unbound UdpClient a local port to receive on.
        /// </summary>
        private void Listen(object state) {
            listening = true;

            // Twenty zero bytes follow each reply in the unmanaged buffer, so fixed-width reads
            // that run past the reply data read zeros inside the allocation. Examples are the 20
            // bytes of SOA numbers after its names, or the 18 bytes LOC reads.
            const int slack = 20;

            byte[] recvBuffer = state as byte[];
            // Receive overwrites this with the sender's endpoint; the initial value does not limit
            // what is received.
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, 53);
            // Starts at 512 and grows when a reply plus slack does not fit; a 600-byte reply frees
            // the block and allocates 620 bytes.
            int bufferSize = 512;
            IntPtr ptrBase = Marshal.AllocHGlobal(bufferSize);

            sock.Send(recvBuffer, recvBuffer.Length, server, 53);
            IPAddress[] serverAddresses = Dns.GetHostAddresses(server);

            while(!quit) {
                // A socket error is recorded and the loop continues with a null buffer, so one
                // failure does not end the listener.
                try { recvBuffer = sock.Receive(ref ep); }
                catch(SocketException e) { error = e.Message; recvBuffer = null; }

                if(recvBuffer != null) {
                    // Datagrams from any port other than 53, or from an address the server name
                    // did not resolve to, are dropped.
                    if(ep.Port != 53 || Array.IndexOf(serverAddresses, ep.Address) < 0)
                        continue;

                    // Replies shorter than the 12-byte header are dropped before any structure is
                    // read.
                    if(recvBuffer.Length < Marshal.SizeOf(typeof(Message_Header)))
                        continue;

                    if(recvBuffer.Length + slack > bufferSize) {
                        Marshal.FreeHGlobal(ptrBase);
                        bufferSize = recvBuffer.Length + slack;
                        ptrBase = Marshal.AllocHGlobal(bufferSize);
                    }

                    Marshal.Copy(recvBuffer, 0, ptrBase, recvBuffer.Length);
                    // Zeroes the slack each time, so bytes from an earlier, longer reply are never
                    // read as part of this one.
                    Marshal.Copy(new byte[slack], 0, new IntPtr(recvBuffer.Length + ptrBase.ToInt64()), slack);

                    // Multi-byte fields arrive in network order and are swapped below. ID is not
                    // swapped. ConstructQuery also writes it unswapped, and the server echoes the
                    // same bytes, so the stored key equals the value Query returned.
                    Message_Header header = (Message_Header)Marshal.PtrToStructure(ptrBase, typeof(Message_Header));

                    /* adjust endian-ness */
                    header.ANCOUNT = ntohs(header.ANCOUNT);
                    header.ARCOUNT = ntohs(header.ARCOUNT);
                    header.NSCOUNT = ntohs(header.NSCOUNT);
                    header.QDCOUNT = ntohs(header.QDCOUNT);
                    header.Flags = ntohs(header.Flags);

                    // Each parsed answer is added to this list. answer is replaced with a new
                    // object after each add, so stored entries are not overwritten.
                    ArrayList answers = new ArrayList();
                    Answer answer = new Answer();

                    // Parsing starts right after the 12-byte header, at the question section.
                    IntPtr p = new IntPtr(Marshal.SizeOf(header) + ptrBase.ToInt64());

                    // Any failed bounds check drops the whole reply without recording its ID, so
                    // HasReceivedResponse stays false for that query.
                    bool valid = true;

                    /* read Question records */
                    for(int i = 0; i < header.QDCOUNT; i++) {
                        // SkipName takes an offset into the managed copy, obtained by subtracting
                        // ptrBase from the unmanaged position.
                        if(SkipName(recvBuffer, (int)(p.ToInt64() - ptrBase.ToInt64())) < 0) {
                            valid = false;
                            break;
                        }

                        // The question name is parsed only to move p past it; the text is
                        // discarded.
                        ParseString(ptrBase, ref p);

                        // Skips the 4-byte type and class that follow each question name.
                        p = new IntPtr(Marshal.SizeOf(typeof(Question_Record)) + p.ToInt64());
                    }

                    /* read Answer records */
                    for(int ANCOUNT = 0; valid && ANCOUNT < header.ANCOUNT; ANCOUNT++) {
                        // After the name there must be room for the 10-byte fixed part: type (2),
                        // class (2), TTL (4) and RDLENGTH (2).
                        int next = SkipName(recvBuffer, (int)(p.ToInt64() - ptrBase.ToInt64()));

                        if(next < 0 || next + 10 > recvBuffer.Length) {
                            valid = false;
                            break;
                        }

                        answer.name = ParseString(ptrBase, ref p);

                        // Class and SecondsToLive stay in network order. RdLength is also left
                        // unswapped in the structure, which is why it goes through ntohs again
                        // each time it is used below.
                        answer.ar = (Answer_Record)Marshal.PtrToStructure(p, typeof(Answer_Record));
                        p = new IntPtr(10 + p.ToInt64());
                        answer.ar.Type = (ResourceRecordTypes)ntohs((short)answer.ar.Type);

                        // A RDLENGTH of 0x8000 or more becomes negative as a short and is rejected
                        // with the bounds check below.
                        short rdLength = ntohs(answer.ar.RdLength);
                        int rdOffset = (int)(p.ToInt64() - ptrBase.ToInt64());

                        if(rdLength < 0 || rdOffset + rdLength > recvBuffer.Length || !RecordNamesValid(recvBuffer, rdOffset, answer.ar.Type)) {
                            valid = false;
                            break;
                        }

                        // Fills only the field that matches the record type. Other types, such as
                        // SRV, keep just name and ar.
                        switch(answer.ar.Type) {
                            case ResourceRecordTypes.A:		answer.A = new Response_Records.A (ptrBase, p); break;
                            case ResourceRecordTypes.AAAA:	answer.AAAA = new Response_Records.AAAA(ptrBase, p); break;
                            case ResourceRecordTypes.PTR:
                            case ResourceRecordTypes.NS:
                            case ResourceRecordTypes.CNAME: answer.CNAME = new Response_Records.CNAME (ptrBase, p); break;
                            case ResourceRecordTypes.LOC:	answer.LOC =   new Response_Records.LOC (ptrBase, p); break;
                            case ResourceRecordTypes.MX:	answer.MX =    new Response_Records.MX  (ptrBase, p); break;
                            case ResourceRecordTypes.SOA:	answer.SOA =   new Response_Records.SOA (ptrBase, p); break;
                            case ResourceRecordTypes.TEXT:	answer.TXT =   new Response_Records.TXT (ptrBase, p, ntohs(answer.ar.RdLength)); break;
                            case ResourceRecordTypes.MD:	break;
                            case ResourceRecordTypes.MF:	break;
                        }

                        // Constructors receive p by value, so p still points at the start of
                        // RDATA. It advances by RDLENGTH regardless of how many bytes the
                        // constructor read.
                        p = new IntPtr(ntohs(answer.ar.RdLength) + p.ToInt64());

                        answers.Add(answer);
                        answer = new Answer();
                    }

                    if(!valid)
                        continue;

                    // Only the first valid reply for an ID is kept; later duplicates are ignored
                    // and do not count toward received.
                    if(responses.ContainsKey(header.ID))
                        continue;

                    responses.Add(header.ID, answers);

                    received++;

                    // Another Query made while this loop runs raises sent and sends directly, so
                    // the loop keeps waiting for that reply as well.
                    if(received == sent)
                        break;
                }
            }

            // listening is cleared only after the buffer is freed, so a Query arriving during
            // shutdown still sends directly and its reply may not be received by this loop.
            Marshal.FreeHGlobal(ptrBase);

            listening = false;
        }

        /// <summary>
        /// Values are DNS TYPE codes. ALL and ANY share 255, and WINSR and NBSTAT share 65282, so
        /// ToString on those values yields only one of the two names.
        /// </summary>
        public enum ResourceRecordTypes : int {
            A		= 1,	// a host address
            NS		= 2,	// an authoritative name server
            MD		= 3,	// a mail destination (Obsolete - use MX)
            MF		= 4,	// a mail forwarder (Obsolete - use MX)
            CNAME	= 5,	// the canonical name for an alias
            SOA		= 6,	// marks the start of a zone of authority
            MB		= 7,	// a mailbox domain name (EXPERIMENTAL)
            MG		= 8,	// a mail group member (EXPERIMENTAL)
            MR		= 9,	// a mail rename domain name (EXPERIMENTAL)
            NULL	= 10,	// a null RR (EXPERIMENTAL)
            WKS		= 11,	// a well known service description
            PTR		= 12,	// a domain name pointer
            HINFO	= 13,	// host information
            MINFO	= 14,	// mailbox or mail list information
            MX		= 15,	// mail exchange
            TEXT	= 16,	// text strings
            RP		= 17,	// for Responsible Person
            AFSDB	= 18,	// for AFS Data Base location
            X25		= 19,	// for X.25 PSDN address
            ISDN	= 20,	// for ISDN address
            RT		= 21,	// for Route Through
            NSAP	= 22,	// for NSAP address, NSAP style A record (DEPRECATED)
            NSAPPTR	= 23,	//	for domain name pointer, NSAP style (DEPRECATED)
            SIG		= 24,	// for security signature
            KEY		= 25,	// for security key
            PX		= 26,	// X.400 mail mapping information
            GPOS	= 27,	//	Geographical Position
            AAAA	= 28,	//	IP6 Address
            LOC		= 29,	//	Location Information
            NXT		= 30,	//	Next Valid Name in Zone
            SRV		= 33,	//	Server Selection
            ATMA	= 34,	//	ATM Address
            WINS	= 65281,
            WINSR	= 65282,
            NBSTAT	= 65282,
            TKEY	= 249,
            TSIG	= 250,
            IXFR	= 251,	// a request for an incremental zone transfer.
            AXFR	= 252,	// a request for a transfer of an entire zone
            MAILB	= 253,	// a request for mailbox-related records (MB, MG or MR)
            MAILA	= 254,	// a request for mail agent RRs (Obsolete - see MX)
            ALL		= 255,	// a request for all records
            ANY		= 255
        }

        /// <summary>
        /// Only Internet is used, as the class of every question ConstructQuery writes.
        /// </summary>
        public enum Resource_Classes : short {
            Internet	= 1,
            CsNet		= 2,
            Chaos		= 3,
            Hesiod		= 4
        }

        /// <summary>
        /// Masks apply to the 16-bit header Flags after ntohs; e.g. Response 0x8000 is the top bit,
        /// and Recursion_Desired.Yes 0x0100 matches the 256 ConstructQuery writes.
        /// </summary>
        [Flags()] public enum Query_or_Response : int {
            Query		= 0x0000,
            Response	= 0x8000
        }

        [Flags()] public enum OpCodes : short {
            StandardQuery	= 0x0000,
            InverseQuery	= 0x0800,
            StatusRequest	= 0x1000
        }

        [Flags()] public enum Authorative_Answer : short {
            Yes	= 0x0400,
            No	= 0,
        }

        [Flags()] public enum Truncation : short {
            Yes	= 0x0200,
            No	= 0
        }

        [Flags()] public enum Recursion_Desired : short {
            Yes	= 0x0100,
            No	= 0,
        }

        [Flags()] public enum Recursion_Available : short {
            Yes	= 0x0080,
            No	= 0,
        }

        /// <summary>
        /// These values occupy the low four bits of Flags; e.g. Flags 0x8183 masked with 0xF gives
        /// 3, NameError.
        /// </summary>
        [Flags()] public enum Response_Codes : short {
            Success			= 0,
            FormatError		= 1,
            ServerFailure	= 2,
            NameError		= 3,
            NotImplemented	= 4,
            Refused			= 5
        }

	#region Headers and Records

        /// <summary>
        /// Six 16-bit fields marshaled in wire order into 12 bytes. It is used both to write
        /// queries and to read reply headers.
        /// </summary>
        public struct Message_Header {
            [MarshalAs(UnmanagedType.U2)] public short ID;
            [MarshalAs(UnmanagedType.U2)] public short Flags;
            [MarshalAs(UnmanagedType.U2)] public short QDCOUNT;
            [MarshalAs(UnmanagedType.U2)] public short ANCOUNT;
            [MarshalAs(UnmanagedType.U2)] public short NSCOUNT;
            [MarshalAs(UnmanagedType.U2)] public short ARCOUNT;
        }

        /// <summary>
        /// Four bytes that follow each question name: type, then class.
        /// </summary>
        public struct Question_Record {
            [MarshalAs(UnmanagedType.U2)] public ResourceRecordTypes Type;
            [MarshalAs(UnmanagedType.U2)] public Resource_Classes Class;
        }

        /// <summary>
        /// The wire record is 10 bytes, but the marshaled structure size can include trailing
        /// padding, so Listen advances by a literal 10 rather than by its size.
        /// </summary>
        public struct Answer_Record {
            [MarshalAs(UnmanagedType.U2)] public ResourceRecordTypes Type;
            [MarshalAs(UnmanagedType.U2)] public Resource_Classes Class;
            [MarshalAs(UnmanagedType.U4)] public int SecondsToLive;
            [MarshalAs(UnmanagedType.U2)] public short RdLength;
        }

	#endregion

        #region Response Records

        /// <summary>
        /// Each constructor reads RDATA at p. ptrBase lets the names they hold follow compression
        /// pointers back into the whole message.
        /// </summary>
        public class Response_Records {
            [StructLayout(LayoutKind.Explicit)]
            public struct A {
                [FieldOffset(0)]
                public Int32 IpAddress;

                [FieldOffset(0)]
                public Byte a;

                [FieldOffset(1)]
                public Byte b;

                [FieldOffset(2)]
                public Byte c;

                [FieldOffset(3)]
                public Byte d;

                public A(IntPtr ptrBase, IntPtr p) {
                    // A struct constructor must assign every field. The bytes are zeroed first,
                    // and then the overlapping integer overwrites them.
                    a = b = c = d = 0;

                    IpAddress = ntohl(Marshal.ReadInt32(p));
                }

                public override string ToString() {
                    if(BitConverter.IsLittleEndian)
                        return string.Format("{0}.{1}.{2}.{3}", this.d, this.c, this.b, this.a);

                    return string.Format("{0}.{1}.{2}.{3}", this.a, this.b, this.c, this.d);
                }
            }

            public struct AAAA {
                public IPAddress IpAddress;

                /// <summary>
                /// The 16 bytes are copied in wire order, which is the order the IPAddress
                /// constructor expects.
                /// </summary>
                public AAAA(IntPtr ptrBase, IntPtr p) {
                    byte[] ipv6 = new byte[16];

                    for(int i = 0; i < 16; i++) {
                        ipv6[i] = Marshal.ReadByte(p);
                        p = new IntPtr(1 + p.ToInt64());
                    }

                    IpAddress = new IPAddress(ipv6);
                }

                public override string ToString() {
                    return IpAddress.ToString();
                }
            }

            /// <summary>
            /// Also holds PTR and NS targets, since those records are a single name as well.
            /// </summary>
            public struct CNAME {
                public string NameHost;

                public CNAME(IntPtr ptrBase, IntPtr p) {
                    NameHost = ParseString(ptrBase, ref p);
                }
                public override string ToString() {
                    return NameHost;
                }
            }

            public struct LOC {
                public short Version;
                public short Size;
                public short HorPrec;
                public int Latitude;
                public int Longitude;
                public int Altitude;

                /// <summary>
                /// Reads three 16-bit and three 32-bit big-endian values at fixed offsets 0, 2, 4,
                /// 6, 10 and 14, 18 bytes in total. This type has no ToString override, so
                /// Answer.ToString shows the struct's type name for LOC.
                /// </summary>
                public LOC(IntPtr ptrBase, IntPtr p) {
                    Version		= ntohs(Marshal.ReadInt16(p));
                    Size		= ntohs(Marshal.ReadInt16(p, 2));
                    HorPrec		= ntohs(Marshal.ReadInt16(p, 4));
                    Latitude	= ntohl(Marshal.ReadInt32(p, 6));
                    Longitude	= ntohl(Marshal.ReadInt32(p, 10));
                    Altitude	= ntohl(Marshal.ReadInt32(p, 14));
                }
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct MX {
                public string NameExchange;
                public short Preference;
                public short Pad;

                /// <summary>
                /// The preference comes first; the name starts two bytes later.
                /// </summary>
                public MX(IntPtr ptrBase, IntPtr p) {
                    Preference = ntohs(Marshal.ReadInt16(p));

                    p = new IntPtr(2 + p.ToInt64());

                    NameExchange = ParseString(ptrBase, ref p);

                    Pad = 0;
                }

                public override string ToString() {
                    return NameExchange + " (" + Preference.ToString() + ')';
                }
            }

            public struct SOA {
                public string NamePrimaryServer;
                public string NameAdministrator;

                public int SerialNo;
                public int Refresh;
                public int Retry;
                public int Expire;
                public int DefaultTtl;

                /// <summary>
                /// ParseString advances the local p past both names, so the five 32-bit values are
                /// read right after the second name.
                /// </summary>
                public SOA(IntPtr ptrBase, IntPtr p) {
                    NamePrimaryServer = ParseString(ptrBase, ref p);
                    NameAdministrator = ParseString(ptrBase, ref p);

                    SerialNo	= ntohl(Marshal.ReadInt32(p));
                    Refresh		= ntohl(Marshal.ReadInt32(p, 4));
                    Retry		= ntohl(Marshal.ReadInt32(p, 8));
                    Expire		= ntohl(Marshal.ReadInt32(p, 12));
                    DefaultTtl	= ntohl(Marshal.ReadInt32(p, 16));
                }

                public override string ToString() {
                    return NamePrimaryServer + " by " + NameAdministrator + " #" + this.SerialNo;
                }
            }

            public struct TXT {
                public int StringCount;
                public string[] StringArray;

                /// <summary>
                /// The first four bytes are read as a big-endian count. Below 255, that many names
                /// are parsed after them. Otherwise all rdLen bytes, including those four, become
                /// one ANSI string; e.g. leading bytes 03 61 62 63 give 0x03616263 and take that
                /// path. Negative counts never reach here because RecordNamesValid rejects them.
                /// </summary>
                public TXT(IntPtr ptrBase, IntPtr p, short rdLen) {
                    this.StringCount = ntohl(Marshal.ReadInt32(p));

                    if(this.StringCount < 255) {
                        p = new IntPtr(4 + p.ToInt64());

                        this.StringArray = new string[this.StringCount];

                        for(int i = 0; i < this.StringCount; i++)
                            this.StringArray[i] = ParseString(ptrBase, ref p);
                    }
                    else {
                        this.StringCount = 1;
                        this.StringArray = new string[1];

                        this.StringArray[0] = Marshal.PtrToStringAnsi(p, rdLen);
                        p = new IntPtr(rdLen + p.ToInt64());
                    }
                }

                /// <summary>
                /// Joins the strings with CRLF, so a multi-string record prints one string per
                /// line.
                /// </summary>
                public override string ToString() {
                    return String.Join("\r\n", this.StringArray);
                }
            }
        }

	#endregion

        /// <summary>
        /// Holds the owner name, the fixed record fields and one typed result chosen by ar.Type;
        /// the other typed fields stay at their defaults.
        /// </summary>
        public class Answer {
            public string name;
            public Answer_Record ar;

            public Response_Records.A A;
            public Response_Records.AAAA AAAA;
            public Response_Records.CNAME CNAME;
            public Response_Records.LOC LOC;
            public Response_Records.MX MX;
            public Response_Records.SOA SOA;
            public Response_Records.TXT TXT;

            public override string ToString() {
                string typeAsText = null;

                switch(ar.Type) {
                    case ResourceRecordTypes.A:		typeAsText = A.ToString(); break;
                    case ResourceRecordTypes.AAAA:	typeAsText = AAAA.ToString(); break;
                    case ResourceRecordTypes.PTR:
                    case ResourceRecordTypes.NS:
                    case ResourceRecordTypes.CNAME: typeAsText = CNAME.ToString(); break;
                    case ResourceRecordTypes.LOC:	typeAsText = LOC.ToString(); break;
                    case ResourceRecordTypes.MX:	typeAsText = MX.ToString(); break;
                    case ResourceRecordTypes.SOA:	typeAsText = SOA.ToString(); break;
                    case ResourceRecordTypes.TEXT:	typeAsText = TXT.ToString(); break;
                    case ResourceRecordTypes.MD:	break;
                    case ResourceRecordTypes.MF:	break;
                }

                return this.name + ' ' + ar.Type.ToString() + (typeAsText != null ? (' ' + typeAsText) : "");
            }
        }

        /// <summary>
        /// Builds a 12-byte header, one encoded name and a 4-byte type/class. Example: "a.bc." is
        /// trimmed to "a.bc" and written as 01 'a' 02 'b' 'c' 00, giving 12 + 6 + 4 = 22 bytes. An
        /// empty name becomes a single empty segment, so a zero length byte is written before the
        /// terminator.
        /// </summary>
        public static byte[] ConstructQuery(short id, string name, bool useRecursion, ResourceRecordTypes type) {
            int iLen;

            Message_Header h = new Message_Header();
            h.ID = id;
            h.QDCOUNT = htons(1);
            // 256 is the recursion-desired bit 0x0100 swapped into network order.
            h.Flags = useRecursion ? htons(256) : (short)0;

            Question_Record qr = new Question_Record();
            qr.Type = (ResourceRecordTypes)htons((short)type);
            qr.Class = (Resource_Classes)htons((short)Resource_Classes.Internet);

            // Every byte is assembled in this fixed 512-byte block, and only the written length is
            // copied out.
            IntPtr ptrBase = Marshal.AllocHGlobal(512);	// more then enough
            IntPtr p = ptrBase;

            Marshal.StructureToPtr(h, p, false);

            p = new IntPtr(p.ToInt64() + Marshal.SizeOf(h));

            string qName = name.TrimEnd('.');
            string[] seg = qName.Split(new char[] { '.' });

            foreach(string s in seg) {
                iLen = s.Length;

                Marshal.WriteByte(p, (Byte)iLen);

                // advance
                p = new IntPtr(1 + p.ToInt64());

                Marshal.Copy(System.Text.Encoding.ASCII.GetBytes(s), 0, p, iLen);

                // advance
                p = new IntPtr(iLen + p.ToInt64());
            }

            // A zero length byte ends the name, before the type and class.
            Marshal.WriteByte(p, (Byte)0);

            p = new IntPtr(1 + p.ToInt64());

            Marshal.StructureToPtr(qr, p, false);

            p = new IntPtr(Marshal.SizeOf(qr) + p.ToInt64());

            iLen = (int)(p.ToInt64() - ptrBase.ToInt64());

            byte[] queryOut = new byte[iLen];

            Marshal.Copy(ptrBase, queryOut, 0, iLen);

            Marshal.FreeHGlobal(ptrBase);

            return queryOut;
        }

        /// <summary>
        /// Counts the query in sent before dispatching it, so Listen's received == sent test
        /// includes it. When no listener is running, the packet is handed to a new Listen, which
        /// sends it itself; otherwise it is sent here. The returned ID is the key for polling.
        /// </summary>
        public short Query(string name, bool useRecursion, ResourceRecordTypes type) {
            short id = (short)lastID++;

            byte[] query = ConstructQuery(id, name, useRecursion, type);

            sent++;

            if(sock == null)
                sock = new UdpClient();

            if(!listening)
                ThreadPool.QueueUserWorkItem(new WaitCallback(Listen), query);
            else
                sock.Send(query, query.Length, server, 53);

            return id;
        }

        public short ReverseQuery(string address, bool useRecursion) {
            short id = (short)lastID++;

            string name = "in-addr.arpa";

            foreach(string substr in address.Split(new char[] { '.' }))
                name = substr + '.' + name;

            ResourceRecordTypes type = ResourceRecordTypes.PTR;

            byte[] query = ConstructQuery(id, name, useRecursion, type);

            sent++;

            if(sock == null)
                sock = new UdpClient();

            if(!listening)
                ThreadPool.QueueUserWorkItem(new WaitCallback(Listen), query);
            else
                sock.Send(query, query.Length, server, 53);

            return id;
        }

        /// <summary>
        /// Becomes true only after Listen stores a valid reply for this ID; a malformed reply never
        /// sets it.
        /// </summary>
        public bool HasReceivedResponse(short queryID) {
            return responses.ContainsKey(queryID);
        }

        /// <summary>
        /// Returns null while no reply has been stored, because the Hashtable indexer yields null
        /// for a missing key.
        /// </summary>
        public ArrayList GetResponse(short queryID) {
            return responses[queryID] as ArrayList;
        }
    }
}
