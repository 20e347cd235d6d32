using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BrateTix;
using WDUtilities;

/// <summary>
/// Carries out backup items in order on one worker thread: Backup and Modify copy the file (or
/// make the folder) into each destination folder, opCopyIfNewer only when the file is newer
/// than the source volume's manifest records; Delete removes what the manifest recorded. Each
/// outcome is recorded in the manifest, and the manifests are committed when the queue runs empty.
/// </summary>
public class BackupController
{
    protected static BackupController _instance;
    private static readonly object _instanceLock = new object();
    protected readonly Queue<BackupItem> _queue = new Queue<BackupItem>();
    protected readonly BackupRulesManager _rules = new BackupRulesManager();

    protected BackupController()
    {
        Thread worker = new Thread(Run);
        worker.IsBackground = true;
        worker.Start();
    }

    public static BackupController Singleton
    {
        get
        {
            lock (_instanceLock)
            {
                if (null == _instance)
                    _instance = new BackupController();
                return _instance;
            }
        }
    }

    public void EnqueueTask(BackupItem item)
    {
        lock (_queue)
        {
            _queue.Enqueue(item);
            Monitor.Pulse(_queue);
        }
    }

    private void Run()
    {
        while (true)
        {
            BackupItem item;
            lock (_queue)
            {
                while (0 == _queue.Count)
                    Monitor.Wait(_queue);
                item = _queue.Dequeue();
            }
            try
            {
                Process(item);
                // What was recorded is on disk once the queue runs empty.
                if (0 == Count)
                    BackupManifestManager.Singleton.CommitAll();
            }
            catch (Exception ex)
            {
                MIVIRIO.EventLogger.Singleton.LogError("BackupController::Process", String.Format("{0} - {1}", item.fullPath, ex));
            }
        }
    }

    private int Count
    {
        get
        {
            lock (_queue)
            {
                return _queue.Count;
            }
        }
    }

    protected void Process(BackupItem item)
    {
        List<string> destinations = item.destList;
        if (ItemOp.Delete == item.op && (null == destinations || 0 == destinations.Count))
            destinations = item.isFolder ? _rules.MatchFolder(item.fullPath, item.attributes) : _rules.MatchFile(item.path, item.name, item.attributes);

        BackupManifest manifest = BackupManifestManager.Singleton.Lock(item.path);
        try
        {
            if (ItemOp.Delete == item.op)
            {
                foreach (string destination in destinations)
                {
                    manifest.ClearFileRetryForDestination(item, destination);
                    manifest.ClearFileFolderTallyForDestination(item, destination);
                }
                if (-1 != manifest.GetDirectoryID(item.fullPath))
                    manifest.DeleteDirectory(item.fullPath);
                else
                    manifest.DeleteFile(item.fullPath);
                return;
            }

            foreach (string destination in destinations)
            {
                if (item.isFolder)
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(destination, MIVIRIO.Path.GetFileName(item.fullPath.TrimEnd(System.IO.Path.DirectorySeparatorChar))));
                    continue;
                }
                FileInfo source = new FileInfo(item.fullPath);
                if (!source.Exists)
                    continue;
                item.bytes = source.Length;
                item.lastWriteTime = source.LastWriteTimeUtc.ToFileTimeUtc();
                if (ItemOp.opCopyIfNewer == item.op && manifest.IsFileInfoRecordedForDestination(item, destination)
                    && manifest.GetFileModifiedDateTimeForDestination(item, destination, 0) >= item.lastWriteTime)
                    continue;
                try
                {
                    System.IO.Directory.CreateDirectory(destination);
                    System.IO.File.Copy(item.fullPath, System.IO.Path.Combine(destination, item.name), true);
                }
                catch (Exception ex)
                {
                    manifest.SetFileErrorForDestination(item, destination, ex);
                    continue;
                }
                manifest.SetFileInfoForDestination(item, destination);
                manifest.ClearFileRetryForDestination(item, destination);
            }
        }
        finally
        {
            BackupManifestManager.Singleton.Unlock(manifest);
        }
    }
}
