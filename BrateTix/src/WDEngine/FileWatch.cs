using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using WDUtilities;

namespace WDEngine
{
    /// <summary>
    /// Watches the source folders of the backup rules. What is already there, and what a folder
    /// holds when it appears, is handed, item by item, to GetItem and ProcessWatchItem (op
    /// opCopyIfNewer); each later change becomes a ChangeInfo for ProcessChangeInfo.
    /// </summary>
    public abstract class FileWatch
    {
        protected BackupRulesManager _rules;
        protected List<FileSystemWatcher> _watchers;

        protected FileWatch()
        {
            _rules = new BackupRulesManager();
            _watchers = new List<FileSystemWatcher>();
        }

        public void Initialize()
        {
            List<string> folders = _rules.GetSourceFolders();
            foreach (string folder in folders)
            {
                FileSystemWatcher watcher = new FileSystemWatcher(folder);
                watcher.IncludeSubdirectories = true;
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.Attributes;
                watcher.Created += (s, e) => Change(e.FullPath, ChangeInfo.USN_REASON_FILE_CREATE);
                watcher.Changed += (s, e) => Change(e.FullPath, ChangeInfo.USN_REASON_DATA_OVERWRITE);
                watcher.Deleted += (s, e) => Change(e.FullPath, ChangeInfo.USN_REASON_FILE_DELETE);
                watcher.Renamed += (s, e) =>
                {
                    Change(e.OldFullPath, ChangeInfo.USN_REASON_RENAME_OLD_NAME);
                    Change(e.FullPath, ChangeInfo.USN_REASON_RENAME_NEW_NAME);
                };
                watcher.EnableRaisingEvents = true;
                _watchers.Add(watcher);
            }
            ThreadPool.QueueUserWorkItem(state => Scan(folders));
        }

        private void Scan(List<string> folders)
        {
            foreach (string folder in folders)
            {
                try
                {
                    foreach (string entry in System.IO.Directory.EnumerateFileSystemEntries(folder, "*", SearchOption.AllDirectories))
                    {
                        ProcessWatchItem(GetItem(System.IO.Path.GetDirectoryName(entry), System.IO.Path.GetFileName(entry), ItemOp.opCopyIfNewer));
                    }
                }
                catch (Exception ex)
                {
                    MIVIRIO.EventLogger.Singleton.LogError("FileWatch::Scan", String.Format("{0} - {1}", folder, ex));
                }
            }
        }

        private void Change(string fullPath, uint reason)
        {
            ChangeInfo info = new ChangeInfo();
            info.Path = System.IO.Path.GetDirectoryName(fullPath);
            info.File = System.IO.Path.GetFileName(fullPath);
            uint attributes = MIVIRIO.FAttributes.GetAttributes(fullPath);
            info.Attributes = (MIVIRIO.FAttributes.INVALID_FILE_ATTRIBUTES == attributes) ? 0 : attributes;
            // The watcher reports a change once it is made, as the journal does when the file is closed.
            info.Reason = reason | ChangeInfo.USN_REASON_CLOSE;
            ProcessChangeInfo(info);
            // A folder that appears may already hold what was written before it was watched.
            if (0 != (info.Attributes & (uint)System.IO.FileAttributes.Directory)
                && (ChangeInfo.USN_REASON_FILE_CREATE == reason || ChangeInfo.USN_REASON_RENAME_NEW_NAME == reason))
                ThreadPool.QueueUserWorkItem(state => Scan(new List<string> { fullPath }));
        }

        protected abstract object GetItem(string path, string file, ItemOp op);

        protected abstract void ProcessWatchItem(object obj);

        protected abstract void ProcessChangeInfo(ChangeInfo info);
    }
}
