/*
 * Sends one message straight to the recipient domain's mail exchangers over plain SMTP on TCP port
 * 25, without a relay. The properties fill a System.Net.Mail.MailMessage and copy each value into
 * its raw Headers collection, because Send writes header lines only from that collection. Send
 * first calls SetupEmailAttachments, which encodes the body and attachments and adds the MIME
 * headers. It then resolves MX records through DNS, sorts them by preference, resolves each
 * exchanger's IPv4 addresses and runs the HELO, MAIL FROM, RCPT TO and DATA dialogue through
 * StreamingSocket until a server accepts. Failures are reported in the returned status text rather
 * than thrown.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace SelveVik
{
    /// <summary>
    /// Summary description for DirectSmtp.
    /// </summary>
    public class DirectSmtp
    {
        /// <summary>
        /// Public, so callers can edit it directly, but only msg.Headers, From, the first To
        /// address, Body, IsBodyHtml, BodyEncoding and Attachments reach the wire.
        /// </summary>
        public System.Net.Mail.MailMessage msg;

        
        /// <summary>
        /// Sets UTF-8 for the body and a Date header in UTC with a fixed +0000 offset; the time is
        /// taken here, so it records when the object was created, not when it was sent.
        /// </summary>
        public DirectSmtp()
        {
            msg = new System.Net.Mail.MailMessage();
            msg.BodyEncoding = Encoding.UTF8;

            msg.Headers["Date"] = DateTime.UtcNow.ToString("ddd, d MMM yyyy HH:mm:ss +0000");
        }
        public string To
        {
            // Throws when no recipient is set, since it indexes the first entry.
            get { return msg.To[0].Address; }
            // Replaces all recipients with one; the raw To header carries the value because Send
            // writes only msg.Headers lines. Subject and From are mirrored the same way.
            set { msg.To.Clear(); msg.To.Add(value); msg.Headers["To"] = value; }
        }
        public string From
        {
            // Throws NullReferenceException while From has not been set.
            get { return msg.From.Address; }
            set
            {
                // MailAddress parses the value and throws on a malformed address before the header
                // is touched.
                msg.From = new MailAddress(value);
                msg.Headers["From"] = value;
            }
        }
        public string Subject
        {
            get { return msg.Subject; }
            set { msg.Subject = value; msg.Headers["Subject"] = value; }
        }
        public string Body
        {
            get { return msg.Body; }
            set {
                // The body counts as HTML when the first '<' is followed by a '>' 2 to 79
                // characters later. So "<b>" (gap 2) counts as HTML and "<>" (gap 1) does not.
                int p1 = value.IndexOf('<');
                // With no '<', p1 is -1 and the search starts at 0, but the p1 >= 0 test rejects
                // it; with no later '>', p2 is -1 and the gap is negative. A null value throws at
                // IndexOf.
                int p2 = value.IndexOf('>', p1+1);
                if( p1 >= 0 && p2-p1 > 1 && p2-p1 < 80) {
                    msg.IsBodyHtml = true;
                } else {
                    msg.IsBodyHtml = false;
                }
                msg.Body = value;
            }
        }
        public System.Collections.IList Attachments
        {
            // Returns msg.Attachments itself, so changes made through it affect what Send encodes.
            get { return msg.Attachments; }
        }
        public void AddAttachment(string filename)
        {
            Attachment a = new Attachment( filename);
            msg.Attachments.Add(a);
        }

        /// <summary>
        /// The text that Send writes after the header lines: the body, base64 encoded, and with
        /// attachments a multipart/mixed message of the body and each attachment. The MIME
        /// headers that describe it are added to msg.Headers.
        /// </summary>
        private string SetupEmailAttachments()
        {
            // WebName supplies the charset label, for example "utf-8" for the encoding set in the
            // constructor.
            string type = (msg.IsBodyHtml ? "text/html" : "text/plain") + "; charset=" + msg.BodyEncoding.WebName;
            // Base64 with line breaks keeps every body line short and plain ASCII; a null body
            // encodes as empty text.
            string body = Convert.ToBase64String(msg.BodyEncoding.GetBytes(msg.Body ?? ""), Base64FormattingOptions.InsertLineBreaks);
            msg.Headers["MIME-Version"] = "1.0";
            // Without attachments the whole message is the single base64 part, described by
            // top-level headers.
            if (msg.Attachments.Count == 0)
            {
                msg.Headers["Content-Type"] = type;
                msg.Headers["Content-Transfer-Encoding"] = "base64";
                return body;
            }
            // Base64 text never contains "=_", since '=' appears only as trailing padding and '_'
            // is outside its alphabet, so the boundary cannot occur inside an encoded part.
            string boundary = "=_" + Guid.NewGuid().ToString("N");
            msg.Headers["Content-Type"] = "multipart/mixed; boundary=\"" + boundary + "\"";
            StringBuilder sb = new StringBuilder();
            // The first part is the body, with the same type and encoding it would have as a
            // top-level part.
            sb.AppendFormat("--{0}\r\nContent-Type: {1}\r\nContent-Transfer-Encoding: base64\r\n\r\n{2}\r\n", boundary, type, body);
            foreach (Attachment a in msg.Attachments)
            {
                MemoryStream ms = new MemoryStream();
                // Rewinds so that an earlier read, or a second Send, does not leave the stream at
                // its end.
                a.ContentStream.Position = 0;
                a.ContentStream.CopyTo(ms);
                // SingleLine keeps a file name that contains line breaks from splitting these
                // header lines.
                sb.AppendFormat("--{0}\r\nContent-Type: {1}; name=\"{2}\"\r\nContent-Transfer-Encoding: base64\r\nContent-Disposition: attachment; filename=\"{2}\"\r\n\r\n{3}\r\n",
                    boundary, a.ContentType.MediaType, SingleLine(a.Name), Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks));
            }
            // The closing delimiter, with the trailing "--", ends the multipart body.
            sb.Append("--" + boundary + "--");
            return sb.ToString();
        }
        
        /// <summary>
        /// Send message using info from the headers To and From over a socket connection
        /// </summary>
        public string Send()
        {
            // Holds the address last tried, followed by any failing reply for it; it becomes part
            // of the returned status.
            string ipFailed = null;

            if (DirectSmtp.cache == null)
            {
            DirectSmtp.cache = new Hashtable();
            }

            // Collects one CRLF-prefixed entry for each server reply that ended a dialogue early.
            string trace = "";

            if (this.msg.To != null)
            {
                // Must run before the header loop below, because it adds MIME-Version,
                // Content-Type and Content-Transfer-Encoding to msg.Headers.
                string _rawMessage = SetupEmailAttachments();
                // Every path through the loop body returns, so each call handles only the first
                // recipient in msg.To.
                foreach (MailAddress oAddr in msg.To)
                {
                    string whole = oAddr.Address;
                    string addr = whole.Trim();

                    // Takes the text between the first '<' or '[' and the first '>' or ']'; for
                    // "Ann <ann@host>" sa is 4 and fin is 13, giving "ann@host". Without brackets
                    // both are -1 and addr stays as it is.
                    int sa = addr.IndexOfAny(new char[] { '<', '[' });
                    int fin = addr.IndexOfAny(new char[] { '>', ']' });
                    if (fin > sa)
                    {
                        addr = whole.Substring(sa + 1, fin - sa - 1).Trim();
                    }
                    // Exactly one '@' is required; domain[1] is the part after it and is used for
                    // the MX query.
                    string[] domain = addr.Split(new char[] { '@' });
                    if (domain.Length < 2)
                        return "No '@' in address: " + whole;
                    if (domain.Length > 2)
                        return "Too many '@'s in address: " + whole;
                    ArrayList mx = new ArrayList();
                    // Filters to MX entries, since the answer list can hold other record types
                    // with different data layouts.
                    foreach (DNS dns in DNS.LookupMX(domain[1]))
                    {   // several MX records may occur!
                        if (dns.dnsType == DNS.Records_Enum.MX)
                        {
                            DNS.Records.MX q = (DNS.Records.MX)dns.dnsData;
                            mx.Add(q);
                        }
                    }
                    if (mx.Count == 0)
                    {
                        return "Can't resolve MX for domain: " + whole;
                    }
                    // Ascending preference, so lower-numbered exchangers are tried first.
                    mx.Sort(DNS.DefaultComparer);
                    bool sent = false;
                    foreach (DNS.Records.MX mails in mx)
                    {
                        // Only IPv4 A records are used; each address of each exchanger is a
                        // separate attempt.
                        foreach (DNS dns in DNS.LookupA(mails.pNameExchange))
                            if (dns.dnsType == DNS.Records_Enum.A)
                            {
                                DNS.Records.A ipv4A = (DNS.Records.A)dns.dnsData;
                                // Casting through uint keeps the value non-negative for
                                // IPAddress(long), which rejects a negative value.
                                IPAddress ip = new System.Net.IPAddress((uint)ipv4A.IpAddress);
                                ipFailed = ip.ToString() + " ";
                                try
                                {
                                    // Connects synchronously in the constructor; a refused or
                                    // unreachable host throws into the empty catch, which moves on
                                    // to the next address.
                                    StreamingSocket ss = new StreamingSocket(ip, 25);

                                    // Waits up to 5 seconds for the server greeting; a missing
                                    // reply, or one whose first digit is above 2, ends this
                                    // attempt.
                                    string resp = ss.ReadAvail(5000);
                                    // Comparing the first character works because SMTP replies
                                    // start with a three-digit code: "220 ..." passes, while "421
                                    // ..." or "554 ..." fails.
                                    if (resp == null || resp[0] > '2')
                                    {
                                        ss.Close();
                                        trace += "\r\n" + ipFailed + " " + resp;
                                        continue;
                                    }

                                    ss.WriteLine("HELO relay.example");
                                    resp = ss.ReadAvail(5000);
                                    if (resp == null || resp[0] > '2')
                                    {
                                        ipFailed += resp;
                                        ss.Close();
                                        trace += "\r\n" + ipFailed + " " + resp;
                                        continue;
                                    }

                                    // SingleLine keeps a line break in the address from adding an
                                    // extra SMTP command.
                                    ss.WriteLine("MAIL FROM: <" + SingleLine(msg.From.Address) + ">");
                                    resp = ss.ReadAvail(2000);
                                    if (resp == null || resp[0] > '2')
                                    {
                                        ipFailed += resp;
                                        ss.Close();
                                        trace += "\r\n" + ipFailed + " " + resp;
                                        continue;
                                    }

                                    ss.WriteLine("RCPT TO: <" + SingleLine(addr) + ">");
                                    resp = ss.ReadAvail(2000);
                                    if (resp == null || resp[0] > '2')
                                    {
                                        ipFailed += resp;
                                        ss.Close();
                                        trace += "\r\n" + ipFailed + " " + resp;
                                        continue;
                                    }

                                    // DATA expects a 354 reply, so a first digit of 3 is accepted
                                    // here as well.
                                    ss.WriteLine("DATA");
                                    resp = ss.ReadAvail(2000);
                                    if (resp == null || resp[0] > '3')
                                    {
                                        ipFailed += resp;
                                        ss.Close();
                                        trace += "\r\n" + ipFailed + " " + resp;
                                        continue;
                                    }
                                    // Every header entry goes out as one line; SingleLine on names
                                    // and values keeps each one to a single line.
                                    foreach (string k in msg.Headers.Keys)
                                    {
                                        ss.WriteLine(SingleLine(k) + ": " + SingleLine(msg.Headers[k]));
                                    }

                                    // The empty line separates the headers from the body.
                                    ss.WriteLine("");
                                    // Dot-stuffing: a line that starts with '.' gets a second '.',
                                    // so the server does not read it as the end of the data.
                                    ss.WriteLine(_rawMessage.Replace("\n.", "\n.."));
                                    // A line holding only '.' ends the data.
                                    ss.WriteLine(".");
                                    // Waits longer here, since the server may process the whole
                                    // message before replying.
                                    resp = ss.ReadAvail(30000);
                                    if (resp[0] > '3')
                                    {
                                        ipFailed += resp;
                                        ss.Close();
                                        trace += "\r\n" + ipFailed + " " + resp;
                                        continue;
                                    }
                                    // The QUIT reply is read only to drain it; its content does
                                    // not change the result.
                                    ss.WriteLine("QUIT");

                                    resp = ss.ReadAvail(1000);
                                    ss.Close();

                                    // Success leaves ipFailed as just the address and a space, so
                                    // the status is "Sent to " followed by that address.
                                    sent = true;
                                    // break leaves the address loop; the check below then leaves
                                    // the MX loop.
                                    break;
                                }
                                catch
                                {
                                }
                            }
                        if (sent)
                            break;
                    }
                    if (!sent)
                    {
                        // ipFailed is still null only when no A record was tried at all.
                        if (ipFailed == null)
                        {
                            ipFailed = "No mail server is listening at present for " + domain[1];
                        }

                        if (trace.Length > 0)
                        {
                            // Substring(2) drops the CRLF in front of the first entry.
                            return trace.Substring(2);
                        }
                        else
                        {
                            return ipFailed;
                        }
                    }
                    else
                    {
                        return "Sent to " + ipFailed;
                    }
                }
            }

            return "No Recipients!";
        }

        /// <summary>
        /// Created by Send on first use and shared by all instances.
        /// </summary>
        private static Hashtable cache = null;

        /// <summary>
        /// Returns empty text for null and turns CR and LF into spaces, so a value cannot start a
        /// new header line or SMTP command.
        /// </summary>
        private static string SingleLine(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\r", " ").Replace("\n", " ");
        }

        /// <summary>
        /// Socket with line reading built on polling Available; reads take only bytes that have
        /// already arrived, so they return without waiting.
        /// </summary>
        public class StreamingSocket : System.Net.Sockets.Socket
        {
            /// <summary>
            /// Opens an IPv4 TCP connection to ip and port; the constructor blocks until Connect
            /// succeeds or throws.
            /// </summary>
            public StreamingSocket(IPAddress ip, int port)
                : base(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                IPEndPoint remoteEP = new IPEndPoint(ip, port);
                this.Connect(remoteEP);
                this.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, 1);
            }

            /// <summary>
            /// A len of 0 peeks at every available byte without removing it; a positive len removes
            /// up to len bytes. Returns null when nothing has arrived yet. Bytes are decoded as
            /// ASCII.
            /// </summary>
            string Read(int len)
            {
                int cnt = this.Available;
                if(cnt == 0)
                {
                    return null;
                }
                byte[] re = new byte[cnt];
                int i=0;
                if(len == 0)
                {
                    i = this.Receive(re, SocketFlags.Peek);
                }
                else
                {
                    i = this.Receive(re, 0, len, SocketFlags.None);
                }
                if(i > 0)
                {
                    return Encoding.ASCII.GetString(re, 0, i);
                }
                return null;
            }

            /// <summary>
            /// Waits for the first byte, then joins lines with no separator until ReadLine returns
            /// null. A multi-line reply made of "250-a" and "250 b" becomes "250-a250 b", which
            /// still starts with the reply code; lines that arrive after the buffer runs dry are
            /// left for the next read.
            /// </summary>
            public string ReadAvail(int TimeoutMs)
            {
                if(!Wait(TimeoutMs))
                {
                    return null;
                }
                string resp = "";
                while(true)
                {
                    string line = this.ReadLine();
                    if(line==null)
                    {
                        break;
                    }
                    resp = resp + line;
                }
                if(resp.Length==0)
                {
                    return null;
                }

                return resp;
            }

            /// <summary>
            /// Polls Available every 100 ms; with 5000 ms the loop gives up after about 50 sleeps.
            /// Returns true at once when data is already buffered.
            /// </summary>
            public bool Wait(int TimeoutMs)
            {
                DateTime dt = DateTime.Now;
                while(this.Available==0)
                {
                    System.Threading.Thread.Sleep(100);
                    if( (DateTime.Now-dt).TotalMilliseconds > TimeoutMs)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Peeks at the buffered data; if it holds no newline the whole chunk is consumed and
            /// peeking repeats, otherwise the bytes up to and including the newline are consumed.
            /// With "250 OK\r\n354" buffered, pos is 7 and Read(8) takes "250 OK\r\n", leaving
            /// "354".
            /// </summary>
            public string ReadLine()
            {
                string line = "";
                int pos;
                while(true)
                {
                    pos = -1;
                    string chunk = this.Read(0);
                    if(chunk == null)
                    {
                        break;
                    }
                    pos = chunk.IndexOf('\n');
                    if(pos >= 0)
                    {
                        break;
                    }
                    line = line + Read(chunk.Length);
                }
                if(pos >= 0)
                {
                    line = line + Read(pos+1);
                }
                // Strips the line ending; an empty result, whether from a blank line or from no
                // data, is returned as null.
                if(line.EndsWith("\r\n"))
                {
                    line = line.Substring(0, line.Length-2);
                }
                else if(line.EndsWith("\n"))
                {
                    line = line.Substring(0, line.Length-1);
                }

                if(line.Length > 0)
                {
                    return line;
                }
                return null;
            }

            /// <summary>
            /// Appends CRLF and encodes as ASCII, so a non-ASCII character, such as one in a
            /// Subject header, goes out as '?'.
            /// </summary>
            public  void WriteLine(string line)
            {
                byte[] re = Encoding.ASCII.GetBytes(line + "\r\n");
                this.Send(re);
            }
        }
    }
}
