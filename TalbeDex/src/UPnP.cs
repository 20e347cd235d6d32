/*
 * Finds devices on the local network with SSDP and keeps them in one shared, sorted collection.
 * Refresh sends a search request and reads replies until a receive times out. For each reply whose
 * ST is in DiscoverDeviceTypes, it starts a task that downloads the LOCATION description XML,
 * builds a Device and passes it to OnCombine, through the dispatcher when one is given.
 * MonitorBroadcast joins the multicast group on port 1900 and keeps listening, adding devices on
 * alive notices and removing them on byebye. If Refresh finds nothing, it falls back to the COM
 * UPnP device finder. DiscoverDeviceTypes must be set before either method runs, because every
 * filter calls Contains on it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Xml;
using System.Linq;
using System.IO;
using System.Windows;
using WDUtilities;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TalbeDex
{
    public class UPnP
    {
		public const string SsdpAliveNts = "ssdp:alive";
		public const string SsdpByeByeNts = "ssdp:byebye";
        /// <summary>
        /// Multicast time-to-live for Refresh's search socket, limiting how many router hops the
        /// request may cross.
        /// </summary>
        public const UInt16 SocketTtl = 4;

        /// <summary>
        /// ST ssdp:all asks every device to answer, MX 3 lets responders delay up to three seconds,
        /// and the empty line ends the headers.
        /// </summary>
        static string discovery_request =
            "M-SEARCH * HTTP/1.1\r\n" +
            "HOST: 239.255.255.250:1900\r\n" +
            "MAN: \"ssdp:discover\"\r\n" +
            "ST: ssdp:all\r\n" +
            "MX: 3\r\n" +
            "\r\n";
        
		/// <summary>
		/// Filled with the sender's endpoint by each EndReceiveFrom in the monitoring loop; all
		/// receives share it.
		/// </summary>
		static EndPoint RemoteEp;
        static UPNPLib.UPnPDeviceFinder _FallbackFinder;
        /// <summary>
        /// Receive buffer for the monitoring loop; the next receive is begun only after the current
        /// datagram is decoded.
        /// </summary>
        static byte[] MainBuffer = new byte[4096];

        /// <summary>
        /// Kept sorted by Device's default ordering so OnCombine can binary search and insert in
        /// place.
        /// </summary>
        static SortableObservableCollection<Device> _workingSet = new SortableObservableCollection<Device>();
        
		public static void Clear()
		{
			lock (Available) {
				Available.Clear();
			}
		}
		public static int Count()
		{
        	lock (Available) {
        		return Available.Count;
			}
		}
        /// <summary>
        /// Copies the collection under the lock, so callers can enumerate the array while discovery
        /// keeps changing the list.
        /// </summary>
        public static Device[] Devices
        {
        	get {
        		lock (Available) {
        			return Available.ToArray();
        		}
        	}
        }
        /// <summary>
        /// Returns the live collection without locking; code elsewhere that enumerates it during
        /// discovery should lock on it as the methods here do.
        /// </summary>
        public static SortableObservableCollection<Device> Available
        {
            get
            {
                return _workingSet;
            }
        }

        public static string[] DiscoverDeviceTypes{ get; set; }

        /// <summary>
        /// Where the search goes: app setting SsdpSearchAddress, by default the broadcast address.
        /// </summary>
        static IPAddress SearchAddress
        {
            get
            {
                // A missing or empty setting gives the broadcast address; a value that is not an
                // IP address makes Parse throw, and Refresh does not catch that.
                string address = System.Configuration.ConfigurationSettings.AppSettings["SsdpSearchAddress"];
                return String.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address);
            }
        }

        ///<summary> Called when a delayed discovery of a match is made, GUI/CROSSTHREAD SAFE </summary>
        public delegate void CombineDelegate(Device device);
        /// <summary>
        /// A negative BinarySearch result is the complement of the insertion point, e.g. with [A,
        /// C] adding B yields ~1 = -2 and ~(-2) = 1, so B goes between them; a device that compares
        /// equal to an existing one is not added again.
        /// </summary>
        public static void OnCombine(Device device)
        {
        	lock (Available)
        	{
        		int index = Available.BinarySearch(device);
        		if (index < 0) {
        			Available.Insert(~index, device);
        		}
        	}
        }

        private delegate bool ContainsDeviceDelegate(string resp);
        /// <summary>
        /// Only the first USN header is checked, since the loop returns inside it; the USN is
        /// wrapped in a placeholder Device and searched by the USN comparer; a message without a
        /// USN line gives false.
        /// </summary>
        private static bool OnContainsDevice(string resp)
        {
			string[] Components = resp.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in Components)
			{
				if (line.ToLower().StartsWith("usn:")) {
					string usn = line.Substring(4).Trim();
					Device fake = new Device(usn);
					lock (Available) {
						int index = Available.BinarySearch(fake, Device.ComparerUSN);
						return index >= 0;
					}
				}
			}
			return false;
        }

		private delegate void RemoveDeviceDelegate(string resp);
        /// <summary>
        /// Every USN header line builds a Device from its USN and removes an entry equal to it; if
        /// none is equal, the list is unchanged.
        /// </summary>
        private static void OnRemoveDevice(string resp)
		{
			string[] Components = resp.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in Components) {
				if (line.ToLower().StartsWith("usn:"))
				{
					Console.WriteLine(string.Format("{0}, {1}", SsdpByeByeNts, line));
					string usn = line.Substring(4).Trim();
					Device gone = new Device(usn);
					lock (Available) {
						Available.Remove(gone);
					}
				}
			}
        }

        /// <summary>
        /// Completion callback for the monitoring socket; AsyncState holds the socket and the
        /// dispatcher, and each call handles one datagram and then starts the next receive.
        /// </summary>
        private static void HandleReceive(IAsyncResult result)
        {
            // Runs on the thread pool: each LOCATION line is fetched over HTTP and parsed into a
            // Device. A failure on one line is logged with that line and does not stop the
            // remaining lines.
            Action<Object> b = obj =>
            {
                try
                {
                    Object[] objArr = obj as Object[];

                    Dispatcher dispatcher = objArr[0] as Dispatcher;
                    string mss = objArr[1] as string;

                    //properly parse the location
                    string[] Components = mss.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in Components)
                    {
                        if (line.ToLower().StartsWith("location:"))
                        {
                            try
                            {
                                Uri uri = new Uri(line.Substring(9).Trim());

                                HttpWebRequest httpwr = WebRequest.Create(uri) as HttpWebRequest;
                                using (WebResponse webResponse = httpwr.GetResponse ())
                                using (Stream stream = webResponse.GetResponseStream ())
                                using (StreamReader reader = new StreamReader (stream)) {
					                XmlDocument xDoc = new XmlDocument();
                                    // With no resolver, XmlDocument does not fetch external DTDs
                                    // or entities referenced by the description.
                                    xDoc.XmlResolver = null;
                                    xDoc.Load (reader);
                                
                                    Device d = new Device(xDoc.DocumentElement["device"], xDoc.CreateNavigator(), line.Substring(9).Trim());
                                    // The description's own Type is checked again, since the NT
                                    // match only covered the announcement.
                                    if (DiscoverDeviceTypes.Contains(d.Type)) {
    						            dispatcher.BeginInvoke(new CombineDelegate(OnCombine), DispatcherPriority.Background,
    						                                   d);
                                    }
				                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(string.Format("{0}   {1}", ex.Message, line));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            };
            try
            {
                Object[] args = result.AsyncState as Object[];
                Socket socket = args[0] as Socket;
                Dispatcher dispatcher = args[1] as Dispatcher;
                
                try
                {
                    int length = socket.EndReceiveFrom(result, ref RemoteEp);
                    string decoded = System.Text.Encoding.ASCII.GetString(MainBuffer, 0, length);
                    // M-SEARCH requests from other searchers, including Refresh, also arrive on
                    // port 1900 and are ignored.
                    if (!decoded.ToLower().StartsWith("m-search *"))
                    {
						string[] Components = decoded.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string line in Components) {
	                        // Only the first NT line decides; an unlisted type ends the scan, so
	                        // the message is dropped.
	                        if (line.ToLower().StartsWith("nt:")) {
	                        	string NT = line.Substring(3).Trim();
	                    		if (!DiscoverDeviceTypes.Contains(NT))
	                    			break;
	
	                        	// Second pass over the same lines for the NTS header; an NTS value
	                        	// other than alive or byebye ends this pass.
	                        	foreach (string wline in Components)
								{
									if (wline.ToLower().StartsWith("nts:")) {
										if (wline.ToLower().Contains(SsdpAliveNts)) {
											// Invoke runs the check on the dispatcher thread and
											// waits for it, so an already known USN skips the HTTP
											// fetch.
											if ((bool)dispatcher.Invoke(new ContainsDeviceDelegate(OnContainsDevice), decoded))
												break;

											Task.Factory.StartNew(b, new Object[] { dispatcher, decoded });
										} else if (wline.ToLower().Contains(SsdpByeByeNts)) {
											Console.WriteLine(SsdpByeByeNts);
										    dispatcher.BeginInvoke(new RemoveDeviceDelegate(OnRemoveDevice),
													DispatcherPriority.Background, decoded);
										} else
											break;
									}
								}
								// Once the first NT line is handled, the remaining lines are not
								// scanned.
								break;
							}
						}
					}
                }
                finally
                {
                    // Re-arming in finally keeps the loop going even when handling a datagram
                    // throws; if BeginReceiveFrom itself throws, the outer catch logs it and
                    // listening stops.
                    socket.BeginReceiveFrom(MainBuffer, 0, MainBuffer.Length, SocketFlags.None, ref RemoteEp, HandleReceive, args);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Joins the multicast group on the IPv4 addresses of non-loopback interfaces, binds port
        /// 1900 on every local address with ReuseAddress so other SSDP listeners can share the
        /// port, and starts the receive chain with the dispatcher passed through to HandleReceive.
        /// </summary>
        public static void MonitorBroadcast(Dispatcher dispatcher)
        {
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            foreach (NetworkInterface nif in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (NetworkInterfaceType.Loopback != nif.NetworkInterfaceType)
                {
                    try
                    {
                        if (nif.Supports (NetworkInterfaceComponent.IPv4)) {
                            IPInterfaceProperties ipprops = nif.GetIPProperties();
                            foreach (UnicastIPAddressInformation uiai in ipprops.UnicastAddresses)
                            {
                                if (uiai.Address.AddressFamily != AddressFamily.InterNetwork)
                                    continue;
                                Console.WriteLine(uiai.Address.ToString());
                                try
                                {
                                    sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                                                            new MulticastOption(IPAddress.Parse("239.255.255.250"), uiai.Address));
                                    // After the first address on an interface joins, its other
                                    // addresses are skipped; a failed join moves on to the next
                                    // address.
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                
                            }
                        }
                    } catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            IPEndPoint localEp = new IPEndPoint(IPAddress.Any, 1900);
            sock.Bind(localEp);
            // Placeholder sender endpoint (address 0) that the first EndReceiveFrom overwrites.
            RemoteEp = new IPEndPoint(0, 1900);
            sock.BeginReceiveFrom(MainBuffer, 0, MainBuffer.Length, SocketFlags.None, ref RemoteEp, HandleReceive, new Object[] { sock, dispatcher });
            
        }

		/// <summary> Discover devices and refresh Available list (UI_Thread required) </summary>
        public static void Refresh(Dispatcher dispatcher)
        {
        // Devices found by this search; with a dispatcher they are only queued to it, so Count()
        // does not show them yet.
        int found = 0;
    	// Unlike the monitor's task, this one counts found devices and does not recheck Type. It
    	// stops after the first LOCATION line, whether that line succeeds or fails. With a null
    	// dispatcher it calls OnCombine on the task thread, relying on its lock.
    	Action<Object> b = obj =>
        {
            try
            {
                Object[] objArr = obj as Object[];

                Dispatcher taskDispatcher = objArr[0] as Dispatcher;
                string mss = objArr[1] as string;

                //properly parse the location
                string[] Components = mss.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in Components)
                {
                    if (line.ToLower().StartsWith("location:"))
                    {
                        try
                        {
                            Uri uri = new Uri(line.Substring(9).Trim());

                            HttpWebRequest httpwr = WebRequest.Create(uri) as HttpWebRequest;
                            using (WebResponse webResponse = httpwr.GetResponse ())
                            using (Stream stream = webResponse.GetResponseStream ())
                            using (StreamReader reader = new StreamReader (stream)) {
                                XmlDocument xDoc = new XmlDocument();
                                xDoc.XmlResolver = null;
                                xDoc.Load (reader);
                            
                                Device d = new Device(xDoc.DocumentElement["device"], xDoc.CreateNavigator(), line.Substring(9).Trim());
                                // Tasks run concurrently, so the count is incremented atomically;
                                // it is read only after every task has finished.
                                Interlocked.Increment(ref found);
					            if (taskDispatcher != null) {
    					            taskDispatcher.BeginInvoke(new CombineDelegate(OnCombine), DispatcherPriority.Background,
    					                                   d);
    					        } else {
    					            OnCombine (d);
    					        }
			                }
                            break;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        };
            List<Task> TaskList = new List<Task> ();

            using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // The broadcast option lets the request go to the default broadcast address; the
                // TTL applies when SsdpSearchAddress names a multicast address.
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                sock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, SocketTtl);
                
                // A receive that waits 1.5 s throws; bytes was reset to 0 before the call, so the
                // loop ends, while an exception after a successful receive leaves bytes above 0
                // and reading continues.
                sock.ReceiveTimeout = 1500;
                
                byte[] send_buffer = Encoding.ASCII.GetBytes(discovery_request);
                byte[] recvBuffer = new byte[4096];

                IPEndPoint ep = new IPEndPoint(SearchAddress, 1900);

                // The request goes out three times; a device answering more than once starts more
                // than one fetch, and OnCombine adds only one of the equal devices.
                sock.SendTo(send_buffer, ep);
                sock.SendTo(send_buffer, ep);
                sock.SendTo(send_buffer, ep);
                
                int bytes;
                do
                {
                	bytes = 0;
                    try
                    {
                       bytes = sock.Receive(recvBuffer);
                       string decoded = System.Text.Encoding.ASCII.GetString(recvBuffer, 0, bytes);
	                    string[] Components = decoded.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
	                    foreach (string line in Components) {
	                        // Only the first ST line decides; an accepted reply starts a fetch
	                        // task that is kept in the list for the wait below.
	                        if (line.ToLower().StartsWith("st:")) {
		                    	string ST = line.Substring(3).Trim();
		                    	if (!DiscoverDeviceTypes.Contains(ST))
		                    		break;
		                    	
	                 			Task t = Task.Factory.StartNew(b, new Object[] { dispatcher, decoded });
	                 			TaskList.Add(t);
	                            break;
	                    	}
	                    }
                    }
                    catch(Exception ex)
                    {
                    	Console.WriteLine(ex.Message);
                    }
                }
                while (bytes > 0);
            }
                
                // Polls every 100 ms until the list is empty. Continue inside the switch moves to
                // the next task, while break only leaves the switch and reaches RemoveAt. Walking
                // from the end keeps removals from shifting unvisited indexes: with 3 tasks,
                // removing index 1 leaves index 0 in place.
                int taskc = TaskList.Count ();
                while (taskc != 0) {
                	for (int i = taskc - 1; i >= 0; i--) {
	                	switch (TaskList [i].Status) {
	                		case TaskStatus.Created:
	                		case TaskStatus.WaitingForActivation:
	                		case TaskStatus.WaitingToRun:
	                		case TaskStatus.Running:
	                		case TaskStatus.WaitingForChildrenToComplete:
	                			continue;
	                		
	                		case TaskStatus.RanToCompletion:
	                		case TaskStatus.Canceled:
	                		case TaskStatus.Faulted:
	                			break;
	                		
	                		default: continue;
	                	}
	                	
	                	TaskList.RemoveAt (i);
                	}
                	
                	Thread.Sleep (100);
                	taskc = TaskList.Count ();
                }
                // Count() includes devices from earlier searches, so the fallback runs only when
                // the list is empty and this search parsed no description.
                if (Count() == 0 && 0 == found) { //try the alt method
                    try {
	                    if (_FallbackFinder == null) {
                            // The finder is created once from its CLSID and cached; the catch
                            // below clears it, so the next Refresh creates it again.
                            _FallbackFinder = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E2085F28-FEB7-404A-B8E7-E659BDEAAA02"))) as UPNPLib.UPnPDeviceFinder;
                        }
                        // Each root device returned is filtered by its Type before being added.
                        UPNPLib.UPnPDevices devices = _FallbackFinder.FindByType ("upnp:rootdevice", 0);
                        if (devices != null) {
                            foreach (UPNPLib.UPnPDevice device in devices) {
                                if (DiscoverDeviceTypes.Contains (device.Type)) {
                                    if (dispatcher != null) {
					                    // The object array is the argument list for BeginInvoke,
					                    // so OnCombine receives the Device itself.
					                    dispatcher.BeginInvoke (new CombineDelegate (OnCombine), DispatcherPriority.Background, new object[] {
	    					                                   new Device (device)});
	    					        } else {
                                        OnCombine (new Device (device));
                                    }
                                }
                            }
                        }
                    } catch (Exception ex) {
                        _FallbackFinder = null;
                        Console.WriteLine (ex.Message);
                    }
                }
                Console.WriteLine ("Finished discovery.");
        }
        
        /// <summary>
        /// Without a dispatcher, devices are added directly from the task threads and the fallback
        /// loop.
        /// </summary>
        public static void Refresh() { Refresh (null); }
    }
}
