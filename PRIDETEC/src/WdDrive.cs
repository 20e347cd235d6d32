/*
 * Wraps one storage device, either a locally attached drive reached through an IApolloDrive or a
 * network device described by a NASDrive, as a bindable WPF model that raises PropertyChanged for
 * the UI. Local drives read and write 512-byte device blocks guarded by a checksum for the label
 * and the password hint. Passwords are sent to the device as iterated SHA-256 hashes, and a
 * 15-second timer polls the progress of a drive self-test, reporting it through a static event.
 * Partition and share lists are kept sorted with BinarySearch, are changed on the UI dispatcher
 * and are diffed against a snapshot so that stale entries are removed. Erase and eject run on
 * background threads and report back to the dispatcher, and stored credentials live as encrypted
 * binary values in the current user's registry hive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using AlraRia;
using WDEncrypt;
using MIVIRIO;
using Path = System.IO.Path;
using LormeVia;
using WDUtilities;
using WDUtilities.Converters;
using nas3g;

namespace PRIDETEC
{
    /// <summary>
    /// Equality, ordering and hashing all rest on DeviceUniqueId, so two instances built for the
    /// same device compare equal even when their other fields differ.
    /// </summary>
    public class WdDrive : IComparable<WdDrive>, IEquatable<WdDrive>, INotifyPropertyChanged
    {
        #region events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers include thread-pool tasks started by the capacity setters, so handlers can run
        /// off the UI thread. WPF bindings marshal simple property changes themselves, but other
        /// subscribers must not assume they are on the dispatcher.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Assign to a temporary variable in case another thread unsets the event handler
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion


        #region static fields
        /// <summary>
        /// The command names are also passed to LocaleMgr.LookupString in GetContextMenu, so each
        /// name must exist as a localization key.
        /// </summary>
        public static RoutedCommand EjectCmd = new RoutedCommand("EJECT_DISK_mnu", typeof(object));
        public static RoutedCommand OpenCmd = new RoutedCommand("EXPLORER_mnu", typeof(Window));
        public static RoutedCommand PropertiesCmd = new RoutedCommand("PROPERTIES_mnu", typeof(Window));
        #endregion


        #region read-only properties
        protected const int FACILITY_WIN32 = 7;
        protected const int ERROR_NO_ERROR = 0;
        protected const int ERROR_NO_TOKEN = 1008;
        /// <summary>
        /// These are written as the first four bytes of the 512-byte blocks. The password-info
        /// signature heads block 1, which holds the hint, and the info-block signature heads block
        /// 2, which holds the label.
        /// </summary>
        protected const UInt32 PasswordInfoSignature = 0x57440100;
        protected const UInt32 InfoBlockSignature = 0x57440200;
        /// <summary>
        /// 64 bytes is the size of the buffer each password hash is copied into and the size the
        /// display-label bytes are padded to in SetLabel.
        /// </summary>
        protected const int SegmentMapSize = 64;
        protected const int HandyStoreBlockSize = 512;
        /// <summary>
        /// Each block is an 8-byte header (a signature plus four zero bytes) followed by 504 data
        /// bytes, giving exactly HandyStoreBlockSize (512). The last data byte is overwritten with
        /// the checksum.
        /// </summary>
        protected const int DataBlockSize = HandyStoreBlockSize - 8;
        /// <summary>
        /// Has the same numeric value as PasswordInfoSignature. GetPasswordIterationsAndSalt
        /// compares it with the first four bytes of block 1 before it trusts the stored iteration
        /// count and salt.
        /// </summary>
        private const UInt32 HINT_HANDY_BLOCK1_SIGNATURE = 0x57440100;
        private const UInt16 PasswordBufferLength = 64;
        /// <summary>
        /// Used as the salt when block 1 holds no valid parameters, and always for a password that
        /// is being newly set.
        /// </summary>
        private const string PasswordSalt = "NORVENOR.";
        /// <summary>
        /// Resolved against the application base directory, because the erase action sets that
        /// directory as the working directory before it starts the process.
        /// </summary>
        public const string EraseDriveApp = "WD Quick Formatter.exe";

        /// <summary>
        /// Gets the volume GUIDS that are mounted on this drive.
        /// </summary>
        /// <value>The volume GUIDS.</value>
        /// <remarks>This collection is sorted.</remarks>
        public List<string> VolumeGUIDs
        {
            get
            {
                // An empty list triggers a rescan, so a locked drive or a drive with no letters is
                // rescanned on every read of this property.
                if (_volumeGUIDs.Count == 0)
                {
                    SetVolumeGUIDs();
                }
                return _volumeGUIDs;
            }
        }

        /// <summary>
        /// Gets the drive letter(s) mounted from this device
        /// </summary>
        /// <value>The drive letter(s) mounted from this device.</value>
        public string DriveLetters
        {
            get
            {
                // NAS instances have no ApolloDrive, so they report no letters.
                return (ApolloDrive != null) ? ApolloDrive.DriveLetters : string.Empty;
            }
        }

        /// <summary>
        /// Gets the drive letter, if exist, of the primary logical volume on disk
        /// </summary>
        /// <value>the drive letter of the primary logical volume on disk</value>
        public char DriveLetter
        {
            get
            {
                // The letter comes from the volume path in MountPointWin32, not from
                // ApolloDrive.DriveLetters, so it stays '?' until a mount point has been assigned.
                string s = MIVIRIO.VolumeInfo.VolumeDriveLetter(this.MountPointWin32);
                return string.IsNullOrEmpty(s) ? '?' : s[0];
            }
        }

        /// <summary>
        /// For (the Generic case view) the type of drive this is.
        /// </summary>
        /// <value>The type of the drive.</value>
        public DriveRadioButtonTypes DriveType
        {
            get
            {
                return _driveType;
            }
        }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// <value>The firmware version.</value>
        public string FirmwareVersion
        {
            get
            {
                return _firmwareVersion;
            }
        }

        /// <summary>
        /// Gets a device unique identifier, which is the device instance path of the device.
        /// </summary>
        /// <value>The device unique identifier.</value>
        public string DeviceUniqueId
        {
            get
            {
                return _deviceUniqueId;
            }
        }
        #endregion


        #region data fields
        /// <summary>
        /// Polls the self-test state while a test runs. The test methods start it, and
        /// DiagnosticPollExpired stops it on pass or failure. System.Timers raises Elapsed on a
        /// thread-pool thread, so status events do not arrive on the UI thread.
        /// </summary>
        private System.Timers.Timer _diagnosticTimer = new System.Timers.Timer();
        /// <summary>
        /// Kept in ascending order by SetVolumeGUIDs, which inserts each GUID at its binary-search
        /// position. IsEqualVolumeGUIDs depends on that order for its BinarySearch.
        /// </summary>
        private List<string> _volumeGUIDs = new List<string>();
        private string _mountPointWin32 = string.Empty;
        private string _share = string.Empty;
        /// <summary>
        /// GetAlerts locks this object while it writes Alerts. It is public so that other readers
        /// can take the same lock.
        /// </summary>
        public object syncRoot = new object();

        private DriveRadioButtonTypes _driveType;
        private string _serialNumber;
        private string _deviceUniqueId;
        private string _firmwareVersion;
        #endregion


        #region constructors
        /// <summary>
        /// Builds a local drive. The drive is assigned before the try block, so a failure reading
        /// the product id, serial or firmware is only logged and leaves the remaining fields at
        /// their defaults; for example, an unreadable PID leaves the drive type at its default
        /// value and PID null.
        /// </summary>
        public WdDrive(ApolloDrive drive)
        {
            this.Alerts = null;
            this.IsNAS = false;
            this.HasSmartWareShare = false;

            // initialize the diagnostic timer
            this._diagnosticTimer.Enabled = false;
            this._diagnosticTimer.Interval = 15000;  // in milliseconds
            this._diagnosticTimer.AutoReset = true;
            this._diagnosticTimer.Elapsed += new ElapsedEventHandler(DiagnosticPollExpired);

            this.ApolloDrive = drive;

            try
            {

                // The product id string chooses the drive type. Any id not listed falls to
                // Unknown. PID is read again later by IsLabelSupported and SupportsDriveSettings.
                this.PID = this.ApolloDrive.ProductID;
                // determine the drive type
                switch (this.PID)
                {
                    case "1130":
                    case "1132":
                    case "1140":
                    case "1142":
                    case "1150":
                    case "1152":
                    case "1110":
                    case "111A":
                    case "1170":
                    case "1172":
                    case "11A0":
                    case "11A2":
                        this._driveType = DriveRadioButtonTypes.MyBookEssential;
                        break;
                    case "1111":
                        this._driveType = DriveRadioButtonTypes.MyBookElite;
                        break;
                    case "1112":
                    case "111C":
                    case "111D":
                        this._driveType = DriveRadioButtonTypes.MyBookStudio;
                        break;
                    case "0746":
                    case "0748":
                    case "074A":
                    case "074C":
                    case "0776":
                    case "07A6":
                        this._driveType = DriveRadioButtonTypes.MyPassport;
                        break;
                    case "0730":
                    case "0732":
                    case "0740":
                    case "0742":
                    case "0750":
                    case "0752":
                    case "071A":
                    case "070A":
                    case "0778":
                    case "077A":
                    case "07A8":
                    case "07AA":
                        this._driveType = DriveRadioButtonTypes.MyPassportEssential;
                        break;
                    case "070B":
                        this._driveType = DriveRadioButtonTypes.MyPassportElite;
                        break;
                    case "070C":
                    case "071C":
                    case "071D":
                        this._driveType = DriveRadioButtonTypes.MyPassportStudio;
                        break;
                    default:
                        this._driveType = DriveRadioButtonTypes.Unknown;
                        break;
                }

                this._serialNumber = this.ApolloDrive.SerialNumber;
                this._deviceUniqueId = this.ApolloDrive.DeviceUniqueID;
                this._firmwareVersion = this.ApolloDrive.FirmwareVersion;
                // The PID is used as an app-settings key whose value is in turn a localization
                // key, so a PID with no setting passes null to LookupString.
                this.DeviceName = LocaleMgr.Instance.LookupString(System.Configuration.ConfigurationManager.AppSettings[this.PID]);
                // A provisional label that the MountPointWin32 setter replaces once a volume path
                // is assigned.
                this.MountPointLabel = this._serialNumber;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
        }

        /// <summary>
        /// Builds a network device from its discovery data. ApolloDrive stays null, so every
        /// drive-level member further on returns its default for these instances.
        /// </summary>
        public WdDrive(NASDrive drive)
        {
            this.Alerts = null;
            this.IsNAS = true;
            this.HasSmartWareShare = false;

            this.Description = drive.Description;
            this.FriendlyName = this.MountPointLabel = drive.FriendlyName;

            this.SetupURL = drive.PresentationURL;
            this.DeviceWebPage = drive.PresentationURL;

            this.Manufacture = drive.ManufacturerName;
            this.ManufactureURL = drive.ManufacturerURL;

            this.Model = drive.ModelName;
            this.ModelURL = drive.ModelURL;
            this.ModelNumber = drive.ModelNumber;
            this.ModelName = drive.ModelName;
            this.SerialNumber2 = drive.SerialNumber;

            // The model number is matched without regard to case. This call sits outside any try,
            // so a null model number throws out of the constructor. Unlisted models take the
            // default branch, which turns on the backup share, the learning-center link and
            // shutdown support.
            switch (this.ModelNumber.ToUpper())
            {
                case "AP1NC":
                case "AP2NC":
                    this._driveType = DriveRadioButtonTypes.MyBookLiveDuo;
                    this.HasSmartWareShare = true;
                    this.SupportsLearningCenter = true;
                    this.SupportsShutdown = true;
                    break;
                case "BALI":
                    this._driveType = DriveRadioButtonTypes.MyVenue;
                    break;
                case "MYNETN600":
                case "WDBEAV0000NWT":
                    this._driveType = DriveRadioButtonTypes.MyNetN600;
                    break;
                case "MYNETN750":
                case "WDBAJA0000NWT":
                    this._driveType = DriveRadioButtonTypes.MyNetN750;
                    break;
                case "MYNETN900":
                case "WDBWVK0000NSL":
                    this._driveType = DriveRadioButtonTypes.MyNetN750;
                    break;
                case "MYNETN900C":
                case "WDBKSP0010BCH":
                case "WDBKSP0020BCH":
                    this._driveType = DriveRadioButtonTypes.MyNetN750;
                    break;
                default:
                    this._driveType = DriveRadioButtonTypes.MyBookLive;
                    this.HasSmartWareShare = true;
                    this.SupportsLearningCenter = true;
                    this.SupportsShutdown = true;
                    break;
            }
            // The serial is the unique device name with ':' and '-' replaced by '_'. For example,
            // "a:b-c" becomes "a_b_c". This serial is the value name used for stored passwords in
            // the registry.
            this._deviceUniqueId = drive.UniqueDeviceName;
            this._serialNumber = drive.UniqueDeviceName.Replace(':', '_').Replace('-', '_');

            this.ApolloDrive = null;
            this.SharePassword = new Dictionary<string, SecureString>();
            this.ShareUser = new Dictionary<string, string>();

            // The first link is built from the presentation URL, with a '/' added only when the
            // URL lacks a trailing slash. The try block below overwrites it when the URL can be
            // rebuilt around the IP address.
            if (this.SupportsLearningCenter)
            {
                this.LearningCenter = string.Format("{0}{1}UI/learn_center/learn_main/{2}",
                    this.SetupURL, (SetupURL.EndsWith("/") ? string.Empty : "/"), LocaleMgr.Instance.CultureName);
            }

            this.IPAddress = drive.IPAddress;
            try
            {
                string[] hurl = drive.PresentationURL.ToLower().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                this.SetupURL = string.Format("{0}{1}{1}{2}{1}", hurl[0], '/', this.IPAddress);
                if (this.SupportsLearningCenter)
                {
                    // SetupURL now always ends in '/', so no separator check is needed here.
                    this.LearningCenter = string.Format("{0}UI/learn_center/learn_main/{1}", this.SetupURL, LocaleMgr.Instance.CultureName);
                }
            }
            catch { }
        }
        #endregion


        #region external access
        public bool SupportsLearningCenter { get; private set; }

        public bool SupportsShutdown { get; private set; }

        /// <summary>
        /// This is the raw device capacity. For NAS instances it is 0; TotalCapacity queries the
        /// mounted volume instead.
        /// </summary>
        public long Capacity
        {
            get
            {
                if (ApolloDrive != null)
                {
                    return (long)ApolloDrive.Capacity;
                }
                return 0;
            }
        }
        #endregion

        #region PID
        public string PID { get; private set; }
        #endregion


        #region IComparable<WdDrive>, IEquatable<WdDrive>
        /// <summary>
        /// A null argument sorts before this instance. The comparison uses string.CompareTo, which
        /// is culture-sensitive, and it throws if this instance's own id is null.
        /// </summary>
        public int CompareTo(WdDrive b)
        {
            if (null == b) return 1;
            return DeviceUniqueId.CompareTo(b.DeviceUniqueId);
        }

        /// <summary>
        /// Matches GetHashCode, so WdDrive works as a dictionary key or set member by device id.
        /// </summary>
        public bool Equals(WdDrive other)
        {
            if (null == other) return false;
            return DeviceUniqueId.Equals(other.DeviceUniqueId);
        }

        public override int GetHashCode()
        {
            return DeviceUniqueId.GetHashCode();
        }
        #endregion


        #region VolumeGUIDs method
        /// <summary>
        /// Compares two collections of volume GUIDS
        /// </summary>
        /// <param name="other"></param>
        /// <returns>returns true if all GUIDs from other are included in this instance's list</returns>
        public bool IsEqualVolumeGUIDs(WdDrive other)
        {
            // This is a subset test: the result is true when every GUID of other appears in this
            // list. It is not symmetric, and an empty list on other gives true. Reading either
            // VolumeGUIDs property may trigger a device scan.
            bool result = true;

            foreach (string s in other.VolumeGUIDs)
            {
                int index = this.VolumeGUIDs.BinarySearch(s);    // fast (i.e. log(n)) since _volumeGUIDs assumed to be in sorted order.
                if (index < 0)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds all volumes that are mounted on this drive.
        /// </summary>
        public void SetVolumeGUIDs()
        {
            // The list is cleared first, so any failure below leaves it empty rather than stale.
            _volumeGUIDs.Clear();

            try
            {
                string drives;

                // A locked drive is skipped because its volumes cannot be resolved. The letter
                // string is captured in the same condition, so it is read from the device only
                // once.
                if (ApolloDrive != null && !ApolloDrive.IsLocked && ((drives = ApolloDrive.DriveLetters) != null) && (drives.Length != 0))
                {
                    foreach (char driveLetter in drives)
                    {
                        try
                        {
                            string volGUID = ApolloDrive.GetVolumeGUID(driveLetter.ToString());
                            // Two letters that resolve to the same volume produce one entry. For
                            // example, with [a, c] a search for b returns ~1, so b is inserted at
                            // index 1 and the list becomes [a, b, c].
                            int index = _volumeGUIDs.BinarySearch(volGUID);    // fast (i.e. log(n)) since _volumeGUIDs assumed to be in sorted order.

                            if (index < 0)  // if element not already found.
                            {
                                _volumeGUIDs.Insert(~index, volGUID);   // insert just after position indicated by bit-wise complement of returned index value.
                            }
                        }
                        catch
                        {
                            // There are some drives where one of the partition letters is not a valid partition.
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion


        #region Diagnostic states
        /// <summary>
        /// Static, so one subscription receives the status of every drive. The event args carry
        /// DeviceUniqueId to tell the drives apart.
        /// </summary>
        public static event EventHandler<DiagnosticStatusEventArgs> DiagnosticOperationStatusEvent;

        /// <summary>
        /// Fires this object's DiagnosticOperationRaisedEvent event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDiagnosticStatusEvent(DiagnosticStatusEventArgs e)
        {
            // Assign to a temporary variable in case another thread unsets the event handler
            var handler = DiagnosticOperationStatusEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion


        #region General properties
        /// <summary>
        /// Gets the drive's Serial Number
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
        }

        /// <summary>
        /// Gets the drive's DeviceUniqueId with trailing NULL trimmed.
        /// </summary>
        /// <value>The device unique id trimmed.</value>
        public string DeviceUniqueIdTrimmed
        {
            get
            {
                string tmp = this._deviceUniqueId;
                // Cuts the string at the first NUL. For example, "ABC\0\0" becomes "ABC", and a
                // string with no NUL is returned unchanged.
                int index = this._deviceUniqueId.IndexOf(Convert.ToChar(0x00));
                if (index != -1)
                {
                    tmp = this._deviceUniqueId.Remove(index);
                }
                return tmp;
            }
        }

        /// <summary>
        /// Gets a string representation of this device name,99% of the time ModelName i.e. "My Book Elite"
        /// </summary>
        public string DeviceName { get; private set; }

        /// <summary>
        /// Gets the volume labels and drive letters of the unlocked drive.
        /// </summary>
        public string DeviceLabel
        {
            get
            {
                // A single space is returned when the drive is locked or any volume query fails,
                // so bound text never collapses to empty.
                string label = " ";

                if (!IsDriveLocked)
                {
                    StringBuilder builder = new StringBuilder();
                    try
                    {
                        // Each letter adds "VolumeLabel (E:)", with entries joined by ", ". If any
                        // DriveInfo call throws, for example because a volume is not ready, the
                        // whole label falls back to the space.
                        foreach (char letter in this.DriveLetters)
                        {
                            DriveInfo di = new DriveInfo(string.Format("{0}{1}{2}", letter, Path.VolumeSeparatorChar, Path.DirectorySeparatorChar));
                            if (builder.Length > 0)
                            {
                                builder.Append(", ");
                            }
                            builder.Append(string.Format("{0} ({1}{2})", di.VolumeLabel, letter, Path.VolumeSeparatorChar));
                        }
                        label = builder.ToString();
                    }
                    catch
                    {
                    }
                }

                return label;
            }
        }

        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsEncrypted
        {
            get
            {
                // NAS instances and device errors both read as not encrypted, and this value also
                // chooses the erase mode in actionDriveErase.
                if (this.ApolloDrive != null)
                {
                    try
                    {
                        return this.ApolloDrive.IsEncrypted;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }

                return false;
            }
        }


        /// <summary>
        /// Label holding the most commonly displayed text for the drive, typically Description, DeviceName or volume Serial Number text for a simple label string.
        /// </summary>
        /// <value>The name of the drive.</value>
        public string DriveName
        {
            // Uses the localized type name from ToString, not the volume label.
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Gets/Sets ElapsedTestTime
        /// </summary>
        private TimeSpan _elapsedTime;
        public TimeSpan ElapsedTestTime
        {
            get
            {
                return this._elapsedTime;
            }
            set
            {
                this._elapsedTime = value;
            }
        }

        private string _BackupLocationLabel;
        public string BackupLocationLabel
        {
            get { return _BackupLocationLabel; }
            private set
            {
                _BackupLocationLabel = value;
                OnPropertyChanged("BackupLocationLabel");
            }
        }


        /// <summary>
        /// Readable label for the partition mount points, like "[General Device] ([Drive Letter(s)])"
        /// </summary>
        public string MountPointLabel { get; private set; }


        // NAS information
        public string Description { get; private set; }
        public string LearningCenter { get; private set; }

        public string Manufacture { get; private set; }

        public string ManufactureURL { get; private set; }

        public string Model { get; private set; }

        public string ModelURL { get; private set; }

        public string ModelNumber { get; private set; }

        public string ModelName { get; private set; }

        public string SerialNumber2 { get; private set; }

        public string IPAddress { get; private set; }

        public string DeviceWebPage { get; private set; }

        public string FriendlyName { get; private set; }

        /// <summary>
        /// Gets/Sets the alert information returned from NAS device
        /// </summary>
        public string Alerts { get; set; }

        protected Int64 _totalCapacity = 0;
        public Int64 TotalCapacity
        {
            get { return _totalCapacity; }
            // The assigned value is ignored. Any assignment starts a background query of the
            // volume at MountPointWin32 and then raises the change notification from that worker.
            // Until the query finishes, the getter returns the previous cached value.
            set
            {
                // always execute this on a background thread, so the main UI thread doesn't pause 
                // for any reason calling into these methods
                Action<WdDrive> actionGetTotalCapacity = (drive) =>
                    {
                        drive._totalCapacity = VolumeInfo.TotalCapacity(drive.MountPointWin32);
                        drive.OnPropertyChanged("TotalCapacity");
                    };

                System.Threading.Tasks.Task.Factory.StartNew(() => actionGetTotalCapacity(this));
            }
        }

        public void NotifyCapacity()
        {
            // Assigning 0 only triggers the two background refreshes; the real values arrive later
            // through PropertyChanged.
            this.TotalCapacity = this.FreeCapacity = 0;
        }

        protected Int64 _freeCapacity = 0;
        public Int64 FreeCapacity
        {
            get { return _freeCapacity; }
            set
            {
                // With no mount point, the refresh is skipped and the old free value stays,
                // whereas TotalCapacity queries even an empty path.
                if (!string.IsNullOrEmpty(MountPointWin32))
                {
                    // always execute this on a background thread, so the main UI thread doesn't pause 
                    // for any reason calling into these methods
                    Action<WdDrive> actionGetFreeCapacity = (drive) =>
                        {
                            drive._freeCapacity = VolumeInfo.FreeCapacity(drive.MountPointWin32);
                            drive.OnPropertyChanged("FreeCapacity");
                        };

                    System.Threading.Tasks.Task.Factory.StartNew(() => actionGetFreeCapacity(this));
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can have labels (for my book Studio/Elite devices only)
        /// </summary>
        public bool IsLabelSupported
        {
            get
            {
                // The drive type sets the first answer, and the PID switch below can veto it for
                // specific products.
                bool supports = false;

                switch (DriveType)
                {
                    case DriveRadioButtonTypes.MyBookStudio:
                    case DriveRadioButtonTypes.MyBookElite:
                    case DriveRadioButtonTypes.MyPassportStudio:
                        supports = true;
                        break;

                    case DriveRadioButtonTypes.MyBookEssential:
                    case DriveRadioButtonTypes.MyPassportElite:
                    case DriveRadioButtonTypes.MyPassportEssential:
                    case DriveRadioButtonTypes.MyPassport:
                    case DriveRadioButtonTypes.MyBookWorldEdition:
                    case DriveRadioButtonTypes.MyBookWorldEditionII:
                    case DriveRadioButtonTypes.WDShareSpace:
                    default:
                        break;
                }

                // These two PIDs map to types that the first switch accepts, so this switch turns
                // labels off for them again.
                switch (PID)
                {
                    case "071D":        // MyPassport Studio
                    case "111D":        // MyBook Studio
                        supports = false;
                        break;
                    default:
                        break;
                }

                return supports;
            }
        }

        /// <summary>
        /// Determines whether this instance can have labels (for my book Studio/Elite devices only)
        /// </summary>
        public bool IsInverseLabelSupported
        {
            // Uses the same type test as IsLabelSupported but without the PID veto, so the two
            // vetoed PIDs report inversion support while label support is false.
            get
            {
                bool supports = false;

                switch (DriveType)
                {
                    case DriveRadioButtonTypes.MyBookStudio:
                    case DriveRadioButtonTypes.MyBookElite:
                    case DriveRadioButtonTypes.MyPassportStudio:
                        supports = true;
                        break;

                    case DriveRadioButtonTypes.MyBookEssential:
                    case DriveRadioButtonTypes.MyPassportElite:
                    case DriveRadioButtonTypes.MyPassportEssential:
                    case DriveRadioButtonTypes.MyPassport:
                    case DriveRadioButtonTypes.MyBookLive:
                    case DriveRadioButtonTypes.MyBookLiveDuo:
                    case DriveRadioButtonTypes.MyBookWorldEdition:
                    case DriveRadioButtonTypes.MyBookWorldEditionII:
                    case DriveRadioButtonTypes.WDShareSpace:
                    default:
                        break;
                }

                return supports;
            }
        }

        public string GetLabel()
        {
            string label = string.Empty;

            // Thrown outside the try, so callers must check IsLabelSupported first. Every other
            // failure yields an empty string.
            if (!IsLabelSupported)
            {
                throw new InvalidOperationException();
            }

            if (ApolloDrive != null)
            {
                try
                {
                    // Block 2 holds the label that SetLabel writes, and its last byte must match
                    // the checksum of the bytes before it.
                    byte[] data = (byte[])ApolloDrive.GetHandyStoreData(2);

                    if (ComputeCheckSum(data) != data[data.Length - 1])
                    {
                        throw new Exception("Read Handy Store Checksum error.");
                    }

                    // Reads 24 bytes after the 8-byte header, which is 12 UTF-16 characters.
                    // Trailing NULs from the zero fill are kept, and SetLabel trims them before
                    // comparing.
                    label = Encoding.Unicode.GetString(data, 8, 24);
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }

            return label;
        }

        /// <summary>
        /// Gets/Sets IsInvertedLabel value.
        /// </summary>
        /// <value>
        /// A bool, true if the label is inverted.
        /// </value>
        public bool IsInvertedLabel
        {
            get
            {
                if (ApolloDrive != null)
                {
                    try
                    {
                        byte[] handyStoreOperations = (byte[])ApolloDrive.GetOperationsPage();
                        // Only bit 0 of byte 10 of the operations page carries the flag. For
                        // example, 0x03 reads as inverted and 0x02 does not.
                        return ((handyStoreOperations[10] & 0x1) == 0x0) ? false : true;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }

                return false;
            }
            set
            {
                if (ApolloDrive != null)
                {
                    try
                    {
                        byte[] handyStoreOperations = (byte[])ApolloDrive.GetOperationsPage();
                        // Byte 0 is forced to 0x21 before the page is written back. Every other
                        // byte except 10 is written back exactly as it was read.
                        handyStoreOperations[0] = 0x21;
                        handyStoreOperations[10] = (value ? (byte)1 : (byte)0);
                        ApolloDrive.SetOperationsPage(handyStoreOperations);

                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Adds every byte except the last, modulo 256, and returns the value that makes the whole
        /// block sum to zero. For example, bytes 0x10 and 0x20 sum to 0x30, so the checksum is
        /// 0xD0, and 0x30 + 0xD0 = 0x100 ≡ 0. A sum of 0 gives 0x100, which the byte cast turns
        /// into 0.
        /// </summary>
        public byte ComputeCheckSum(byte[] data)
        {
            byte value = 0;
            for (int i = 0, length = data.Length; i < length - 1; i++)
            {
                value += data[i];
            }

            return (byte)(0x100 - value);
        }

        /// <summary>
        /// Throws outside the try when labels are unsupported. Otherwise it writes the stored text
        /// label, then the inversion flag, then the rendered display label, and any exception stops
        /// the remaining steps and is only logged.
        /// </summary>
        public void SetLabel(string label, bool inverted)
        {
            if (!IsLabelSupported)
            {
                throw new InvalidOperationException();
            }

            if (ApolloDrive != null)
            {
                try
                {
                    // GetLabel returns an empty string on a read or checksum failure, so an
                    // unreadable block counts as different and is rewritten.
                    string currentLabel = GetLabel();
                    string cLabel = currentLabel.TrimEnd('\0');

                    if (string.Compare(cLabel, label) != 0)
                    {
                        // The block is laid out as the signature, four zero bytes, the UTF-16
                        // label and then zeros up to 512 bytes. A label over 504 bytes (252
                        // characters) makes the fill count negative; Write then throws, and
                        // nothing further is written.
                        UInt32 unused4Bytes = 0;
                        MemoryStream labelStream = new MemoryStream();
                        ConverterWriter.Write(labelStream, InfoBlockSignature);
                        ConverterWriter.Write(labelStream, unused4Bytes);
                        byte[] fillBuffer = new byte[DataBlockSize];   // fill the data block with nulls
                        byte[] labelData = Encoding.Unicode.GetBytes(label);
                        labelStream.Write(labelData, 0, labelData.Length);
                        labelStream.Write(fillBuffer, 0, DataBlockSize - labelData.Length);
                        // compute the CRC and put that at the end
                        labelStream.Seek(-1, SeekOrigin.End);
                        labelStream.Write(new byte[1] { ComputeCheckSum(labelStream.ToArray()) }, 0, 1);
                        ApolloDrive.SetHandyStoreData(2, labelStream.ToArray());
                    }

                    // The inversion flag is compared and written independently of whether the text
                    // changed, and each access re-reads the operations page from the device.
                    if (!IsInvertedLabel.Equals(inverted))
                    {
                        IsInvertedLabel = inverted;
                    }

                    if (string.Compare(cLabel, label) != 0)
                    {
                        using (MemoryStream rawLabel = new MemoryStream())
                        {
                            byte[] fillBuffer = new byte[DataBlockSize];   // fill the data block with nulls
                            // The encoded glyph bytes are padded with zeros to 64 bytes. More than
                            // 64 encoded bytes make the count negative and throw, leaving the
                            // stored text already updated but the display unchanged.
                            byte[] labelData = InkLetterDecoder.Decode(label);
                            rawLabel.Write(labelData, 0, labelData.Length);
                            rawLabel.Write(fillBuffer, 0, SegmentMapSize - labelData.Length);
                            ApolloDrive.SetDisplayLabel(65, 168, 0, 24, rawLabel.ToArray());
                        }
                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
        }

        public bool DisableCDROM
        {
            get
            {
                // Reads as true when there is no drive or the page cannot be read.
                bool value = true;

                if (this.ApolloDrive != null)
                {
                    try
                    {
                        byte[] deviceConfigurationPage = (byte[])this.ApolloDrive.GetDeviceConfigurationPage(0);
                        // The flag is bit 1 (0x02) of byte 4 of configuration page 0.
                        value = (deviceConfigurationPage[4] & 0x02) != 0;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }

                return value;
            }
            set
            {
                if (this.ApolloDrive != null)
                {
                    try
                    {
                        byte[] deviceConfigurationPage = (byte[])this.ApolloDrive.GetDeviceConfigurationPage(0);
                        // The top bit of byte 0 is cleared before write-back. For byte 4, setting
                        // true turns 0x05 into 0x07, and setting false turns 0x07 back into 0x05;
                        // other bits are preserved.
                        deviceConfigurationPage[0] = (byte)(deviceConfigurationPage[0] & 0x7F);
                        if (value)
                        {
                            deviceConfigurationPage[4] = (byte)(deviceConfigurationPage[4] | 0x02);
                        }
                        else
                        {
                            deviceConfigurationPage[4] = (byte)(deviceConfigurationPage[4] & ~0x02);
                        }

                        this.ApolloDrive.SetDeviceConfigurationPage(deviceConfigurationPage);
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }
            }
        }
        #endregion


        #region Security
        /// <summary>
        /// Gets a value indicating whether this instance is drive locked.
        /// should only be called when IsPasswordSupported has been called and return true.
        /// </summary>
        /// <value><c>true</c> if this is drive is locked; otherwise, <c>false</c>.</value>
        public bool IsDriveLocked
        {
            // Reads as unlocked for NAS instances and on device errors.
            get
            {
                if (this.ApolloDrive != null)
                {
                    try
                    {
                        return this.ApolloDrive.IsLocked;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }

                return false;
            }
            set
            {
                // The assigned value is ignored. Setting the property only asks bindings to
                // re-read the lock state and the label, which depends on it.
                OnPropertyChanged("IsDriveLocked");
                OnPropertyChanged("DeviceLabel");
            }
        }

        public bool IsSecuritySet
        {
            get
            {
                if (this.ApolloDrive != null)
                {
                    try
                    {
                        return this.ApolloDrive.IsSecuritySet;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }

                return false;
            }
        }


        public bool IsUnlocksExceeded
        {
            get
            {
                if (this.ApolloDrive != null)
                {
                    try
                    {
                        // Reports the device's lockout state, meaning too many failed unlock
                        // attempts, and false when it cannot be read.
                        return this.ApolloDrive.IsLockedOut;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }

                return false;
            }
        }

        public bool IsPasswordSupported()
        {
            // Returns true unconditionally; IsDriveLockSupported and IsValidPassword likewise
            // never reject.
            return true;
        }

        public bool IsDriveLockSupported()
        {
            return true;
        }

        public string GetPasswordHint()
        {
            string hintStr = string.Empty;

            if (this.ApolloDrive != null)
            {
                try
                {
                    // Block 1 is the block written by SetPasswordHint. A missing drive, a read
                    // error or a checksum mismatch all end with the localized no-hint text.
                    byte[] data = (byte[])this.ApolloDrive.GetHandyStoreData(1);

                    if (ComputeCheckSum(data) != data[data.Length - 1])
                    {
                        throw new Exception("Read Handy Store Checksum error.");
                    }

                    // Get the hint: up to 202 bytes of UTF-16 (as CreatePasswordInfoDataBlock writes
                    // it), with the null padding after a shorter hint trimmed
                    hintStr = Encoding.Unicode.GetString(data, 24, 202).TrimEnd('\0');
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }

            if (string.IsNullOrEmpty(hintStr)) hintStr = LocaleMgr.Instance.LookupString("GENERIC_LABEL_NOSAVEDHINT");

            return hintStr;
        }

        /// <summary>
        /// Starts from 1000 iterations and the constant salt, and replaces them only when block 1
        /// passes both the checksum and the signature test. A null ApolloDrive throws inside the
        /// try, so the defaults remain.
        /// </summary>
        protected void GetPasswordIterationsAndSalt(out int iterations, out string salt)
        {
            iterations = 1000;
            salt = PasswordSalt;

            try
            {
                byte[] data = (byte[])this.ApolloDrive.GetHandyStoreData(1);

                if (ComputeCheckSum(data) == data[data.Length - 1] && BitConverter.ToUInt32(data, 0) == HINT_HANDY_BLOCK1_SIGNATURE)
                {
                    // Because CreatePasswordInfoDataBlock's data follows the 8-byte header, its
                    // iteration count lands at offset 8 and its salt at offset 12. Eight bytes are
                    // read, which is four UTF-16 characters.
                    iterations = BitConverter.ToInt32(data, 8);
                    salt = Encoding.Unicode.GetString(data, 12, 8);
                }
            }
            catch
            {
            }
        }

        public bool ChangePassword(string oldPassword, string newPassword)
        {
            bool success = false;

            if (this.ApolloDrive != null)
            {
                try
                {
                    int iterations;
                    string salt;

                    // The old password must be hashed with the parameters in use when it was set,
                    // while the new one uses 0 iterations (so HashPassword's default of 1000) and
                    // the constant salt, the same as SetPassword.
                    GetPasswordIterationsAndSalt(out iterations, out salt);

                    // on Change, we still need to check the old password
                    this.ApolloDrive.ChangePassword(HashPassword(oldPassword, iterations, salt),
                                                    HashPassword(newPassword, 0, PasswordSalt), this.PasswordLength);
                    // Success means only that the device call did not throw.
                    success = true;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
            return success;
        }

        public byte[] CreatePasswordInfoDataBlock(string hint)
        {
            // The data part is laid out as the iteration count 1000 at 0, the UTF-16 salt from 4,
            // and the hint from 16. After SetPasswordHint's 8-byte header these offsets become 8,
            // 12 and 24, which are where the readers look.
            MemoryStream hintStream = new MemoryStream();

            ConverterWriter.Write(hintStream, 1000u);

            byte[] salt = Encoding.Unicode.GetBytes(PasswordSalt);
            hintStream.Write(salt, 0, salt.Length);

            // pointer to the hint at 16 bytes into the information
            hintStream.Seek(16, SeekOrigin.Begin);
            byte[] hintData = Encoding.Unicode.GetBytes(hint);
            // 202 is the max number of bytes allowed in the hint
            hintStream.Write(hintData, 0, Math.Min(hintData.Length, 202));

            return hintStream.ToArray();
        }

        /// <summary>
        /// Builds a full 512-byte block 1: an 8-byte header, at most 218 data bytes, zero fill and
        /// a final checksum. The data never exceeds 504 bytes, so the fill count stays
        /// non-negative.
        /// </summary>
        public void SetPasswordHint(string hint)
        {
            if (ApolloDrive != null)
            {
                try
                {
                    UInt32 unused4Bytes = 0;
                    MemoryStream hintStream = new MemoryStream();

                    ConverterWriter.Write(hintStream, PasswordInfoSignature);
                    ConverterWriter.Write(hintStream, unused4Bytes);

                    byte[] fillBuffer = new byte[DataBlockSize];   // fill the data block with nulls
                    byte[] headerData = CreatePasswordInfoDataBlock(hint);

                    hintStream.Write(headerData, 0, headerData.Length);
                    hintStream.Write(fillBuffer, 0, DataBlockSize - headerData.Length);

                    // compute the CRC and put that at the end
                    hintStream.Seek(-1, SeekOrigin.End);
                    hintStream.Write(new byte[1] { ComputeCheckSum(hintStream.ToArray()) }, 0, 1);

                    ApolloDrive.SetHandyStoreData(1, hintStream.ToArray());
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
        }


        /// <summary>
        /// Hashes with the stored parameters so the value matches what the device holds. The device
        /// call decides whether the password was right, and a rejection surfaces as an exception
        /// that makes the result false.
        /// </summary>
        public bool RemovePassword(string Password)
        {
            bool success = false;

            if (this.ApolloDrive != null)
            {
                try
                {
                    int iterations;
                    string salt;

                    GetPasswordIterationsAndSalt(out iterations, out salt);

                    this.ApolloDrive.RemovePassword(this.HashPassword(Password, iterations, salt), this.PasswordLength);
                    // Bindings re-read IsSecuritySet, which now queries the device again.
                    OnPropertyChanged("IsSecuritySet");
                    success = true;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
            return success;
        }

        public bool SetPassword(string Password)
        {
            bool success = false;

            if (this.ApolloDrive != null)
            {
                try
                {
                    // New passwords always use the default iterations and the constant salt. The
                    // hint block is what GetPasswordIterationsAndSalt reads back for later
                    // unlocks.
                    this.ApolloDrive.SetPassword(HashPassword(Password, 0, PasswordSalt), this.PasswordLength);
                    OnPropertyChanged("IsSecuritySet");
                    success = true;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
            return success;
        }

        /// <summary>
        /// Hashes the UTF-16 bytes of salt followed by password, then re-hashes each digest. The
        /// 32-byte SHA-256 result fills only the first half of the 64-byte buffer, and the rest
        /// stays zero.
        /// </summary>
        private byte[] HashPassword(string password, int iterations, string salt)
        {
            byte[] hashedPassword = new byte[SegmentMapSize];
            UnicodeEncoding encoding = new UnicodeEncoding();
            SHA256Managed hasher = new SHA256Managed();

            // if we don't have a proper number of iterations, fall back to the default of 1000 iterations
            if (iterations <= 0)
            {
                iterations = 1000;
            }

            // initialize the hashing alogorithm
            var bytes = encoding.GetBytes(salt + password);
            for (int i = 0; i < iterations; i++)
            {
                bytes = hasher.ComputeHash(bytes);
            }

            for (int i = 0; i < Math.Min(SegmentMapSize, bytes.Length); i++)
            {
                hashedPassword[i] = bytes[i];
            }

            return hashedPassword;
        }

        /// <summary>
        /// The device's encryption-capabilities bytes are pinned and overlaid with
        /// ENCRYPTION_CAPABILITIES_STATUS. The two length bytes are big-endian, so {0x00, 0x20}
        /// gives 32. NAS instances and errors give 0.
        /// </summary>
        public ushort PasswordLength
        {
            get
            {
                ushort len = 0;

                try
                {
                    if (this.ApolloDrive != null)
                    {
                        byte[] s = ApolloDrive.EncryptionCapabilities;
                        GCHandle d = GCHandle.Alloc(s, GCHandleType.Pinned);
                        ENCRYPTION_CAPABILITIES_STATUS p = (ENCRYPTION_CAPABILITIES_STATUS)Marshal.PtrToStructure(d.AddrOfPinnedObject(), typeof(ENCRYPTION_CAPABILITIES_STATUS));
                        d.Free();
                        return (ushort)((p.PasswordLength[0] << 8) + p.PasswordLength[1]);
                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
                return len;
            }
        }

        #region structures
        /// <summary>
        /// With sequential byte fields and no padding, PasswordLength sits at offsets 6-7,
        /// KeyResetEnabler at 8-11, NumberOfCiphers at 15 and SupportCipherID at 16-47, so the
        /// source buffer must hold at least 48 bytes.
        /// </summary>
        public struct ENCRYPTION_CAPABILITIES_STATUS
        {
            public Byte Signature;
            public Byte Reserved1;
            public Byte Reserved2;
            public Byte LookStatus;
            public Byte CurrentCipherID;
            public Byte Reserved3;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public Byte[] PasswordLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Byte[] KeyResetEnabler;
            public Byte Reserved4;
            public Byte Reserved5;
            public Byte Reserved6;
            public Byte NumberOfCiphers;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] SupportCipherID;
        }
        #endregion

        public SecurityState UnlockDrive(string oldPassword)
        {
            // Locked is also the answer for NAS instances and for a wrong password that leaves the
            // drive locked without raising an error.
            SecurityState state = SecurityState.Locked;

            if (this.ApolloDrive != null)
            {
                try
                {
                    int iterations;
                    string salt;

                    GetPasswordIterationsAndSalt(out iterations, out salt);

                    this.ApolloDrive.UnlockDrive(HashPassword(oldPassword, iterations, salt), this.PasswordLength);

                    // Lockout is checked before the lock state, so a device that has hit its
                    // attempt limit reports UnlocksExceeded even though it is still locked.
                    if (ApolloDrive.IsLockedOut)
                    {
                        state = SecurityState.UnlocksExceeded;
                    }
                    else if (!ApolloDrive.IsLocked)
                    {
                        state = SecurityState.Unlocked;
                        OnPropertyChanged("IsDriveLocked");
                        OnPropertyChanged("DeviceLabel");
                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                    // The device may reject a password by throwing, so lockout is checked again in
                    // the handler.
                    if (ApolloDrive.IsLockedOut)
                    {
                        state = SecurityState.UnlocksExceeded;
                        OnPropertyChanged("IsLockedOut");
                    }
                }
            }

            return state;
        }

        public bool IsValidPassword(string password)
        {
            bool valid = true;

            return valid;
        }
        #endregion


        #region Drive Test
        /// <summary>
        /// Records which self-test was last started so that poll messages can name the operation.
        /// DiagnosticsInProcess overwrites it with what the device reports.
        /// </summary>
        private SelfTestCodes _op = SelfTestCodes.Default;
        public SelfTestCodes Op { get { return _op; } }

        /// <summary>
        /// Query drive for basic SMART test information
        /// It is assumed that the caller will successfully receive the available SMART test status information
        /// before invoking this method.
        /// </summary>
        public bool QuickSMARTStatus
        {
            // Each read of this getter sends the default self-test command to the device and
            // resets Op. It does not start the poll timer.
            get
            {
                bool success = false;
                if (this.ApolloDrive != null)
                {
                    try
                    {
                        _op = SelfTestCodes.Default;
                        this.ApolloDrive.PerformDiagnostics((uint)_op);
                        success = true;
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }
                return success;
            }
        }

        private DiagnosticOperations SelfTestCodeToDiagnosticOperation()
        {
            // Any code not listed maps to None.
            DiagnosticOperations op = DiagnosticOperations.None;

            switch (this.Op)
            {
                case SelfTestCodes.Default:
                    op = DiagnosticOperations.PassFailTest;
                    break;

                case SelfTestCodes.Short:
                    op = DiagnosticOperations.QuickTest;
                    break;

                case SelfTestCodes.Extended:
                    op = DiagnosticOperations.ExtensiveTest;
                    break;

                case SelfTestCodes.Abort:
                    op = DiagnosticOperations.Abort;
                    break;

                default:
                    break;
            }

            return op;
        }

        /// <summary>
        /// Polls the drive for the Self-Test percent complete value
        /// </summary>
        private int PercentComplete
        {
            // The low nibble of byte 363 counts remaining tenths. Nibble 3 gives 100 - 30 = 70,
            // and nibble 0 gives 100. A read error also gives 100, which the poll treats as a
            // pass.
            get
            {
                int pct = 100;
                try
                {
                    if (ApolloDrive != null)
                    {
                        byte[] handyBlock1 = (byte[])ApolloDrive[1];
                        pct = (100 - ((handyBlock1[363] & 0x0F) * 10));
                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
                return pct;
            }
        }

        private int SelfTestStatus
        {
            get
            {
                int stValue = 0;
                try
                {
                    if (ApolloDrive != null)
                    {
                        byte[] handyBlock1 = (byte[])ApolloDrive[1];
                        // The high nibble of byte 363 is the status code, and it reads 0 on error.
                        stValue = (handyBlock1[363] >> 4);
                    }
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }

                return stValue;
            }
        }

        /// <summary>
        /// Fires this class's polling event for the diagnostics to repoort status
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void DiagnosticPollExpired(object source, ElapsedEventArgs e)
        {
            DiagnosticStatusEventArgs the_args;
            string msg = String.Empty;

            try
            {
                if (PercentComplete < 100)
                {
                    if ((this.SelfTestStatus > 0) && (this.SelfTestStatus < 15))
                    {
                        msg = string.Format("Failed with code: {0}", this.SelfTestStatus);
                        the_args = new DiagnosticStatusEventArgs(this.DeviceUniqueId, this.SelfTestCodeToDiagnosticOperation(), msg, this.PercentComplete);
                        the_args.HasErrors = true;

                        // stop polling since the test has now failed
                        this._diagnosticTimer.Stop();
                    }
                    else
                    {
                        msg = string.Format("{0}% complete", this.PercentComplete);
                        the_args = new DiagnosticStatusEventArgs(this.DeviceUniqueId, this.SelfTestCodeToDiagnosticOperation(), msg, this.PercentComplete);
                    }

                    // notify the host system that a status update has occurred
                    OnDiagnosticStatusEvent(the_args);
                }
                else if (PercentComplete >= 100)
                {
                    the_args = new DiagnosticStatusEventArgs(this.DeviceUniqueId, this.SelfTestCodeToDiagnosticOperation(), "Pass!", 100);
                    OnDiagnosticStatusEvent(the_args);

                    // stop polling since the test has completed
                    this._diagnosticTimer.Stop();
                }
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.ToString());
            }

        }

        /// <summary>
        /// Sends the short test code and starts polling. The first status arrives only after the
        /// 15-second interval.
        /// </summary>
        public bool PerformQuickDriveTest()
        {
            bool success = false;
            if (this.ApolloDrive != null)
            {
                try
                {
                    _op = SelfTestCodes.Short;
                    this.ApolloDrive.PerformDiagnostics((uint)_op);
                    // start polling the drive, as we'll need to call the drive back for current test results and percent complete
                    this._diagnosticTimer.Start();
                    success = true;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
            return success;
        }

        /// <summary>
        /// Same as the quick test but with the extended code, and the Op value set here is what
        /// poll messages report.
        /// </summary>
        public bool PerformCompleteDriveTest()
        {
            bool success = false;
            if (this.ApolloDrive != null)
            {
                try
                {
                    _op = SelfTestCodes.Extended;
                    this.ApolloDrive.PerformDiagnostics((uint)_op);
                    // start polling the drive, as we'll need to call the drive back for current test results and percent complete
                    this._diagnosticTimer.Start();
                    success = true;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
            return success;
        }

        /// <summary>
        /// Sends raw code 4 and leaves both Op and the timer alone, so polling continues until a
        /// tick sees completion or a failure code.
        /// </summary>
        public void CancelDiagnostic()
        {
            if (this.ApolloDrive != null)
            {
                try
                {
                    this.ApolloDrive.PerformDiagnostics(4);
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [device driven diagnostic test in progress].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this device is still performing diagnotic tests; otherwise, <c>false</c>.
        /// </value>
        public bool DiagnosticsInProcess
        {
            get
            {
                bool result = false;

                if (this.ApolloDrive != null)
                {
                    try
                    {
                        byte[] data = (byte[])this.ApolloDrive.SelfTestResults;

                        // A low nibble of 15 in byte 8 means a test is still running, and the top
                        // three bits record which test. For example, 0x2F gives true and Op code
                        // 1.
                        result = ((data[8] & 0x0F) == 15);
                        _op = (SelfTestCodes)(data[8] >> 5);
                    }
                    catch (Exception exception)
                    {
                        System.Console.WriteLine(exception.ToString());
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the stand by timer.
        /// </summary>
        /// <returns></returns>
        public UInt32 GetStandByTimer()
        {
            // A NAS instance or a read error returns 0, which cannot be told apart from a stored
            // 0.
            UInt32 value = 0;

            if (ApolloDrive != null)
            {
                try
                {
                    value = this.ApolloDrive.StandByTimer;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }

            return value;
        }

        /// <summary>
        /// Sets the stand by timer.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public bool SetStandByTimer(UInt32 value)
        {
            bool success = false;

            if (ApolloDrive != null)
            {
                try
                {
                    this.ApolloDrive.StandByTimer = value;
                    success = true;
                }
                catch (Exception exception)
                {
                    System.Console.WriteLine(exception.ToString());
                }
            }

            return success;
        }
        #endregion


        #region Names
        /// <summary>
        /// Types not listed, including Unknown and the network-only types, produce an empty string.
        /// That string is passed to the erase tool as its third argument.
        /// </summary>
        public string ToShortString()
        {
            string name = string.Empty;

            switch (DriveType)
            {
                case DriveRadioButtonTypes.MyBookWorldEdition:
                case DriveRadioButtonTypes.MyBookWorldEditionII:
                case DriveRadioButtonTypes.WDShareSpace:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOK");
                    break;
                case DriveRadioButtonTypes.MyBookStudio:
                case DriveRadioButtonTypes.MyBookElite:
                case DriveRadioButtonTypes.MyBookEssential:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOK");
                    break;
                case DriveRadioButtonTypes.MyPassportStudio:
                case DriveRadioButtonTypes.MyPassportElite:
                case DriveRadioButtonTypes.MyPassportEssential:
                case DriveRadioButtonTypes.MyPassport:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYPASSPORT");
                    break;
                case DriveRadioButtonTypes.MyBookLive:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOKLIVE");
                    break;
                case DriveRadioButtonTypes.MyBookLiveDuo:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOKLIVE_DUO");
                    break;
                default:
                    break;
            }

            return name;
        }

        public override string ToString()
        {
            // ModelName is assigned only by the NAS constructor, so a local drive of Unknown type
            // yields null here.
            string name = this.ModelName;

            switch (DriveType)
            {
                case DriveRadioButtonTypes.MyBookWorldEdition:
                case DriveRadioButtonTypes.MyBookWorldEditionII:
                case DriveRadioButtonTypes.WDShareSpace:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOK");
                    break;
                case DriveRadioButtonTypes.MyBookStudio:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOK_STUDIO");
                    break;
                case DriveRadioButtonTypes.MyBookEssential:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOK_ESSENTIAL");
                    break;
                case DriveRadioButtonTypes.MyBookElite:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOK_ELITE");
                    break;
                case DriveRadioButtonTypes.MyPassportElite:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYPASSPORT_ELITE");
                    break;
                case DriveRadioButtonTypes.MyPassportEssential:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYPASSPORT_ESSENTIAL");
                    break;
                case DriveRadioButtonTypes.MyPassportStudio:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYPASSPORT_STUDIO");
                    break;
                case DriveRadioButtonTypes.MyPassport:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYPASSPORT");
                    break;
                case DriveRadioButtonTypes.MyBookLive:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOKLIVE");
                    break;
                case DriveRadioButtonTypes.MyBookLiveDuo:
                    name = LocaleMgr.Instance.LookupString("GENERIC_DEVICE_MYBOOKLIVE_DUO");
                    break;
                default:
                    break;
            }

            return name;
        }

        public bool DriveSecurity()
        {
            // Its result chooses between a full erase and a quick format in actionDriveErase.
            return IsEncrypted;
        }
        #endregion


        #region Getters and Setters
        public string MountPointRules { get; private set; }

        public bool HasSmartWareShare { get; private set; }

        public string MountPointWin32
        {
            get { return _mountPointWin32; }
            // Always resets MountPointRules first, and then derives the rules and labels from the
            // new path. Ends by refreshing both capacities in the background.
            set
            {
                this.MountPointRules = string.Empty;
                _mountPointWin32 = value;

                if (!this.IsNAS)
                {
                    this.MountPointRules = value;
                    string dl = MIVIRIO.VolumeInfo.VolumeDriveLetter(this._mountPointWin32);
                    string dn = MIVIRIO.VolumeInfo.VolumeLabel(this._mountPointWin32);
                    // For local drives the label reads "VolumeLabel (E:)", with the trailing
                    // separator trimmed from the letter.
                    this.MountPointLabel = string.Format("{0} ({1})", dn, dl.Trim(Path.DirectorySeparatorChar));
                    this.BackupLocationLabel = this.MountPointLabel;
                }
                else
                {
                    // For NAS instances the rules take the form "deviceId\share\", so Share should
                    // be set before this property for the backup label to reflect it. The Share
                    // setter keeps the rules in step on its own.
                    this.MountPointRules = string.Format(@"{0}\{1}\", this._deviceUniqueId, this.Share);
                    this.MountPointLabel = string.Format("{0}", this.FriendlyName);
                    // Uses the localized default-share text only when Share exactly equals
                    // BackupShare (a case-sensitive match); otherwise the share name itself is the
                    // label.
                    this.BackupLocationLabel = BackupShare.Equals(Share) ? string.Format(LocaleMgr.Instance.LookupString("DEFAULT_SHARE_lbl"), this.FriendlyName) : this.Share;
                }
                this.NotifyCapacity();
            }
        }

        public string Share
        {
            get { return _share; }
            set
            {
                _share = value;

                if (this.IsNAS)
                {
                    this.MountPointRules = string.Format(@"{0}\{1}\", this._deviceUniqueId, this.Share);
                }
            }
        }

        public Dictionary<string, string> ShareUser { get; private set; }
        public Dictionary<string, SecureString> SharePassword { get; private set; }

        public bool IsNAS { get; private set; }

        public const string BackupShare = "SmartWare";

        public bool SupportsDriveSettings
        {
            get
            {
                // The listed PIDs turn settings off. Everything else, including a null PID on NAS
                // instances, turns them on.
                switch (PID)
                {
                    case "071D":    //MyPassport Studio
                    case "0746":    //MyPassport
                    case "0748":    //MyPassport
                    case "074A":    //MyPassport
                    case "074C":    //MyPassport
                    case "074D":    //MyPassport
                    case "1170":    //MyBook 2.0
                    case "1172":    //MyBook 2.0
                    case "0776":    //MyPassport Pro
                    case "0778":    //MyPassport Blue
                    case "077A":    //MyPassport USB Studio
                    case "11A0":    //MyBook 3.0
                    case "11A2":    //MyBook 3.0
                    case "07A6":    //MyPassport for Mac
                    case "07A8":    //MyPassport Ultra
                    case "07AA":    //MyPassport Ultra 4TB
                        return false;
                    default:
                        return true;
                }
            }
        }
        #endregion

        private IApolloDrive _ApolloDrive;
        public IApolloDrive ApolloDrive
        {
            get { return _ApolloDrive; }
            // The constructor assigns this property before any handler can be attached, so those
            // notifications reach no one. Later reassignments refresh bindings of the lock state
            // and the label.
            set
            {
                _ApolloDrive = value;
                OnPropertyChanged("IsDriveLocked");
                OnPropertyChanged("DeviceLabel");
            }
        }

        public string SetupURL { get; private set; }

        private static SortableObservableCollection<PartitionInfo> _sourcePartitions;
        /// <summary>
        /// A static list shared by every instance, built once on first read from fixed drives only,
        /// sorted by insertion. GetPartitions removes each device volume it finds, so the list ends
        /// up holding only volumes not claimed by a drive.
        /// </summary>
        public static SortableObservableCollection<PartitionInfo> SourcePartitions
        {
            get
            {
                if (null == _sourcePartitions)
                {
                    _sourcePartitions = new SortableObservableCollection<PartitionInfo>();

                    DriveInfo[] DIs = DriveInfo.GetDrives();
                    foreach (DriveInfo DI in DIs)
                    {
                        if (DI.DriveType != System.IO.DriveType.Fixed) continue;
                        PartitionInfo PI = new PartitionInfo();
                        PI.Name = DI.Name;
                        // The letter is upper-cased and given a root path such as "C:\" before it
                        // is turned into a volume path, so the label and the volume use the same
                        // letter form.
                        PI.Volume = MIVIRIO.VolumeInfo.RootFromPath(string.Concat(DI.Name[0].ToString().ToUpper(), Path.VolumeSeparatorChar, Path.DirectorySeparatorChar));
                        string vol = MIVIRIO.VolumeInfo.VolumeLabel(PI.Volume);
                        PI.Label = string.Format("{0} ({1}{2})", vol, DI.Name[0].ToString().ToUpper(), Path.VolumeSeparatorChar);

                        int index = _sourcePartitions.BinarySearch(PI);    // fast (i.e. log(n)) since _sourcePartitions assumed to be in sorted order.
                        if (index < 0)  // if element not already found.
                        {
                            _sourcePartitions.Insert(~index, PI);   // insert just after position indicated by bit-wise complement of returned index value.
                        }
                    }
                }
                return _sourcePartitions;
            }
        }

        private SortableObservableCollection<PartitionInfo> _partitions;
        /// <summary>
        /// A per-instance list created lazily and kept sorted by insertion at the binary-search
        /// position. GetShares and GetPartitions change it only through the dispatcher, because the
        /// UI binds to it.
        /// </summary>
        public SortableObservableCollection<PartitionInfo> Partitions
        {
            get
            {
                if (null == _partitions)
                {
                    _partitions = new SortableObservableCollection<PartitionInfo>();
                }
                return _partitions;
            }
        }

        public void GetAlerts()
        {
            // Queries the device's alert endpoint by IP address. Alerts ends up holding the raw
            // reply only when it also parses as an RssDocument; otherwise it is null.
            HttpWebRequest rqst = WebRequest.Create(string.Format("http://{0}/api/1.0/rest/alerts", this.IPAddress)) as HttpWebRequest;

            try
            {
                rqst.Method = "GET";
                rqst.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1)";

                using (WebResponse rspn = rqst.GetResponse())
                {
                    // The lock is held through the read and the parse, so readers that take
                    // syncRoot never see text that is about to be discarded.
                    lock (syncRoot)
                    {
                        this.Alerts = null;
                        using (Stream stream = rspn.GetResponseStream())
                        {
                            StreamReader text = new StreamReader(stream);
                            this.Alerts = text.ReadToEnd();

                            System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof(RssDocument));
                            System.IO.StringReader reader = new System.IO.StringReader(this.Alerts);
                            // Ignoring DTDs and clearing the resolver means that parsing makes no
                            // further requests for external entities or schemas.
                            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings() { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null };
                            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, settings))
                            {
                                // The object built here is discarded. The parse acts only as a
                                // check, since an exception reaches the catch, which resets
                                // Alerts.
                                ser.Deserialize(xmlReader);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
                lock (syncRoot)
                {
                    this.Alerts = null;
                }
            }
        }

        public void GetShares(Dispatcher dispatcher, System.Action<string> upgrade)
        {
            try
            {
                // Because the snapshot is copied from the sorted list, it can be searched the same
                // way. Each share found is removed from it, so whatever remains afterwards has
                // disappeared from the device and is removed at the end.
                List<PartitionInfo> prior = new List<PartitionInfo>(this.Partitions);
                PartitionInfo partInf;

                if (this.HasSmartWareShare)
                {
                    partInf = new PartitionInfo()
                    {
                        Label = string.Format(LocaleMgr.Instance.LookupString("DEFAULT_SHARE_lbl"), this.FriendlyName),
                        Name = BackupShare,
                        Volume = string.Format(@"{0}{0}?{0}UNC{0}{1}{0}{2}{0}", Path.DirectorySeparatorChar, IPAddress, BackupShare)
                    };
                    int index = this.Partitions.BinarySearch(partInf);
                    if (index < 0)
                    {
                        partInf.NetShareName = string.Format(@"{0}\{1}\", this._deviceUniqueId, BackupShare);
                        partInf.VaildNetCredentials = true;
                        // The index is captured before the dispatcher call, and ~index is the
                        // sorted insertion point computed on this thread.
                        dispatcher.Invoke((Action<PartitionInfo, int>)((x, y) => { this.Partitions.Insert(~y, x); }), partInf, index);
                        if (upgrade != null)
                        {
                            string share = partInf.NetShareName;
                            // Only a newly added backup share triggers the upgrade callback, which
                            // receives the "deviceId\share\" form on a background task.
                            System.Threading.Tasks.Task.Factory.StartNew(() => upgrade(share), System.Threading.Tasks.TaskCreationOptions.PreferFairness);
                        }
                    }
                    index = prior.BinarySearch(partInf);
                    if (index >= 0)
                    {
                        prior.RemoveAt(index);
                    }
                }

                // Shares are enumerated through the extended "\\?\UNC\address\" prefix, and only
                // disk shares become entries.
                NetworkShare[] shares = NetworkUtilities.NetworkShares(string.Format(@"{0}{0}?{0}UNC{0}{1}{0}", Path.DirectorySeparatorChar, IPAddress));
                foreach (NetworkShare share in shares)
                {
                    if (share.stype == NetworkShareType.DISK)
                    {
                        partInf = new PartitionInfo()
                        {
                            Label = share.netname,
                            Name = share.netname,
                            Volume = string.Format(@"{0}{0}?{0}UNC{0}{1}{0}{2}{0}", Path.DirectorySeparatorChar, IPAddress, share.netname)
                        };
                        int index = this.Partitions.BinarySearch(partInf);
                        if (index < 0)
                        {
                            partInf.NetShareName = string.Format(@"{0}\{1}\", this._deviceUniqueId, share.netname);
                            partInf.VaildNetCredentials = true;
                            dispatcher.Invoke((Action<PartitionInfo, int>)((x, y) => { this.Partitions.Insert(~y, x); }), partInf, index);
                        }
                        index = prior.BinarySearch(partInf);
                        if (index >= 0)
                        {
                            prior.RemoveAt(index);
                        }
                    }
                }

                foreach (PartitionInfo prt in prior)
                {
                    dispatcher.Invoke((Action<PartitionInfo>)((x) => { this.Partitions.Remove(x); }), prt);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
        }


        /// <summary>
        /// Gets a copy of the logical partitions List info for this device.
        /// </summary>
        /// <param name="dispatcher">Invoking GUI thread.</param>
        /// <remarks>This is an expensive method call, since it performs disk I/O. No caching is done, so use sparingly.</remarks>
        public void GetPartitions(Dispatcher dispatcher, System.Action<string> upgrade)
        {
            // Runs the same snapshot diff as GetShares over this drive's volume GUIDs. It also
            // refreshes the label and letter of existing entries, and starts the upgrade callback
            // only for newly added volumes.
            try
            {
                List<PartitionInfo> prior = new List<PartitionInfo>(this.Partitions);

                foreach (string part in this.VolumeGUIDs)
                {
                    string vol = MIVIRIO.VolumeInfo.VolumeLabel(part);
                    string dl = MIVIRIO.VolumeInfo.VolumeDriveLetter(part);

                    PartitionInfo partInf = new PartitionInfo()
                    {
                        Label = string.Format("{0} ({1})", vol, dl.Trim(Path.DirectorySeparatorChar)),
                        Volume = part,
                        Name = dl
                    };
                    int index = this.Partitions.BinarySearch(partInf);
                    if (index < 0)
                    {
                        dispatcher.Invoke((Action<PartitionInfo, int>)((x, y) => { this.Partitions.Insert(~y, x); }), partInf, index);
                        if (upgrade != null)
                        {
                            string volume = part;
                            System.Threading.Tasks.Task.Factory.StartNew(() => upgrade(volume), System.Threading.Tasks.TaskCreationOptions.PreferFairness);
                        }
                    }
                    else
                    {
                        // An existing entry is updated in place rather than replaced, so bindings
                        // that hold the object see the new label and letter.
                        dispatcher.Invoke((Action<string, int>)((x, y) => { this.Partitions[y].Label = x; }), partInf.Label, index);
                        dispatcher.Invoke((Action<string, int>)((x, y) => { this.Partitions[y].Name = x; }), dl, index);
                    }
                    index = prior.BinarySearch(partInf);
                    if (index >= 0)
                    {
                        prior.RemoveAt(index);
                    }
                    // A volume that belongs to this drive is taken out of the shared source list,
                    // so it is not offered as a source.
                    dispatcher.Invoke((Action<PartitionInfo>)((x) => { SourcePartitions.Remove(x); }), partInf);
                }

                foreach (PartitionInfo part in prior)
                {
                    dispatcher.Invoke((Action<PartitionInfo>)((x) => { this.Partitions.Remove(x); }), part);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
        }

        public bool IsDriveErasing { get; private set; }

        public delegate void DriveEraseCallback(bool bSuccess);

        /// <summary>
        /// The parameters are the UI dispatcher, the drive, a timeout in milliseconds and an
        /// optional callback. The global and per-drive erasing flags are raised first, and the
        /// per-drive flag stays set until after the partitions wait loop.
        /// </summary>
        private Action<Dispatcher, WdDrive, int, DriveEraseCallback> actionDriveErase = (w, x, y, z) =>
        {
            bool success = false;
            try
            {
                try
                {
                    WdDriveCollection.IsDriveErasing = true;
                    x.IsDriveErasing = true;
                    // Clearing the mount point also clears MountPointRules and starts a capacity
                    // refresh.
                    x.MountPointWin32 = string.Empty;

                    using (Process p = new Process())
                    {
                        p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                        p.StartInfo.FileName = WdDrive.EraseDriveApp;
                        // The arguments are space-separated: the mode word, the device id and the
                        // short type name.
                        p.StartInfo.Arguments = string.Format("{0} {1} {2}",
                            (true == x.DriveSecurity() ? "EraseDrive" : "QuickFormat"),
                            x.DeviceUniqueId, x.ToShortString());
                        p.StartInfo.CreateNoWindow = true;
                        p.EnableRaisingEvents = false;
                        p.Start();
                        // A run that exceeds the timeout is killed and reports failure. A run that
                        // exits in time reports success whatever its exit code.
                        if (!p.WaitForExit(y))
                        {
                            p.Kill();
                        }
                        else
                        {
                            success = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
                finally
                {
                    // Runs whether the tool succeeded or not, so the cached volumes and the bound
                    // partition list never outlive an erase attempt. The list is cleared on the UI
                    // thread.
                    x.VolumeGUIDs.Clear();
                    w.Invoke((Action<WdDrive>)((a) => { a.Partitions.Clear(); }), x);
                }
                if (z != null)
                {
                    // The callback is queued on the UI thread and not awaited, so it may run while
                    // the wait loop below is still going.
                    w.BeginInvoke(z, success);
                }
                WdDriveCollection.IsDriveErasing = false;
                // Makes 20 passes and sleeps one second only while the list is empty. Once
                // partitions reappear, the remaining passes return at once, so the wait is at most
                // about 20 seconds.
                for (int count = 0; count < 20; count++)
                {
                    if (x.Partitions.Count == 0)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                x.IsDriveErasing = false;
                // The refresh comes after the per-drive flag is cleared, so handlers see the drive
                // as no longer erasing.
                x.Partitions.RaiseRefresh();
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.ToString());
            }
        };

        public void DriveErase(Dispatcher dispatcher, int timeout, DriveEraseCallback callback)
        {
            // Returns immediately; the result arrives only through the callback on the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(() => this.actionDriveErase(dispatcher, this, timeout, callback), System.Threading.Tasks.TaskCreationOptions.PreferFairness);
        }

        public static void Open(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is the drive letter set on the context-menu child items, so
            // 'E' opens "E:\".
            WinApi.ShellExecute(System.IntPtr.Zero, "explore", string.Format("{0}:\\", e.Parameter), "", "", WinApi.ShowCommands.SW_SHOWNORMAL);
        }

        public static void Properties(object sender, ExecutedRoutedEventArgs e)
        {
            // Shows the shell properties sheet for the root of the chosen letter, owned by the
            // main window. The "properties" verb is sent with the invoke-ID-list mask set.
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
            WinApi.SHELLEXECUTEINFO _ShellExecuteInfo = new WinApi.SHELLEXECUTEINFO();
            _ShellExecuteInfo.cbSize = Marshal.SizeOf(_ShellExecuteInfo);
            _ShellExecuteInfo.nShow = (int)WinApi.ShowCommands.SW_SHOWNORMAL;
            _ShellExecuteInfo.fMask = (uint)WinApi.ShellExecuteMaskFlags.SEE_MASK_INVOKEIDLIST;
            _ShellExecuteInfo.lpVerb = "properties";
            _ShellExecuteInfo.lpFile = string.Format("{0}:\\", e.Parameter);
            _ShellExecuteInfo.hwnd = hWnd;
            WinApi.ShellExecuteEx(ref _ShellExecuteInfo);
        }

        /// <summary>
        /// Each mounted letter is locked and dismounted first. The first letter that fails returns
        /// 30 at once, skipping the rest and the eject, and OnDriveEjectCompleted turns that code
        /// into a message box.
        /// </summary>
        public int Eject()
        {
            foreach (char driveLetter in this.DriveLetters)
            {
                using (SafeHandle hVol = IOWrapper.LockAndDismountVolume(driveLetter))
                {
                    if (hVol != null && !hVol.IsInvalid)
                    {
                        hVol.Close();
                    }
                    else
                    {
                        return 30;
                    }
                }
            }

            // My Book is not mounted, can simply eject
            IDriveManager drvMgr = (DriveManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2E3EA04A-5ECA-47C0-9CD1-AEFDF7BEFC20")));
            if (null != drvMgr)
            {
                drvMgr.EjectDrive(this.DeviceUniqueId);
            }

            return 0;
        }

        private static void OnDriveEject(object sender, DoWorkEventArgs e)
        {
            // Preset so that the completion handler has an int result even before Eject returns.
            e.Result = 0;
            WdDrive drv = (WdDrive)e.Argument;
            e.Result = drv.Eject();
        }

        private static void OnDriveEjectCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Undoes the wait cursor and the disabled content that the static Eject set before
            // starting the worker.
            Application.Current.MainWindow.Cursor = null;
            ((UIElement)Application.Current.MainWindow.Content).IsEnabled = true;

            if (e.Result is int)
            {
                int result = (int)e.Result;

                switch (result)
                {
                    case 30:    // App is using one or more drives as currently mounted.
                        {
                            System.Windows.MessageBox.Show(Application.Current.MainWindow,
                                LocaleMgr.Instance.LookupString("GENERIC_ERROR_DRIVEINUSE"),
                                Application.Current.MainWindow.Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The parameter is the WdDrive that GetContextMenu attached to its eject item. The window
        /// is disabled until the worker completes, which stops another action from starting
        /// meanwhile.
        /// </summary>
        public static void Eject(object sender, ExecutedRoutedEventArgs e)
        {
            WdDrive drive = e.Parameter as WdDrive;
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
            ((UIElement)Application.Current.MainWindow.Content).IsEnabled = false;
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.WorkerSupportsCancellation = false;
            worker.DoWork += OnDriveEject;
            worker.RunWorkerCompleted += OnDriveEjectCompleted;
            worker.RunWorkerAsync(drive);
        }

        protected MenuItem CreateMenuItem(DataTemplate template, RoutedCommand command, object parameter, Control target, string header)
        {
            // Header text comes from the caller, already localized, and the target is cast so that
            // the command routes to the given control.
            return new MenuItem()
            {
                Header = header,
                Command = command,
                HeaderTemplate = template,
                CommandParameter = parameter,
                CommandTarget = target as IInputElement,
            };
        }

        /// <summary>
        /// Returns the context menu items for this drive
        /// </summary>
        public ContextMenu GetContextMenu(Control target, DataTemplate template)
        {
            // Explore and properties parents are added only when the drive has letters, each with
            // one child per letter whose parameter is that letter. The eject item always comes
            // last and carries the drive itself.
            ContextMenu cmenu = new ContextMenu();
            bool addseparator = false;
            string uletters = this.DriveLetters;
            if (!string.IsNullOrWhiteSpace(uletters))
            {
                addseparator = true;
                MenuItem explore = CreateMenuItem(template, OpenCmd, null, target, LocaleMgr.Instance.LookupString(OpenCmd.Name));
                cmenu.Items.Add(explore);
                MenuItem properties = CreateMenuItem(template, OpenCmd, null, target, LocaleMgr.Instance.LookupString(PropertiesCmd.Name));
                cmenu.Items.Add(properties);
                foreach (char letter in uletters)
                {
                    DriveInfo di = new DriveInfo(string.Format("{0}:\\", letter));
                    explore.Items.Add(CreateMenuItem(template, OpenCmd, (char)letter, target, string.Format("{0} ({1}:)", di.VolumeLabel, letter)));
                    properties.Items.Add(CreateMenuItem(template, PropertiesCmd, (char)letter, target, string.Format("{0} ({1}:)", di.VolumeLabel, letter)));
                }
            }

            if (addseparator)
            {
                cmenu.Items.Add(new Separator());
            }

            cmenu.Items.Add(CreateMenuItem(template, EjectCmd, this, target, LocaleMgr.Instance.LookupString(EjectCmd.Name)));

            return cmenu;
        }

        /// <summary>
        /// The password's UTF-16 bytes are encrypted with Encryption.Encrypt and stored as a binary
        /// value named by SerialNumber. The flag selects a second credentials key, and any
        /// exception gives false.
        /// </summary>
        public bool StoreEncryptedPassword(string password, bool isWDSecurity = false)
        {
            bool result = true;
            try
            {
                byte[] hashedPassword = Encoding.Unicode.GetBytes(password);
                byte[] encryptedPassword = Encryption.Encrypt(hashedPassword);

                var stringKey = @"HKEY_CURRENT_USER\Software\ObsaVio\WD SmartWare\Credentials\";

                // Change this to WD Security if needed
                if (isWDSecurity)
                    stringKey = @"HKEY_CURRENT_USER\Software\ObsaVio\WD Security\Credentials\";

                Registry.SetValue(stringKey.ToString(), SerialNumber, encryptedPassword, RegistryValueKind.Binary);

                OnPropertyChanged("HasStoredPassword");
            }
            catch (Exception exception)
            {
                result = false;
                Console.WriteLine(exception);
            }

            return result;
        }

        public void RemoveEncryptedPassword(bool isWDSecurity = false)
        {
            try
            {
                // The path here is relative to the current user's hive, unlike the full-path form
                // the other three methods pass to Registry.GetValue and SetValue.
                var stringKey = @"Software\ObsaVio\WD SmartWare\Credentials\";

                // Change this to WD Security if needed
                if (isWDSecurity)
                    stringKey = @"Software\ObsaVio\WD Security\Credentials\";

                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(stringKey, /*writable*/ true))
                {
                    // A missing key leaves rk null, and a missing value makes DeleteValue throw.
                    // Both are caught and logged, and the notification is skipped.
                    rk.DeleteValue(this.SerialNumber);
                    OnPropertyChanged("HasStoredPassword");
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Reads the same value that StoreEncryptedPassword writes, then decrypts it back to UTF-16
        /// text. A missing value gives an empty string, and a decryption error is logged and also
        /// gives an empty string.
        /// </summary>
        public string GetStoredPassword(bool isWDSecurity = false)
        {
            string result = string.Empty;

            try
            {
                var stringKey = @"HKEY_CURRENT_USER\Software\ObsaVio\WD SmartWare\Credentials\";

                // Change this to WD Security if needed
                if (isWDSecurity)
                    stringKey = @"HKEY_CURRENT_USER\Software\ObsaVio\WD Security\Credentials\";

                byte[] encryptedPassword = Registry.GetValue(stringKey.ToString(), SerialNumber, null) as byte[];

                if (encryptedPassword != null)
                {
                    var hashedPassword = Encryption.Decrypt(encryptedPassword);
                    result = Encoding.Unicode.GetString(hashedPassword);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }

            return result;
        }

        public bool HasStoredPassword(bool isWDSecurity = false)
        {
            bool result = false;

            try
            {
                var stringKey = @"HKEY_CURRENT_USER\Software\ObsaVio\WD SmartWare\Credentials\";

                // Change this to WD Security if needed
                if (isWDSecurity)
                    stringKey = @"HKEY_CURRENT_USER\Software\ObsaVio\WD Security\Credentials\";

                // Registry.GetValue returns null when either the key or the value is absent, so
                // both cases give false without an exception.
                result = Registry.GetValue(stringKey.ToString(), SerialNumber, null) != null;
            }
            catch (Exception exception)
            {
                result = false;
                Console.WriteLine(exception);
            }

            return result;
        }
    }
}
