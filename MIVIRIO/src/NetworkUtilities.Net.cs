using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using TalbeDex;

namespace MIVIRIO
{
    public enum NetworkShareType : uint
    {
        DISK = 0,
    }

    /// <summary>
    /// A share of a server, as the network API lists it (SHARE_INFO_1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NetworkShare
    {
        public string netname;
        public NetworkShareType stype;
        public string remark;
    }

    public partial class NetworkUtilities
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct USE_INFO_2
        {
            public string ui2_local;
            public string ui2_remote;
            public string ui2_password;
            public uint ui2_status;
            public uint ui2_asg_type;
            public uint ui2_refcount;
            public uint ui2_usecount;
            public string ui2_username;
            public string ui2_domainname;
        }

        private const uint USE_WILDCARD = 0xFFFFFFFF;
        private const uint USE_LOTS_OF_FORCE = 2;
        private const uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint NetUseAdd(string uncServerName, uint level, ref USE_INFO_2 buf, out uint parmError);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint NetUseDel(string uncServerName, string useName, uint forceCond);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint NetShareEnum(string serverName, uint level, out IntPtr bufPtr, uint prefMaxLen, out uint entriesRead, out uint totalEntries, ref uint resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern uint NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// Connects to a share with the given credentials; with force, a connection to it that is
        /// already there (and holds other credentials) is dropped first. Gives the Win32 code.
        /// </summary>
        private static uint NetUseAdd(string share, string domain, string user, string password, bool force)
        {
            if (force)
            {
                NetUseDel(null, share, USE_LOTS_OF_FORCE);
            }
            USE_INFO_2 info = new USE_INFO_2();
            info.ui2_remote = share;
            info.ui2_password = password;
            info.ui2_asg_type = USE_WILDCARD;
            info.ui2_username = user;
            info.ui2_domainname = domain;
            uint parmError;
            return NetUseAdd(null, 2, ref info, out parmError);
        }

        /// <summary>
        /// The shares of a server.
        /// </summary>
        public static NetworkShare[] NetworkShares(string server)
        {
            List<NetworkShare> shares = new List<NetworkShare>();
            IntPtr buffer = IntPtr.Zero;
            uint entries, total, resume = 0;
            if (0 == NetShareEnum(server, 1, out buffer, MAX_PREFERRED_LENGTH, out entries, out total, ref resume) && IntPtr.Zero != buffer)
            {
                int size = Marshal.SizeOf(typeof(NetworkShare));
                for (int i = 0; i < entries; i++)
                {
                    shares.Add((NetworkShare)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * size), typeof(NetworkShare)));
                }
            }
            if (IntPtr.Zero != buffer)
            {
                NetApiBufferFree(buffer);
            }
            return shares.ToArray();
        }

        /// <summary>
        /// The devices of a setting: entries "UDN,IP,FriendlyName" separated by ';'; null or
        /// empty gives none.
        /// </summary>
        private static ObservableCollection<Device> GetDevices(string devices)
        {
            ObservableCollection<Device> list = new ObservableCollection<Device>();
            if (String.IsNullOrEmpty(devices))
            {
                return list;
            }
            foreach (string entry in devices.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = entry.Split(',');
                Device device = new Device(fields[0].Trim());
                device.IP = (fields.Length > 1) ? fields[1].Trim() : String.Empty;
                device.FriendlyName = (fields.Length > 2) ? fields[2].Trim() : String.Empty;
                list.Add(device);
            }
            return list;
        }
    }
}
