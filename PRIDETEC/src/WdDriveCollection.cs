/*
 * Keeps one shared, sorted, observable list of drives and reconciles it with fresh scans from a
 * COM drive manager. Each scan builds a new set on the calling thread from the directly attached
 * drives and, outside drive-tool mode, the network drives. That set is then merged into Available
 * on the dispatcher's thread. The merge removes vanished drives, inserts new ones at their sorted
 * position and reloads drives whose volumes changed. Partition and share loading runs on
 * thread-pool tasks, and both snapshotting and merging lock Available itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using WDUtilities;
using System.Configuration;

namespace PRIDETEC
{
    public sealed class WdDriveCollection
    {
        private static SortableObservableCollection<WdDrive> _workingSet;
        /// <summary>
        /// Created on first access. The same instance is the lock object used below, so replacing
        /// it would split the locking.
        /// </summary>
        public static SortableObservableCollection<WdDrive> Available
        {
            get
            {
                if (_workingSet == null)
                {
                    _workingSet = new SortableObservableCollection<WdDrive>();
                }
                return _workingSet;
            }
        }

        /// <summary>
        /// Reloads partitions or shares for every listed drive without rescanning, passing null for
        /// the callback. The list is copied under the lock, so the tasks work from a fixed
        /// snapshot.
        /// </summary>
        public static void RefreshPratitions(Dispatcher dispatcher)
        {
            lock (Available)
            {
                List<WdDrive> currentDrives = new List<WdDrive>(Available);
                foreach (WdDrive drive in currentDrives)
                {
                    // Copying the loop variable lets each task capture its own drive.
                    WdDrive temp = drive;                
                    Task.Factory.StartNew(() => 
                    { 
                        actionGetPartitionsOrShares(temp, dispatcher, null);
                    }, TaskCreationOptions.PreferFairness);
                }
            }
        }     

        /// <summary>
        /// While this is true, the merge neither replaces a drive's underlying object nor reloads
        /// its partitions, even when its volume GUIDs differ.
        /// </summary>
        public static bool IsDriveErasing { get; set; }

        /// <summary>
        /// Enumerates the network drive collection. A drive whose wrapper constructor throws is
        /// skipped, so the remaining drives are still listed.
        /// </summary>
        private static void GetNASDrives(AlraRia.IDriveManager DriveManager, SortableObservableCollection<WdDrive> currentSet)
        {   
            AlraRia.NASDrives drives = DriveManager.NASDrives;
            if (null != drives)
            {
                System.Collections.IEnumerator driveList = drives.GetEnumerator();
                if (null != driveList)
                {
                    while (driveList.MoveNext())
                    {
                        AlraRia.NASDrive MyDrive = driveList.Current as AlraRia.NASDrive;
                        if (null != MyDrive)
                        {
                            WdDrive d = null;
                            try
                            {
                                d = new WdDrive(MyDrive);
                                currentSet.Add(d);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

        }

        private static List<string> _SupportedPIDs;
        private static List<string> SupportedPIDs
        {
            get
            {
                if (_SupportedPIDs == null)
                {
                    _SupportedPIDs = new List<string>();

                    // A setting of " A | B||" becomes the list A, B, because empty entries are
                    // dropped and each entry is trimmed. A missing or blank setting leaves the
                    // list empty. Once built, the list is cached and not rebuilt.
                    string temp = ConfigurationManager.AppSettings["SupportedPIDs"];
                    if (!String.IsNullOrWhiteSpace(temp))
                    {
                        string[] pids = temp.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string pid in pids)
                        {
                            _SupportedPIDs.Add(pid.Trim());                         
                        }
                    }
                    
                }
                return _SupportedPIDs;
            }
        }

        /// <summary>
        /// Wraps each attached drive. In drive-tool mode only drives whose PID is in SupportedPIDs
        /// are kept, so an empty setting admits none.
        /// </summary>
        internal static void GetDASDrives(AlraRia.IDriveManager DriveManager, SortableObservableCollection<WdDrive> currentSet, bool isWDDriveTool = false)
        {            
            AlraRia.ApolloDrives drives = DriveManager.Drives;
            if (null != drives)
            {
                System.Collections.IEnumerator driveList = drives.GetEnumerator();
                if (null != driveList)
                {
                    while (driveList.MoveNext())
                    {
                        AlraRia.ApolloDrive MyDrive = driveList.Current as AlraRia.ApolloDrive;
                        if (null != MyDrive)
                        {
                            WdDrive d = null;
                            try
                            {
                                d = new WdDrive(MyDrive);
                                // The PID check runs after construction, so an unsupported drive
                                // is still wrapped before it is dropped.
                                if (!isWDDriveTool || SupportedPIDs.Contains(d.PID))
                                {
                                    currentSet.Add(d);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        public static void Refresh(Dispatcher dispatcher, bool isWDDriveTool = false)
        {            
            Refresh(dispatcher, null, isWDDriveTool);
        }

        public static void Refresh(Dispatcher dispatcher, Action<string> upgrade, bool isWDDriveTool = false)
        {
            // Creates the drive manager from its class ID and scans on the calling thread. Only
            // the merge is queued to the dispatcher, asynchronously at Background priority, so
            // this method returns before Available changes.
            AlraRia.IDriveManager DriveManager = (AlraRia.DriveManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2E3EA04A-5ECA-47C0-9CD1-AEFDF7BEFC20")));
            if (null != DriveManager)
            {
                SortableObservableCollection<WdDrive> currentSet = new SortableObservableCollection<WdDrive>();
                GetDASDrives(DriveManager, currentSet, isWDDriveTool);
                if (!isWDDriveTool)
                {   
                    GetNASDrives(DriveManager, currentSet);
                }
                // The upgrade callback is handed on to every partition or share load that the
                // merge starts.
                dispatcher.BeginInvoke(actionCombineSets, System.Windows.Threading.DispatcherPriority.Background, dispatcher, currentSet, upgrade);
            }
        }

        public static void InitAvailable(Dispatcher dispatcher, bool isWDDriveTool = false)
        {
            // Performs the same scan as Refresh, but Invoke waits for the merge, so Available is
            // populated when this returns.
            AlraRia.IDriveManager DriveManager = (AlraRia.DriveManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2E3EA04A-5ECA-47C0-9CD1-AEFDF7BEFC20")));
            if (null != DriveManager)
            {
                SortableObservableCollection<WdDrive> currentSet = new SortableObservableCollection<WdDrive>();
                GetDASDrives(DriveManager, currentSet, isWDDriveTool);
                if (!isWDDriveTool)
                {
                    GetNASDrives(DriveManager, currentSet);
                }
                dispatcher.Invoke(actionCombineSets, System.Windows.Threading.DispatcherPriority.Background, dispatcher, currentSet, null);
            }
        }

        public static void Clear(Dispatcher dispatcher)
        {
            // Merging an empty set removes every listed drive and adds none.
            SortableObservableCollection<WdDrive> currentSet = new SortableObservableCollection<WdDrive>();
            dispatcher.Invoke(actionCombineSets, System.Windows.Threading.DispatcherPriority.Background, dispatcher, currentSet, null);
        }

        // Define a Generic System.Delegate
        private delegate void CombineDelegate(Dispatcher dispatcher, SortableObservableCollection<WdDrive> currentSet);
        
        //Instantiate delegate to Action<T> using the Lambda Expression.
        static Action<WdDrive, Dispatcher, Action<string>> actionGetPartitionsOrShares = (x, y, u) =>
        {
            // Network drives load shares and then alerts, and other drives load partitions.
            // Exceptions are caught and written to the console so a failed load does not fault its
            // task.
            try
            {                
                if (x.IsNAS)
                {
                    x.GetShares(y, u);
                    x.GetAlerts();                    
                }
                else
                {
                    x.GetPartitions(y, u);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        };

        //Instantiate delegate to Action<T> using the Lambda Expression.
        static Action<Dispatcher, SortableObservableCollection<WdDrive>, Action<string>> actionCombineSets = (x, y, u) =>
        {
            lock (Available)
            {
                // Removal runs first and uses WdDrive equality: any listed drive equal to none in
                // the new set is dropped.
                List<WdDrive> drivesToRemove = new List<WdDrive>(Available.Except(y)); 
                foreach (WdDrive driveToRemove in drivesToRemove)
                {
                    Available.Remove(driveToRemove);
                }

                List<WdDrive> drivesToAdd = new List<WdDrive>(y.Except(Available)); 
                foreach (WdDrive driveToAdd in drivesToAdd)
                {
                    // This relies on Available staying sorted by the ordering BinarySearch uses. A
                    // negative result is the complement of the insertion index. For example, with
                    // A and C listed, inserting B returns -2, and ~(-2) = 1 places B between them.
                    // A non-negative result means an equal drive is already listed, so nothing is
                    // inserted or loaded.
                    int idx = Available.BinarySearch(driveToAdd);                    
                    if (idx < 0)
                    {
                        Available.Insert(~idx, driveToAdd);
                        WdDrive temp = driveToAdd;
                        // Each newly listed drive loads its partitions or shares in the
                        // background.
                        Task.Factory.StartNew(() => 
                        { 
                            actionGetPartitionsOrShares(temp, x, u);
                        }, TaskCreationOptions.PreferFairness);
                    }
                }

                
                // A directly attached drive that is still listed but has different volume GUIDs
                // receives the fresh drive object and a partition reload. The existing list item
                // keeps its place.
                foreach (WdDrive foundDrive in y)
                {
                    if (!foundDrive.IsNAS)
                    {
                        int idx = Available.BinarySearch(foundDrive);
                        if (idx >= 0)
                        {
                            WdDrive temp = Available[idx];
                            // Skipped while an erase is in progress.
                            if (!temp.IsNAS && !IsDriveErasing)
                            {
                                if (!temp.IsEqualVolumeGUIDs(foundDrive))
                                {
                                    //update the underlying ApolloDrive object as a universe of partitions accessible is changed
                                    temp.ApolloDrive = foundDrive.ApolloDrive;

                                    Task.Factory.StartNew(() => 
                                    { 
                                        actionGetPartitionsOrShares(temp, x, u);
                                    }, TaskCreationOptions.PreferFairness);
                                }
                            }
                        }
                    }                    
                }
            }
        };


    }
}
