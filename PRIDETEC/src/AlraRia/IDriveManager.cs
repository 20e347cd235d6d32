/*
 * Declares two COM interfaces that the program calls through dispatch IDs. The manager interface
 * hands out collections of directly attached and network drives and has an eject call. The
 * per-drive interface reads identity, capacity, lock and encryption state. It also moves raw byte
 * blocks for passwords, diagnostics, configuration pages and a small numbered data store. Byte
 * payloads cross the boundary as one-dimensional SAFEARRAYs of unsigned bytes and strings as
 * BSTRs, and the marshaling attributes on each member describe exactly how its data is converted.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

namespace AlraRia
{
    /// <summary>
    /// ComImport with TypeIdentifier marks an embedded interop type, which the runtime matches to
    /// the server's interface by this GUID rather than by assembly identity. The interface is dual
    /// by default, so the GUID and the order of members must stay as they are.
    /// </summary>
    [Guid("45B0F464-ACA3-4E07-8C5F-D42DB3913024")]
    [ComImport]
    [TypeIdentifier]
    public interface IApolloDrive
    {
        [DispId(1004)]
        ulong Capacity { get; }
        
        [DispId(1005)]
        string DeviceUniqueID { [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(1006)]
        string DriveLetters { [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(1008)]
        byte[] EncryptionCapabilities { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] get; }
        
        [DispId(1009)]
        string FirmwareVersion { [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(1011)]
        bool IsLocked { get; }
        
        [DispId(1012)]
        bool IsLockedOut { get; }
        
        [DispId(1013)]
        bool IsSecuritySet { get; }
        
        [DispId(1015)]
        string ProductID { [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(1016)]
        byte[] SelfTestResults { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] get; }
        
        [DispId(1017)]
        string SerialNumber { [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(1018)]
        [IndexerName("SmartData")]
        byte[] this[[In] short nDiagnosticDriveID] { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] get; }
        
        [DispId(1019)]
        uint StandByTimer { get; [param: In] set; }
        
        /// <summary>
        /// Passwords travel as byte arrays with a separate length in wPasswordLength, so the server
        /// is given that length rather than the array size. RemovePassword, SetPassword and
        /// UnlockDrive follow the same pattern.
        /// </summary>
        [DispId(2001)]
        void ChangePassword([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaOldPassword, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaNewPassword, [In] ushort wPasswordLength);
        
        [DispId(2003)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetHandyStoreData([In] short nBlockNumber);
        
        [DispId(2004)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetVolumeGUID([In, MarshalAs(UnmanagedType.BStr)] string bstrDriveLetter);
        
        /// <summary>
        /// The code passed in is one of the SelfTestCodes values defined elsewhere in this program.
        /// </summary>
        [DispId(2006)]
        void PerformDiagnostics([In] uint ulSelfTestCode);
        
        [DispId(2007)]
        void RemovePassword([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaPassword, [In] ushort wPasswordLength);
        
        [DispId(2009)]
        void SetDisplayLabel([In] byte ucDriverID, [In] ushort wNumberOfSegment, [In] int bClear, [In] ushort wSegmentMapLength, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaLabel);
        
        [DispId(2010)]
        void SetHandyStoreData([In] short nBlockNumber, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaData);
        
        [DispId(2012)]
        void SetPassword([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaPassword, [In] ushort wPasswordLength);
        
        [DispId(2014)]
        void UnlockDrive([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] psaPassword, [In] ushort wPasswordLength);
        
        [DispId(2017)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetDeviceConfigurationPage([In] short nPageCode);
        
        [DispId(2018)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)]
        byte[] GetOperationsPage();
        
        [DispId(2019)]
        void SetDeviceConfigurationPage([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] pVal);
        
        [DispId(2020)]
        void SetOperationsPage([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] pVal);

        /// <summary>
        /// This reuses DispId 3001 from IDriveManager.NASDrives, which is allowed because dispatch
        /// IDs only need to be unique within one interface.
        /// </summary>
        [DispId(3001)]
        bool IsEncrypted { get; }
    }

    [Guid("9D10F7BC-1E6E-4FFC-8617-7C556443F74A")]
    [ComImport]
    [TypeIdentifier]
    public interface IDriveManager    
    {    
        /// <summary>
        /// Returns the directly attached drive collection that GetDASDrives enumerates, while
        /// NASDrives is enumerated by GetNASDrives.
        /// </summary>
        [DispId(1001)]
        ApolloDrives Drives { [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(2002)]
        uint EjectDrive([In, MarshalAs(UnmanagedType.BStr)] string bstrDriveID);

        [DispId(3001)]
        NASDrives NASDrives { [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
