// Stand-in for the rest of the drive-manager COM server's interop types (PRIDETEC's IDriveManager.cs
// holds IApolloDrive and IDriveManager): the drives it lists and the manager class. Only what
// the drive models use. The server is found by CLSID, which aborts Mono: nothing here runs.
using System.Collections;

namespace AlraRia
{
    public interface ApolloDrive : IApolloDrive
    {
    }

    public interface ApolloDrives : IEnumerable
    {
    }

    public interface NASDrive
    {
        string Description { get; }
        string FriendlyName { get; }
        string PresentationURL { get; }
        string ManufacturerName { get; }
        string ManufacturerURL { get; }
        string ModelName { get; }
        string ModelURL { get; }
        string ModelNumber { get; }
        string SerialNumber { get; }
        string UniqueDeviceName { get; }
        string IPAddress { get; }
    }

    public interface NASDrives : IEnumerable
    {
    }

    public interface DriveManager : IDriveManager
    {
    }
}
