/*
 * Turns file-system change records into backup tasks for BackupController.Singleton.
 * ProcessChangeInfo classifies each record as a backup (create or rename-to), a delete (delete or
 * rename-from) or a modify (data or basic-info change). Backups and modifies go through Match,
 * which keeps them only when the rules return at least one destination. Deletes are queued with no
 * rule check. The GetItem override builds items from the backup manifest for the path's root, and
 * ProcessWatchItem sends those items through the same destination check before queuing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using BrateTix;
using WDEngine;
using WDUtilities;

public class BackupFileWatch : FileWatch
{
    #region Overrides

    /// <summary>
    /// Reuses the manifest's existing record so its stored state carries over, changing only op.
    /// When the path no longer exists on disk, it tries a file record and then a directory record.
    /// </summary>
    protected override object GetItem(string path, string file, ItemOp op)
    {
        BackupItem item = null;
        BackupManifest manifest = null;
        string cleanPath = MIVIRIO.Path.Combine(path, file);

        try
        {
            string root = MIVIRIO.Path.GetPathRoot(path);

            // The manifest stays locked for the whole lookup, and the finally block unlocks it on
            // every early return.
            manifest = BackupManifestManager.Singleton.Lock(root);

            if (MIVIRIO.Directory.Exists(cleanPath))
            {
                item = manifest.GetDirectory(cleanPath);
                if (null != item)
                {
                    item.op = op;
                    return item;
                }

                return GetNewItem(path, file, op, true);
            }
            else if (MIVIRIO.File.Exists(cleanPath))
            {
                item = manifest.GetFile(cleanPath);
                if (null != item)
                {
                    item.op = op;
                    return item;
                }

                return GetNewItem(path, file, op, false);
            }
            else
            {
                item = manifest.GetFile(cleanPath);
                if (null == item)
                    item = manifest.GetDirectory(cleanPath);
                if (null != item)
                {
                    item.op = op;
                    return item;
                }
            }
        }
        finally
        {
            BackupManifestManager.Singleton.Unlock(manifest);
        }

        // Reached only when the path is gone from disk and the manifest has no record of it, so
        // the item is marked as a file because its type can no longer be checked.
        return GetNewItem(path, file, op, false);
    }

    #endregion

    #region Protected Methods

    protected BackupItem GetItem(ChangeInfo info, ItemOp op, List<string> destinations)
    {
        BackupItem item = new BackupItem();

        // For a directory, name is empty and path holds the full directory path, so fullPath
        // equals that path. For a file, path is the parent and name is the file.
        if (0 != (info.Attributes & (uint)System.IO.FileAttributes.Directory))
        {
            item.name = string.Empty;
            item.path = MIVIRIO.Path.Combine(info.Path, info.File);
        }
        else
        {
            item.name = info.File;
            item.path = info.Path;
        }

        item.fullPath = MIVIRIO.Path.Combine(item.path, item.name);
        item.root = MIVIRIO.Path.GetPathRoot(item.path);
        item.attributes = info.Attributes;
        // isOpen is true when the top bit of Reason is clear, so a Reason of 0x80000002 gives
        // false and 0x00000002 gives true.
        item.isOpen = (0 == (info.Reason & 0x80000000u));
        item.isFolder = (0 != (info.Attributes & (uint)System.IO.FileAttributes.Directory));
        item.op = op;
        item.destList = destinations;

        MIVIRIO.FileAttributes attributes = new MIVIRIO.FileAttributes();
        // The size is read from disk when the item is built.
        MIVIRIO.FAttributes.GetAttributes(item.fullPath, ref attributes);
        item.bytes = (long)attributes.Size;

        return item;
    }

    /// <summary>
    /// Builds an item without touching the disk, so bytes, destList and isOpen keep their defaults.
    /// </summary>
    protected BackupItem GetNewItem(string path, string file, ItemOp op, [MarshalAs(UnmanagedType.U1)] bool isFolder)
    {
        BackupItem item = new BackupItem();

        item.path = path;
        item.name = file;
        item.fullPath = MIVIRIO.Path.Combine(item.path, item.name);
        item.root = MIVIRIO.Path.GetPathRoot(item.path);
        item.attributes = isFolder ? (uint)System.IO.FileAttributes.Directory : 0;
        item.op = op;
        item.isFolder = isFolder;

        return item;
    }
    
   /// <summary>
   /// The Directory attribute bit chooses folder or file matching. Callers treat a null or empty
   /// result as no rule applying.
   /// </summary>
   protected List<string> GetDestinations(string path, string file, uint attributes)
   {
        List<string> destinations = null;

        if (0 != (attributes & (uint)System.IO.FileAttributes.Directory))
        {
            destinations = _rules.MatchFolder(path, attributes);
        }
        else
        {
            destinations = _rules.MatchFile(path, file, attributes);
        }

        return destinations;
   }

    #endregion

    #region FileWatch Overrides

    protected override void ProcessWatchItem(object obj)
    {
        List<string> destinations = null;

        if (null == obj)
            return;

        BackupItem item = obj as BackupItem;

        try
        {
            // Deletes skip the rule check, so removals reach the controller even though the path
            // can no longer be matched on disk.
            if (ItemOp.Delete == item.op)
            {
                BackupController.Singleton.EnqueueTask(item);
                return;
            }

            // Destinations are worked out again here, and items with no match are dropped without
            // a log entry.
            destinations = GetDestinations(item.path, item.name, item.attributes);
        
            if (null != destinations && 0 != destinations.Count)
            {
                item.destList = destinations;

                BackupController.Singleton.EnqueueTask(item);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged rather than rethrown, so one failing item does not stop later
            // ones.
            MIVIRIO.EventLogger.Singleton.LogError("BackupFileWatch::ProcessWatchItem", string.Format("{0} - {1}", item.fullPath, ex.ToString()));
        }
    }

    protected override void ProcessChangeInfo(ChangeInfo info)
    {
        BackupItem item = null;
        ItemOp op = ItemOp.Backup;

        if (null == info)
            return;

        try
        {
            // The order of the checks decides records carrying several flags: a record with both
            // FileCreate and FileDelete is handled as a backup.
            if (info.FileCreate || info.RenameNewName)
            {
                item = Match(info, op);
            }
            else if (info.FileDelete || info.RenameOldName)
            {
                op = ItemOp.Delete;
                // The delete item is built only from the record's path and attributes, since the
                // path may already be gone.
                item = GetNewItem(info.Path, info.File, op, 0 != (info.Attributes & (uint)System.IO.FileAttributes.Directory));
            }
            else if (info.DataOverwrite || info.DataExtend || info.DataTruncation || info.BasicInfoChange)
            {
                op = ItemOp.Modify;
                item = Match(info, op);
            }

            // A record that fits no branch, or that has no destinations, leaves item null and is
            // not queued.
            if (null != item)
            {
                BackupController.Singleton.EnqueueTask(item);
            }
        }
        catch (Exception ex)
        {
            MIVIRIO.EventLogger.Singleton.LogError("BackupFileWatch::ProcessChangeInfo", 
                string.Format("{0}\r\n{1}{2}, reason: {3}", ex.ToString(), info.Path, info.File, info.Reason));
        }

    }

    #endregion

    /// <summary>
    /// Returns null for null info, for no destinations, or after logging any exception.
    /// </summary>
    protected BackupItem Match(ChangeInfo info, ItemOp op)
    {
        BackupItem item = null;

        if (null == info)
            return null;

        try
        {
            List<string> destinations = GetDestinations(info.Path, info.File, info.Attributes);

            if (null != destinations && 0 != destinations.Count)
            {
                item = GetItem(info, op, destinations);
            }
        }
        catch (Exception ex)
        {
            MIVIRIO.EventLogger.Singleton.LogError("BackupFileWatch::Match", string.Format("{0} - {1}", MIVIRIO.Path.Combine(info.Path, info.File), ex.ToString()));
        }

        return item;
    }

    public BackupFileWatch()
        : base()
    {
        Initialize();
    }
}
