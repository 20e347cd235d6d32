/*
 * Exception holding the device name and an HRESULT made from the last Win32 error, read at
 * construction, so construct it directly after the failing native call.
 */
using System;
using System.Runtime.InteropServices;

namespace WDUtilities
{
    public class DeviceUnavailableException : Exception
    {
        public DeviceUnavailableException(string device)
        {
            this.Device = device;
            this.hrError = Marshal.GetHRForLastWin32Error();
        }

        public string Device
        {
            get;
            private set;
        }

        public int hrError
        {
            get;
            private set;
        }
    }
}
