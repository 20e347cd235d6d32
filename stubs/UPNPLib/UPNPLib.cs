// Stand-in for the interop declarations of the Windows UPnP COM library (its device finder,
// found by CLSID in TalbeDex.UPnP). Only the members TalbeDex calls. There is no COM here:
// activating the finder aborts Mono, so nothing reaches these but the compiler.
using System.Collections;

namespace UPNPLib
{
    public interface UPnPDeviceFinder
    {
        UPnPDevices FindByType(string bstrTypeURI, int dwFlags);
    }

    public interface UPnPDevices : IEnumerable
    {
    }

    public interface UPnPDevice
    {
        string Type { get; }
        string UniqueDeviceName { get; }
        string FriendlyName { get; }
    }

    public interface IUPnPDeviceFinderCallback
    {
        void DeviceAdded(int lFindData, UPnPDevice pDevice);
        void DeviceRemoved(int lFindData, string bstrUDN);
        void SearchComplete(int lFindData);
    }
}
