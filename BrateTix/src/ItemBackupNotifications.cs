/*
 * Delegate types for callbacks that receive item backup or item error arguments.
 */
namespace BrateTix
{
    public delegate void ItemBackupNotification(ItemBackupArgs evt);
    public delegate void ItemErrorNotification(ItemErrorArgs evt);
}
