/*
 * Plain data holder for one networked storage device: identity and description strings, network
 * address with HTTP and HTTPS ports, account identifiers and auth code, and flags for connection
 * state, current-source status and whether a sync folder exists.
 */
namespace MIVIRIO
{
    public class NASInfo
    {
        public string UUID;
        public string FriendlyName;
        public string IPAddress;
        public uint HttpPort;
        public uint HttpsPort;
        public string DeviceUserAuthCode;
        public long DeviceID;
        public long DeviceUserID;
        public bool IsConnected;
        public bool IsCurrentSource;
        public bool SyncFolderExists;
        public string ModelName;
        public string ModelDescription;
        public string SerialNumber;
        public string PresentationURL;
        public string Manufacturer;
        public string DeviceType;


        /// <summary>
        /// Sets every string to empty rather than null and every number and flag to zero or false,
        /// so readers of a fresh instance need no null checks.
        /// </summary>
        public NASInfo()
        {
            UUID = string.Empty;
            FriendlyName = string.Empty;
            IPAddress = string.Empty;
            HttpPort = 0;
            HttpsPort = 0;
            DeviceUserAuthCode = string.Empty;
            DeviceID = 0;
            DeviceUserID = 0;
            IsConnected = false;
            IsCurrentSource = false;
            SyncFolderExists = false;
            ModelName = string.Empty;
            ModelDescription = string.Empty;
            SerialNumber = string.Empty;
            PresentationURL = string.Empty;
            Manufacturer = string.Empty;
            DeviceType = string.Empty;
        }
    }
}
