using System;

namespace WDEngine
{
    /// <summary>
    /// One change to a file or folder: its folder (Path), name (File), attribute bits, and the
    /// change journal's reason bits, which the flags read.
    /// </summary>
    public class ChangeInfo
    {
        public const uint USN_REASON_DATA_OVERWRITE = 0x00000001;
        public const uint USN_REASON_DATA_EXTEND = 0x00000002;
        public const uint USN_REASON_DATA_TRUNCATION = 0x00000004;
        public const uint USN_REASON_FILE_CREATE = 0x00000100;
        public const uint USN_REASON_FILE_DELETE = 0x00000200;
        public const uint USN_REASON_RENAME_OLD_NAME = 0x00001000;
        public const uint USN_REASON_RENAME_NEW_NAME = 0x00002000;
        public const uint USN_REASON_BASIC_INFO_CHANGE = 0x00008000;
        public const uint USN_REASON_CLOSE = 0x80000000;

        public uint Attributes;
        public uint Reason;
        public string Path;
        public string File;

        public bool FileCreate { get { return 0 != (Reason & USN_REASON_FILE_CREATE); } }
        public bool FileDelete { get { return 0 != (Reason & USN_REASON_FILE_DELETE); } }
        public bool RenameOldName { get { return 0 != (Reason & USN_REASON_RENAME_OLD_NAME); } }
        public bool RenameNewName { get { return 0 != (Reason & USN_REASON_RENAME_NEW_NAME); } }
        public bool DataOverwrite { get { return 0 != (Reason & USN_REASON_DATA_OVERWRITE); } }
        public bool DataExtend { get { return 0 != (Reason & USN_REASON_DATA_EXTEND); } }
        public bool DataTruncation { get { return 0 != (Reason & USN_REASON_DATA_TRUNCATION); } }
        public bool BasicInfoChange { get { return 0 != (Reason & USN_REASON_BASIC_INFO_CHANGE); } }
    }
}
