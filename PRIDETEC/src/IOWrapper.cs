using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace PRIDETEC
{
    /// <summary>
    /// Volume locking before a drive is ejected.
    /// </summary>
    public static class IOWrapper
    {
        private const uint GENERIC_READ = 0x80000000;
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint FILE_SHARE_READ = 0x1;
        private const uint FILE_SHARE_WRITE = 0x2;
        private const uint OPEN_EXISTING = 3;
        private const uint FSCTL_LOCK_VOLUME = 0x00090018;
        private const uint FSCTL_DISMOUNT_VOLUME = 0x00090020;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle device, uint code, IntPtr inBuffer, uint inSize, IntPtr outBuffer, uint outSize, out uint returned, IntPtr overlapped);

        /// <summary>
        /// The volume of a drive letter, locked and dismounted; null when it cannot be.
        /// </summary>
        public static SafeHandle LockAndDismountVolume(char driveLetter)
        {
            SafeFileHandle volume = CreateFile(String.Format(@"\\.\{0}:", driveLetter), GENERIC_READ | GENERIC_WRITE, FILE_SHARE_READ | FILE_SHARE_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            uint returned;
            if (volume.IsInvalid
                || !DeviceIoControl(volume, FSCTL_LOCK_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, out returned, IntPtr.Zero)
                || !DeviceIoControl(volume, FSCTL_DISMOUNT_VOLUME, IntPtr.Zero, 0, IntPtr.Zero, 0, out returned, IntPtr.Zero))
            {
                volume.Dispose();
                return null;
            }
            return volume;
        }
    }
}
