/*
 * Delegate types for backup activity and connection callbacks; the activity flag is marshalled as
 * a one-byte value.
 */
using System.Runtime.InteropServices;

namespace BrateTix
{
    public delegate void BackupIsActiveNotification([MarshalAs(UnmanagedType.U1)]bool IsActive);
    public delegate void BackupConnectionNotification(BackupConnectionArgs evt);
}
