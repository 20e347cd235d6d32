/*
 * Describes one share by name, with flags for whether its sync folder exists and whether it is
 * selected.
 */
namespace MIVIRIO
{
    public class ShareInfo
    {
        public string ShareName;
        public bool SyncFolderExists;
        public bool Selected;

        public ShareInfo()
        {
            ShareName = string.Empty;
            SyncFolderExists = false;
            Selected = false;
        }
    }
}
