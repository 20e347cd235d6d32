/*
 * Enumerates eight named panel identifiers, numbered from zero in declared order.
 */
namespace WD_SmartWare_Upgrader.Panels
{
    public enum UpgraderPanel
    {
        NotInstalled,
        VersionCurrent,
        MainUpdater,
        Updating,
        Eula,
        UpdatingProgress,
        UpdateComplete,
        SystemRequirements
    }
}
