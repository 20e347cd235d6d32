using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using MIVIRIO;
using TalbeDex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Answers SSDP searches on 127.0.0.1:1900 for each device (twice each), and serves the
    /// device descriptions over HTTP on 127.0.0.1.
    /// </summary>
    public sealed class SsdpResponder : IDisposable
    {
        private readonly UdpClient _udp;
        private readonly HttpListener _http = new HttpListener();
        private readonly Dictionary<string, string> _descriptions = new Dictionary<string, string>();
        private readonly List<string[]> _devices = new List<string[]>();
        private readonly int _port;

        public SsdpResponder(params string[][] devices)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            foreach (string[] d in devices)
            {
                // type, UDN, friendly name
                _devices.Add(d);
                _descriptions["/" + d[1] + ".xml"] = "<?xml version=\"1.0\"?><root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>"
                    + "<device><deviceType>" + d[0] + "</deviceType><friendlyName>" + d[2] + "</friendlyName><manufacturer>Test</manufacturer><modelName>Model</modelName><UDN>" + d[1] + "</UDN></device></root>";
            }
            _http.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            _http.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            _udp = new UdpClient();
            _udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _udp.Client.Bind(new IPEndPoint(IPAddress.Loopback, 1900));
            new Thread(Answer) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = _http.GetContext();
                    string body;
                    byte[] bytes = Encoding.UTF8.GetBytes(_descriptions.TryGetValue(context.Request.Url.AbsolutePath, out body) ? body : String.Empty);
                    context.Response.StatusCode = null == body ? 404 : 200;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        private void Answer()
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    string request = Encoding.ASCII.GetString(_udp.Receive(ref from));
                    if (!request.StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase))
                        continue;
                    foreach (string[] d in _devices)
                    {
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nST: " + d[0] + "\r\nUSN: " + d[1] + "::" + d[0]
                            + "\r\nLOCATION: http://127.0.0.1:" + _port + "/" + d[1] + ".xml\r\n\r\n");
                        _udp.Send(answer, answer.Length, from);
                        _udp.Send(answer, answer.Length, from);
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            _udp.Close();
            _http.Close();
        }
    }

    [Collection("Network")]
    public class NetworkTests
    {
        private const string NasType = "urn:schemas-upnp-org:device:NAS:1";
        private const string S = "/";

        private static void Discover()
        {
            UPnP.DiscoverDeviceTypes = new[] { NasType };
            UPnP.Clear();
            using (new SsdpResponder(
                new[] { NasType, "uuid:nas-0001", "NAS One" },
                new[] { NasType, "uuid:nas-0002", "NAS Two" },
                new[] { "urn:schemas-upnp-org:device:Printer:1", "uuid:printer-0003", "Printer" }))
            {
                UPnP.Refresh();
            }
        }

        [Fact]
        public void DiscoversEachDeviceOnceAndResolvesItsPaths()
        {
            Discover();

            Device[] devices = UPnP.Devices;
            Assert.Equal(new[] { "uuid:nas-0001", "uuid:nas-0002" }, devices.Select(d => d.UDN).ToArray());
            Assert.Equal(new[] { "NAS One", "NAS Two" }, devices.Select(d => d.FriendlyName).ToArray());
            Assert.All(devices, d => Assert.Equal("127.0.0.1", d.IP));

            Assert.Equal("127.0.0.1", NetworkUtilities.ResolveUuID("uuid:nas-0002"));
            Assert.Equal("127.0.0.1" + S + "share" + S + "backup" + S, NetworkUtilities.ResolveDestinationPath("uuid:nas-0001" + S + "share" + S + "backup"));
            Assert.Equal("NAS Two" + S + "share" + S, NetworkUtilities.ResolveFriendlyPath("uuid:nas-0002" + S + "share"));
            Assert.Equal(String.Empty, NetworkUtilities.ResolveDestinationPath("uuid:unknown" + S + "share"));
            Assert.Null(NetworkUtilities.ResolveFriendlyPath("uuid:unknown" + S + "share"));
        }

        [Fact]
        public void WithoutDiscoveryTheConfiguredDevicesAnswer()
        {
            UPnP.Clear();
            Assert.Equal("127.0.0.9", NetworkUtilities.ResolveUuID("uuid:configured-0001"));
            Assert.Equal(String.Empty, NetworkUtilities.ResolveUuID("uuid:nas-0001"));
        }

        [Fact]
        public void CredentialsAreStoredEncryptedAndReadBack()
        {
            string share = "uuid:nas-" + Guid.NewGuid().ToString("N");
            NetworkUtilities.NetUseSave(share, "WORKGROUP", "backup", "s3cret");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\ObsaVio\\QuateLix\\Credentials\\" + share))
            {
                Assert.Equal("backup", key.GetValue("User"));
                Assert.Equal("WORKGROUP", key.GetValue("Domain"));
                byte[] cipher = (byte[])key.GetValue("Password");
                Assert.NotEqual(Encoding.Unicode.GetBytes("s3cret"), cipher);
                Assert.Equal("s3cret", Encoding.Unicode.GetString(WDEncrypt.Encryption.Decrypt(cipher)));
            }
        }

        [Fact]
        public void RegistrySettingsKeepValuesAndDevices()
        {
            Registry.LocalMachine.DeleteSubKeyTree(RegistrySettings.RegistryAppPath, false);
            // Absent values read as the app settings' defaults.
            Assert.True(RegistrySettings.EnableHash);
            RegistrySettings.EnableHash = false;
            Assert.False(RegistrySettings.EnableHash);

            NASInfo info = new NASInfo();
            info.DeviceID = 42;
            info.UUID = "uuid:nas-0001";
            info.FriendlyName = "NAS One";
            info.IPAddress = "127.0.0.1";
            info.DeviceUserAuthCode = "auth-code";
            RegistrySettings.SetDeviceByID(info);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistrySettings.RegistryAppPath + "\\Devices\\42"))
                Assert.NotEqual(Encoding.Unicode.GetBytes("auth-code"), (byte[])key.GetValue("DeviceUserAuthCode"));

            NASInfo read = RegistrySettings.GetDeviceByID(42);
            Assert.Equal("NAS One", read.FriendlyName);
            Assert.Equal("auth-code", read.DeviceUserAuthCode);
            Assert.Equal(new long[] { 42 }, RegistrySettings.Devices.Select(d => d.DeviceID).ToArray());
            Assert.Null(RegistrySettings.GetDeviceByID(7));
        }
    }
}
