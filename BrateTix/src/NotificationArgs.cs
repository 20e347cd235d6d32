using System;

namespace BrateTix
{
    // The event arguments of the notification delegates; nothing raises them yet.
    public class BackupConnectionArgs : EventArgs
    {
    }

    public class ItemBackupArgs : EventArgs
    {
    }

    public class ItemErrorArgs : EventArgs
    {
    }
}
