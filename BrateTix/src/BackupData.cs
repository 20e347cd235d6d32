/*
 * Plain data holders for backup work. BackupCounts keeps a byte total and a file count, and
 * BackupCategoryCounts groups one such pair per category so two tallies can be merged with the +
 * operator. BackupItem describes one file or folder together with its destination and retry lists.
 * BackupErrorItem records a failure. None of these types has any logic beyond its default values
 * and the summing operator.
 */
using System;
using System.Collections.Generic;

namespace BrateTix
{
    #region Counters
    /// <summary>
    /// Both totals start at zero, so a new instance can be added to right away.
    /// </summary>
    public class BackupCounts
    {
        public long Bytes;
        public long Files;

        public BackupCounts()
        {
            Bytes = 0;
            Files = 0;
        }
    }

    /// <summary>
    /// Each category gets its own BackupCounts instance at construction, so changing one category
    /// never affects another.
    /// </summary>
    public class BackupCategoryCounts
    {
        public BackupCounts FileFolderCount = new BackupCounts();
        public BackupCounts DocumentCount = new BackupCounts();
        public BackupCounts MailCount = new BackupCounts();
        public BackupCounts MovieCount = new BackupCounts();
        public BackupCounts MusicCount = new BackupCounts();
        public BackupCounts PictureCount = new BackupCounts();
        public BackupCounts OtherCount = new BackupCounts();
        public BackupCounts ErrorCount = new BackupCounts();
 
        /// <summary>
        /// Returns a new object and leaves both operands unchanged; each category's Bytes and Files
        /// are summed pairwise, e.g. MailCount.Bytes of 100 and 50 give 150 in the result.
        /// </summary>
        public static BackupCategoryCounts operator +(BackupCategoryCounts x, BackupCategoryCounts y)
        {
            BackupCategoryCounts z = new BackupCategoryCounts();
            z.FileFolderCount.Bytes = x.FileFolderCount.Bytes + y.FileFolderCount.Bytes;
            z.FileFolderCount.Files = x.FileFolderCount.Files + y.FileFolderCount.Files;
            z.DocumentCount.Bytes = x.DocumentCount.Bytes + y.DocumentCount.Bytes;
            z.DocumentCount.Files = x.DocumentCount.Files + y.DocumentCount.Files;
            z.MailCount.Bytes = x.MailCount.Bytes + y.MailCount.Bytes;
            z.MailCount.Files = x.MailCount.Files + y.MailCount.Files;
            z.MovieCount.Bytes = x.MovieCount.Bytes + y.MovieCount.Bytes;
            z.MovieCount.Files = x.MovieCount.Files + y.MovieCount.Files;
            z.MusicCount.Bytes = x.MusicCount.Bytes + y.MusicCount.Bytes;
            z.MusicCount.Files = x.MusicCount.Files + y.MusicCount.Files;
            z.OtherCount.Bytes = x.OtherCount.Bytes + y.OtherCount.Bytes;
            z.OtherCount.Files = x.OtherCount.Files + y.OtherCount.Files;
            z.PictureCount.Bytes = x.PictureCount.Bytes + y.PictureCount.Bytes;
            z.PictureCount.Files = x.PictureCount.Files + y.PictureCount.Files;
            z.ErrorCount.Bytes = x.ErrorCount.Bytes + y.ErrorCount.Bytes;
            z.ErrorCount.Files = x.ErrorCount.Files + y.ErrorCount.Files;

            return z;
        }
    }
    #endregion

	/// <summary>
	/// Every string starts empty instead of null and every number starts at zero, so callers can
	/// read any field of a new item without null checks.
	/// </summary>
	[Serializable]
	public class BackupItem
	{
        public string path;
        public string name;
        public string fullPath;
        public string root;
        public long bytes;
        public long lastWriteTime;
        public bool isOpen;
        public bool isFolder;
        public uint attributes;
        public WDUtilities.ItemOp op;

        public List<string> destList;
        public List<string> retryList;

        public BackupItem()
        {
            path = string.Empty;
            name = string.Empty;
            fullPath = string.Empty;
            root = string.Empty;
            bytes = 0L;
            lastWriteTime = 0L;
            isOpen = false;
            isFolder = false;
            attributes = 0;
            // A new item defaults to opCopyIfNewer unless a caller sets op.
            op = WDUtilities.ItemOp.opCopyIfNewer;
            // Both lists are created empty here, so adding to them needs no null check.
            destList = new List<string>();
            retryList = new List<string>();
        }

	}

    public class BackupErrorItem
    {
        public string name;
        public long directoryID;
        public long bytes;
        public long failed;
        public int hresult;

        /// <summary>
        /// Every field starts empty or zero until a caller fills it in.
        /// </summary>
        public BackupErrorItem()
        {
            name = String.Empty;
            directoryID = 0;
            bytes = 0;
            failed = 0;
            hresult = 0;
        }
    }
}
