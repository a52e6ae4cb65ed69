/*
 * Finds SQL Server instances in two ways: it sends a one-byte UDP request to port 1434, and it
 * opens test connections to "host:port" targets. UDP targets are named hosts, or every .1 to .254
 * address under the local machine's addresses that start with 10, 127, 172, 169.254 or 192.168.
 * ListServers and QueuePing run PingServer on thread-pool threads, and one outstanding
 * asynchronous receive hands replies to OnReceive. Both paths add fcSqlServerAddress entries to
 * the shared Items table under lock(Items) and raise FoundMoreServers on worker or socket threads,
 * not the UI thread.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

using System.Threading;

namespace DataControls {

	/// <summary>
	/// Pings the sql browse service that is supposed to exist on port 1434 using udp.
	/// Returns servername instance\port.
	/// </summary>
	public class fcSqlPing {

		/// <summary>
		/// Carries the instance and target into the static thread-pool callbacks, which accept only
		/// one state object.
		/// </summary>
		private class Todo {
			public fcSqlPing pinger;
			public string target;
			public Todo(fcSqlPing pinger, string target) {
				this.pinger = pinger;
				this.target = target;
			}
		}

		private int SqlPollPort = 1434;
		public string flaggedDatabase;
		public int sent = 0;

		public event EventHandler FoundMoreServers;

		private Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

		private EndPoint EPresponse = new IPEndPoint(0, 0);

		/// <summary>
		/// UDP replies use keys like "ip:port", and connection checks use the Address form such as
		/// "host,port"; Servers returns this same live table.
		/// </summary>
		private volatile Hashtable Items = new Hashtable();
		private byte[] recbuf = new byte[64000];
		/// <summary>
		/// Stays 1 while a receive is outstanding, because OnReceive reposts after each datagram;
		/// only a socket error in OnReceive clears it.
		/// </summary>
		private int receivePending = 0;

		public fcSqlPing() {
			// Binding first lets BeginReceiveFrom be posted before any send and gives replies one
			// fixed local port.
			s.Bind(new IPEndPoint(IPAddress.Any, 0));
		}

		public Hashtable Servers {
			get {
				return Items;
			}
		}

		public void ListServers() {
			IPAddress[] ipa;
			String sSubNet;
			byte[] bIP;

			ipa = Dns.GetHostEntry(Environment.MachineName).AddressList;
			foreach (IPAddress ipa1 in ipa) {
				bIP = ipa1.GetAddressBytes();
				switch (bIP[0]) {
					case 169:
						if (bIP[1] != 254) continue;
						break;
					case 192:
						if (bIP[1] != 168) continue;
						break;
					case 10:
					case 127:
					case 172:
						break;
					default:
						continue;
				}
				sSubNet = bIP[0].ToString() + '.' + bIP[1].ToString() + '.' + bIP[2].ToString() + '.';
				ThreadPool.QueueUserWorkItem(new WaitCallback(PingSubnet), new Todo(this, sSubNet));
			}
		}

		private static void PingSubnet(object state) {
			Todo todo = state as Todo;
			string sSubNet = todo.target;
			for (int i = 1; i < 255; i++) todo.pinger.PingServer(sSubNet + i.ToString());
		}

		public void OnFoundMoreServers() {
			if (FoundMoreServers != null) FoundMoreServers(this, new EventArgs());
		}

		public void QueuePing(string address) {
			ThreadPool.QueueUserWorkItem(new WaitCallback(QueuedPing), new Todo(this, address));
		}

		private static void QueuedPing(object state) {
			Todo todo = state as Todo;
			todo.pinger.PingServer(todo.target);
		}

		public void PingServer(string serverName) {

			// Without a colon the target gets a UDP probe; "host:port", with anything after a ';'
			// ignored, gets a test connection.
			string[] s0 = serverName.Split(':');

			try {

				if (s0.Length == 1) {

					// A receive is posted before the send unless one is already pending, so a reply has somewhere to land.
					if (Interlocked.CompareExchange(ref receivePending, 1, 0) == 0)
						s.BeginReceiveFrom(recbuf, 0, recbuf.GetLength(0), SocketFlags.None, ref EPresponse, new AsyncCallback(OnReceive), this);
					byte[] hostdat = {0x02};
					try {
						IPAddress IpToPing = IPAddress.Parse(s0[0]);
						s.SendTo(hostdat, new IPEndPoint(IpToPing, SqlPollPort));
					} catch {
						// Parse throws for a host name, so the probe goes to each DNS address of
						// it, while sent still grows by one.
						foreach (IPAddress ipa in Dns.GetHostEntry(s0[0]).AddressList) {
							s.SendTo(hostdat, new IPEndPoint(ipa, SqlPollPort));
						}
					}
					sent++;

				} else {

					fcSqlServerAddress sqlSrv = new fcSqlServerAddress();
					sqlSrv.cAddress = s0[0];
					sqlSrv.port = s0[1].Split(';')[0];
					// Port 1433 gives just the host, and any other port gives "host,port"; this
					// string is both the connection server and the Items key.
					string ans = sqlSrv.Address;
					try {

						string sConnString = "Server=" + ans + ";Connect Timeout=5";
						SqlConnection sqlConn = new SqlConnection();
						sqlConn.ConnectionString = sConnString;
						sqlConn.Open();

						if (flaggedDatabase != null) {
							try {
								SqlDataAdapter ad = new SqlDataAdapter("sp_databases", sqlConn);
								DataTable dt = new DataTable();
								ad.Fill(dt);
								foreach (DataRow dr in dt.Rows) {
									string name = dr[0].ToString();
									// Only the database name is lowercased, so flaggedDatabase
									// matches only when it is stored in lower case.
									if (name.ToLower() == flaggedDatabase) {
										sqlSrv.flagged = true;
										break;
									}
								}
							} catch {}
						}
						sqlConn.Dispose();

						lock (Items) if (!Items.ContainsKey(ans)) {
							Items[ans] = sqlSrv;
							OnFoundMoreServers();
						}
					}
					catch(SqlException e) {
						// A server-named exception or number 18452 still records the target,
						// overwrites any entry and raises the event even for a known key.
						if(e.Server.Length>0) {
							lock (Items) Items[ans] = sqlSrv;
							OnFoundMoreServers();
						} else {
							switch(e.Number) {
								case 18452:
									lock (Items) Items[ans] = sqlSrv;
									OnFoundMoreServers();
									break;
								default:
									MessageBox.Show(e.Message, ans);
									break;
							}
						}
					}

				}

			} catch {
			}
		}

		private static void OnReceive(IAsyncResult ar) {
			fcSqlPing sp = ar.AsyncState as fcSqlPing;
			EndPoint EPsender = new IPEndPoint(0, 0);
			try {
				int bytesRead = sp.s.EndReceiveFrom(ar, ref EPsender);
				if (bytesRead >= 3) {
					// The first three bytes are skipped, ";;" splits records and ";" splits
					// fields; the field after "tcp" becomes the port, so "...;tcp;1500" yields
					// "senderIP:1500".
					string rt = System.Text.Encoding.ASCII.GetString(sp.recbuf, 3, bytesRead - 3).Replace(";;", "\n").Trim();
					foreach (string rtSrv in rt.Split('\n')) {
						string[] srvProps = rtSrv.Split(';');
						if (srvProps.Length > 1) {
							string server = EPsender.ToString().Split(':')[0];
							bool found = false;
							for (int i = 0; i < srvProps.Length - 1; i++) {
								if (srvProps[i] == "tcp") {
									server += ":" + srvProps[i+1];
									found = true;
									break;
								}
							}
							if (found) lock (sp.Items) if (!sp.Items.ContainsKey(server)) {
								fcSqlServerAddress sqlSrv = new fcSqlServerAddress();
								sqlSrv.Address = server;
								sp.Items[server] = sqlSrv;
								sp.OnFoundMoreServers();
							}
						}
					}
				}
				sp.s.BeginReceiveFrom(sp.recbuf, 0, sp.recbuf.GetLength(0), SocketFlags.None, ref sp.EPresponse, new AsyncCallback(OnReceive), sp);
			}
			catch (SocketException e) {
				// Clearing the flag lets the next PingServer post a new receive.
				Interlocked.Exchange(ref sp.receivePending, 0);
				if (e.ErrorCode != 10054) fcTracing.LogError(e);
			}
		}
	}
}
