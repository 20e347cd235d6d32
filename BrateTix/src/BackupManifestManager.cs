using System;
using MIVIRIO;

/// <summary>
/// Keeps one BackupManifest open per source volume; Lock gives the manifest of the volume that
/// holds a path, and Unlock releases it.
/// </summary>
public class BackupManifestManager : ManifestManager
{
    protected static BackupManifestManager _instance;
    private static readonly object _instanceLock = new object();

    protected BackupManifestManager()
    {
    }

    public static BackupManifestManager Singleton
    {
        get
        {
            lock (_instanceLock)
            {
                if (null == _instance)
                    _instance = new BackupManifestManager();
                return _instance;
            }
        }
    }

    public new BackupManifest Lock(string root)
    {
        return (BackupManifest)base.Lock(root);
    }

    protected override ManifestDB OpenConnection(string name)
    {
        return new BackupManifest(name);
    }
}
