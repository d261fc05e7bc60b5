/*
 * Finds devices on the local network by UDP broadcast and lists those that answer. CallListener
 * works out the broadcast address of the interface that holds the host's first IPv4 address, sends
 * the probe text to port 7000, then loops on the port 7001 listener. The loop ends when a 5-second
 * timer sets done or a receive times out. Each reply from another address passes its IP, parsed
 * name and prefix through DeviceRecivedCommunicationData to CollectDataInfo, which adds a row if
 * the prefix matches. Selecting a row stores its IP for the two buttons that open the device's web
 * page. Listener wraps a TCP socket that accepts connections asynchronously and passes each one to
 * its event subscribers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Timers;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;

namespace TCConfigII
{
    public partial class Form1 : Form
    {      
        /// <summary>
        /// One parsed reply: the sender's IP, the text after the reply prefix, and the reply's
        /// leading characters that are checked against that prefix.
        /// </summary>
        public struct Data {
            public string IP;
            public string Name;
            public string FeedbackMsg;
        }

        private const int sendPort = 7000;      
        private const int listenPort = 7001; 

        //variables 
        public string BroadcastMsg = "TWN12345";
        /// <summary>
        /// The reply prefix that CollectDataInfo expects; its length also marks where the device
        /// name starts in a reply.
        /// </summary>
        public string ReceiveBroadcastMsg = "TCPConv12345"; 
        public string BroadcastIP = "0.0.0.0";
        /// <summary>
        /// Set when a matching interface is found so the outer interface loop can break;
        /// CallListener clears it again before sending.
        /// </summary>
        public bool broadcastFound = false;
        public Data DeviceRecivedCommunicationData;
        /// <summary>
        /// Bound to port 7001 when the form is built and reused by every search; button3_Click sets
        /// its receive timeout.
        /// </summary>
        public UdpClient listener = new UdpClient(listenPort);
        public string subnetmaskIP;      
        /// <summary>
        /// done ends the receive loop; OnTimedEvent sets it from a timer thread, and the
        /// SocketException handler sets it too.
        /// </summary>
        public bool done = false, EnableListViewItemSelection;
        /// <summary>
        /// Receive overwrites this with each sender's endpoint, which supplies the device IP.
        /// </summary>
        public IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, listenPort);
        public string IPAddressLINK;
        public string IPAddressLINKcall;
        public string ipAddressString; 
        public bool ReceivedMsgBool = false;
        public Socket sck;
        private static Listener l;
        private static List<Socket> sockets;
        public static System.Timers.Timer myTimer;
        private System.Threading.SynchronizationContext uiContext;
        private System.Threading.Thread workerThread;

        /// <summary>
        /// Both connect buttons stay disabled until a row is selected, because they need
        /// IPAddressLINK.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            ConnectBtn.Enabled = false;
            ConnectToPrinter_btn.Enabled = false;
        }

        /// <summary>
        /// The 5000 ms receive timeout makes a quiet Receive throw SocketException, which ends the
        /// search in CallListener's catch. Clearing IPAddressLINK makes the connect handlers do
        /// nothing until a row is chosen again.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            done = false;
            listener.Client.ReceiveTimeout = 5000;  
            DevDataList_listView.Items.Clear();
            IPAddressLINK = "";
            CallListener();           
        }

        public static string GetBroadcastAddress(string ipAddress, string subnetMask)
        {
            IPAddress ip = IPAddress.Parse(ipAddress);
            IPAddress subnet = IPAddress.Parse(subnetMask);

            byte[] ipBytes = ip.GetAddressBytes();
            byte[] subnetBytes = subnet.GetAddressBytes();
            if (ipBytes.Length != subnetBytes.Length)
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastBytes = new byte[ipBytes.Length];
            for (int i = 0; i < broadcastBytes.Length; i++)
            {
                broadcastBytes[i] = (byte)(ipBytes[i] | (subnetBytes[i] ^ 255));
            }
            return new IPAddress(broadcastBytes).ToString();
        }

        public void CallListener()
        {
            Byte[] receive;
            string returnData; 
            string StrIP;
            string StrNetmask;

            IPHostEntry host;
            // localIP is the first IPv4 address of the host name, or null if there is none.
            string localIP = "";
            host = Dns.GetHostEntry(Dns.GetHostName());
            localIP = host.AddressList
                    .Where(addr => addr.AddressFamily == AddressFamily.InterNetwork)
                    .Select(addr => addr.ToString())
                    .FirstOrDefault();

            BroadcastIP = IPAddress.Broadcast.ToString();
            foreach (NetworkInterface netInf in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (netInf.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                else
                {
                    var unicastAddresses = netInf.GetIPProperties().UnicastAddresses;
                    foreach (UnicastIPAddressInformation unicastAddress in unicastAddresses)
                    {
                        // Matches by string form to find the interface that owns localIP, so its
                        // mask can be read.
                        if (unicastAddress.Address.ToString() == localIP)
                        {
                            Console.WriteLine("\tIP Address is {0}", unicastAddress.Address);
                            Console.WriteLine("\tSubnet Mask is {0}", unicastAddress.IPv4Mask);
                            subnetmaskIP = unicastAddress.IPv4Mask.ToString();
                            BroadcastIP = GetBroadcastAddress(localIP, subnetmaskIP);
                            broadcastFound = true;
                            break;
                        }
                    }

                    if (broadcastFound)
                        break;
                }
            }
            broadcastFound = false;

            // Connect on a UDP socket only sets the default destination; EnableBroadcast is needed
            // before sending to a broadcast address.
            sck = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);  
            sck.EnableBroadcast = true;
            try
            {
                sck.Connect(BroadcastIP,  sendPort); // IP OF DEVICE , PORT OF DEVICE

                if (sck.Connected) Console.WriteLine("CONNECTED!!!!!!!!!!!!!!!!!!!!!!!");

                sck.Send(Encoding.Default.GetBytes(BroadcastMsg)); // sent to UDP method      
            }
            finally
            {
                // The finally block closes the send socket even if Connect or Send throws; such an
                // exception still leaves CallListener.
                sck.Close(); 
            }
            button3.Enabled = false;
            EnableListViewItemSelection = false;

            // Refresh paints the wait dialog now, since the receive loop below runs on this
            // thread.
            MsgFrm MsgFrmDemo = new MsgFrm();
            MsgFrmDemo.Show();
            MsgFrmDemo.Refresh();

            ConnectBtn.Enabled = false;
            ConnectToPrinter_btn.Enabled = false;
            // The timer fires once after 5 s and sets done. The loop checks done only after the
            // next Receive returns with data or times out.
            int iTimeOutSeconds = 5;
            myTimer = new System.Timers.Timer(iTimeOutSeconds * 1000);
            myTimer.Interval = iTimeOutSeconds * 1000;
            myTimer.Elapsed += OnTimedEvent;

            myTimer.Enabled = true;
            try 
            {
                while (!done)
                {
                    Console.WriteLine("Waiting for broadcast");                    
                    receive = listener.Receive(ref groupEP);                   
                    Console.WriteLine("Received a broadcast from {0}", groupEP.ToString());
                    returnData = Encoding.ASCII.GetString(receive, 0, receive.Length);
                    Console.WriteLine("data follows \n{0}\n\n", returnData);
                    // certain different messages are sent  software should check for internal send back message.
                    if (returnData.Contains(BroadcastMsg))
                        ReceivedMsgBool = true;
                    else ReceivedMsgBool = false;

                    // The probe can arrive back at the listener; skipping the local address and
                    // any payload containing BroadcastMsg keeps that echo out of the list.
                    DeviceRecivedCommunicationData.IP = groupEP.Address.ToString();
                    if ((localIP != DeviceRecivedCommunicationData.IP) && !ReceivedMsgBool)
                    {
                        // The name is the text after the prefix plus one separator character.
                        // Example: "TCPConv12345 Printer1" has 21 characters, giving Substring(13,
                        // 8) = "Printer1". A reply no longer than the prefix gets the name "-".
                        if (returnData.Length-ReceiveBroadcastMsg.Length  > 0)
                           DeviceRecivedCommunicationData.Name = returnData.Substring(ReceiveBroadcastMsg.Length+1, returnData.Length - ReceiveBroadcastMsg.Length-1);
                        else
                            DeviceRecivedCommunicationData.Name = "-";

                        // This takes at most the prefix length, so a shorter reply yields a
                        // shorter string, and CollectDataInfo then rejects it.
                        DeviceRecivedCommunicationData.FeedbackMsg = returnData.Substring(0, Math.Min(returnData.Length, ReceiveBroadcastMsg.Length));
                        CollectDataInfo(); //update the datalist
                        button3.Enabled = true;
                    }
                }
                button3.Enabled = true;
                MsgFrmDemo.Close();
            }
            catch (SocketException)
            {
                // A receive timeout lands here and ends the search normally; other exception types
                // leave CallListener.
                Console.WriteLine("\nEXCEPTION !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\n"); 
                button3.Enabled = true;
                done = true;
                EnableListViewItemSelection = true;
                MsgFrmDemo.Close();
            }
            button3.Enabled = true;
        }
     
        /// <summary>
        /// Runs on a thread-pool thread and only stops the timer and raises the flag that the
        /// receive loop checks.
        /// </summary>
        public void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            Console.WriteLine("The Elapsed event was raised at {0}", e.SignalTime);
            myTimer.Stop(); 
            done = true;
        }

        /// <summary>
        /// Adds a row only when the reply prefix matches exactly, with the name in the first column
        /// and the IP as a subitem. A device that answers twice gets two rows.
        /// </summary>
        public void CollectDataInfo()
        {
            if (DeviceRecivedCommunicationData.FeedbackMsg == ReceiveBroadcastMsg)
            {
                ListViewItem lstItem = new ListViewItem(DeviceRecivedCommunicationData.Name);
                lstItem.SubItems.Add(DeviceRecivedCommunicationData.IP); 
                DevDataList_listView.BeginUpdate(); 
                DevDataList_listView.Items.Add(lstItem);
                DevDataList_listView.EndUpdate(); 
                DevDataList_listView.Refresh();  
            }
        }

        private void MouseOverForm(object sender, EventArgs e)
        {
            button3.Enabled = true;
        }

        /// <summary>
        /// This event also fires when the selection is cleared; the count check skips that case,
        /// leaving the last IP and the enabled buttons as they were. SubItems[1] is the IP column.
        /// </summary>
        private void DevDataList_listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DevDataList_listView.SelectedItems.Count > 0)
            {
                ListViewItem item = DevDataList_listView.SelectedItems[0];
                IPAddressLINK = item.SubItems[1].Text; 
                ConnectBtn.Enabled = true;
                ConnectToPrinter_btn.Enabled = true;
            }
        }

        /// <summary>
        /// Opens the device page on port 81 through Process.Start. A Win32Exception is shown only
        /// for the one error code tested; other codes pass silently.
        /// </summary>
        private void ConnectBtn_Click(object sender, EventArgs e)
        {
            if (IPAddressLINK != "")
            {
                IPAddressLINKcall = "http://" + IPAddressLINK+":81" ;
                try
                {
                    System.Diagnostics.Process.Start(IPAddressLINKcall);
                }
                catch (System.ComponentModel.Win32Exception noBrowser)
                {
                    if (noBrowser.ErrorCode == -2147467259)
                        MessageBox.Show(noBrowser.Message);
                }
                catch (System.Exception other)
                {
                    MessageBox.Show(other.Message);
                }
            }                             
        }

        private void ConnectToPrinter_btn_Click(object sender, EventArgs e)
        {
            if (IPAddressLINK != "")
            {
                // Same as ConnectBtn_Click but without a port, so the URL uses the HTTP default.
                IPAddressLINKcall = "http://" + IPAddressLINK;
                try
                {
                    System.Diagnostics.Process.Start(IPAddressLINKcall);
                }
                catch (System.ComponentModel.Win32Exception noBrowser)
                {
                    if (noBrowser.ErrorCode == -2147467259)
                        MessageBox.Show(noBrowser.Message);
                }
                catch (System.Exception other)
                {
                    MessageBox.Show(other.Message);
                }
            }
        }
    }
    /// <summary>
    /// Accepts TCP connections on Port, one at a time, and hands each accepted socket to the
    /// SocketAccepted subscribers.
    /// </summary>
    class Listener
    {
        public bool Listening { get; private set; }
	    public int Port { get; private set; }

	    private Socket sock;
	    private SocketAcceptedHandler acceptedHandler;
        public delegate void SocketAcceptedHandler(Socket e);

	    /// <summary>
	    /// Each accessor retries its compare-exchange until no other thread has changed
	    /// acceptedHandler between the read and the write, so concurrent subscribes and
	    /// unsubscribes are never lost.
	    /// </summary>
	    public event SocketAcceptedHandler SocketAccepted 
	    {
		    add {
			    SocketAcceptedHandler handler = acceptedHandler;
			    SocketAcceptedHandler prev;

			    do {
				    prev = handler;
				    SocketAcceptedHandler next = (SocketAcceptedHandler) Delegate.Combine (prev, value);
				    handler = System.Threading.Interlocked.CompareExchange (ref acceptedHandler, next, prev);
			    } while (handler != prev);
		    }
		    remove {
			    SocketAcceptedHandler handler = acceptedHandler;
			    SocketAcceptedHandler prev;

			    do {
				    prev = handler;
				    SocketAcceptedHandler next = (SocketAcceptedHandler) Delegate.Remove (prev, value);
				    handler = System.Threading.Interlocked.CompareExchange (ref acceptedHandler, next, prev);
			    } while (handler != prev);
		    }
	    }
	    
        /// <summary>
        /// The socket is created here but not bound until Start.
        /// </summary>
        public Listener (int port)
	    {
		    Port = port;
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

	    /// <summary>
	    /// Binds to every interface on Port with a backlog of 0 and starts the first asynchronous
	    /// accept; calling it while already listening does nothing.
	    /// </summary>
	    public void Start ()
	    {
		    if (Listening)
			    return;

		    sock.Bind (new IPEndPoint (IPAddress.Any, Port));
		    sock.Listen (0);

		    sock.BeginAccept (callback, null);
		    Listening = true;
	    }


	    /// <summary>
	    /// A closed socket cannot be bound again, so a new one is made here to let Start run again
	    /// later.
	    /// </summary>
	    public void Stop ()
	    {
		    if (!Listening)
			    return;

		    sock.Close ();
		    Listening = false;
		    sock = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
	    }
	

	    /// <summary>
	    /// Ends the pending accept, calls the subscribers, then starts the next accept. After Stop
	    /// closes the socket, EndAccept throws; the catch logs the message and the accept chain
	    /// ends. A subscriber that throws also ends the chain.
	    /// </summary>
	    private void callback (IAsyncResult ar)
	    {
		    try {
			    Socket accepted = sock.EndAccept (ar);

			    if (acceptedHandler != null) {
				    acceptedHandler (accepted);
			    }

			    sock.BeginAccept (callback, null);
		    } catch (Exception e) {
			    Console.WriteLine (e.Message);
			    return;
		    }
	    }
    }
}
