using System;
using System.Collections;
using System.Drawing.Design;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace DataControls
{
    /// <summary>
    /// A combo box that provides a list of local sql servers and adds new ones as they are discovered
    /// </summary>
    public class fcSqlServerListBox : System.Windows.Forms.ComboBox
    {
        private System.Reflection.MethodInfo addServerMethod;
        private fcSqlPing pinger = new fcSqlPing();
        private System.Collections.Hashtable pendingReverseLookups = new System.Collections.Hashtable();

        public fcSqlServerListBox()
        {
            pinger.FoundMoreServers += new EventHandler(pinger_FoundMoreServers);
        }
        /// <summary>
        /// Sets a flag for servers where this user has access to see the selected database
        /// </summary>
        public string FlaggedDatabase
        {
            get { return pinger.flaggedDatabase; }
            // The name is stored in lower case so it can be compared without regard to case.
            set { if (value == null) pinger.flaggedDatabase = value; else pinger.flaggedDatabase = value.ToLower(); }
        }
        /// <summary>
        /// asynchronously searches the network for visible servers
        /// </summary>
        public void StartPing()
        {
            this.pinger.ListServers();
        }
        private void pinger_FoundMoreServers(object sender, EventArgs e)
        {
            try
            {
                // Locking the server list keeps the pinger from changing it while it is being
                // walked.
                lock (this)
                {
                    lock (pinger.Servers)
                    {
                        foreach (fcSqlServerAddress ssa in pinger.Servers.Values)
                        {
                            if (this.Items.Contains(ssa))
                                continue;
                            // Addresses starting with a digit are taken as IP addresses and get a
                            // host name lookup on a pool thread before they are added.
                            if (ssa.cAddress[0] >= '0' && ssa.cAddress[0] <= '9')
                                ThreadPool.QueueUserWorkItem(new WaitCallback(ReverseLookup), ssa);
                            else
                                this.BeginInvoke(new MethodInvoker(delegate { AddServer(ssa); }));
                        }
                    }
                }
            }
            catch { }
        }
        private void ReverseLookup(object sender)
        {
            fcSqlServerAddress ssa = sender as fcSqlServerAddress;
            try
            {
                IPHostEntry he = Dns.GetHostEntry(ssa.cAddress);
                if (he != null && he.HostName.Length != 0)
                    ssa.name = he.HostName;
            }
            catch { }
            if (addServerMethod == null)
            {
                Type t = this.GetType();
                addServerMethod = t.GetMethod("AddServer", new Type[] { typeof(fcSqlServerAddress) });
            }
            // AddServer is invoked by reflection, marshalled to the UI thread.
            try
            {
                this.BeginInvoke(new MethodInvoker(delegate { addServerMethod.Invoke(this, new object[] { ssa }); }));
            }
            catch { }
        }
        /// <summary>
        /// Test and Add a server to the list of visible servers (if it wasn't already there)
        /// </summary>
        /// <param name="ssa"></param>
        public void AddServer(fcSqlServerAddress ssa)
        {
            if (!this.Items.Contains(ssa))
                this.Items.Add(ssa);
        }

        protected override void OnDropDown(EventArgs e)
        {
            // Sorting is only turned on when the list opens, so servers found in the meantime are
            // ordered too.
            if (!base.Sorted)
                base.Sorted = true;
            base.OnDropDown(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.F5)
            {
                // F5 clears the list and starts a fresh search.
                this.SelectedItem = null;
                this.Text = "";
                this.Items.Clear();
                this.StartPing();
            }
        }
    }
}
