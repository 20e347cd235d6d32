using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
namespace MIVIRIO
{
	#region ManifestManager (abstract) ---------------------------------------------------
	/// <summary>
	/// Base class that keeps one open manifest database per volume root and
	/// serializes access to each of them. Derived classes supply the way a
	/// manifest store is opened through OpenConnection.
	/// </summary>
	public abstract class ManifestManager : IDisposable
	{
		protected Dictionary<string, ManifestDB> _manifests;

		#region Constructors
		
		/// <summary>
		/// Constructor.  Instantiates the collection of manifest store handles
		/// and registers the case insensitive collation with SQLite.
		/// </summary>
		protected ManifestManager()
		{
			_manifests = new Dictionary<string, ManifestDB>();

			// Registered before any store is opened, so every connection has the collation.
			SQLiteFunction.RegisterFunction(typeof(SQLiteCaseInsensitiveCollation));
			
		}

		#endregion Constructors

		#region Cleanup
		void Cleanup()
		{
			// Close any dangling manifests
			CloseManifests();
		}

		/// <summary>
		/// Closes every manifest currently held, locking each one while it is closed.
		/// </summary>
		void CloseManifests()
		{
			EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "ManifestManager", "Begin !ManifestManager");
			if (null != _manifests)
			{
				// Values are copied under the dictionary lock and each manifest is locked
				// afterwards, so the dictionary lock is never held while waiting on a manifest.
				List<ManifestDB> manifestsCopy = null;
				lock (_manifests)
				{
					manifestsCopy = new List<ManifestDB>();
					manifestsCopy.AddRange(_manifests.Values);
				}

				if (null != manifestsCopy)
				{
					foreach (ManifestDB manifest in manifestsCopy)
					{
						lock (manifest)
						{
							manifest.Close();
						}
					}
				}
			}
			EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "ManifestManager", "End !ManifestManager");
		}
		
		#endregion Cleanup
        public void CommitAll()
        {
            EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "ManifestManager", "Begin CommitAll()");
            if (null != _manifests)
            {
                List<ManifestDB> manifestsCopy = null;
                lock (_manifests)
                {
                    manifestsCopy = new List<ManifestDB>();
                    manifestsCopy.AddRange(_manifests.Values);
                }

                if (null != manifestsCopy)
                {
                    int numManifests = manifestsCopy.Count;
                    for (int i = 0; i < numManifests; i++)
                    {
                        ManifestDB manifest = manifestsCopy[i];
                        // Each commit waits for any thread holding that manifest through Lock;
                        // monitors are reentrant, so a thread already holding one does not
                        // deadlock here.
                        Monitor.Enter(manifest);
                        try
                        {
                            manifest.CommitTransaction();
                        }
                        finally
                        {
                            Monitor.Exit(manifest);
                        }
                    }
                }
            }
            EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "ManifestManager", "End CommitAll()");
        }
		/// <summary>
		/// Determines whether a manifest with the specified name is currently held.
		/// </summary>
		/// <param name="name">The manifest name.</param>
		/// <returns><c>true</c> if a manifest with the specified name is held; otherwise, <c>false</c>.</returns>
		///
		public bool ContainsKey(string name)
		{
			bool isOpen = false;

			if (null != _manifests)
			{
				lock (_manifests)
				{
					isOpen = _manifests.ContainsKey(name);
				}
			}

			return (isOpen);
		}

		/// <summary>
		/// Acquire a lock (Enter) on the specified manifest to prevent more than one
		/// thread from accessing the manifest at the same time.    Call this prior to
		/// making any calls against the manifest.   Expected usage:
		///
		///    ManifestDB manifest = NativeStorageIntf.Singleton.Lock("C:\\");
		///    try
		///    {
		///        // Make calls against open ManifestDB object.. i.e. AddDirectory, etc...
		///    }
		///    finally
		///    {
		///        NativeStorageIntf.Singleton.Unlock(manifest);
		///    }
		/// </summary>
		/// <param name="name">Effectively, this is the "root path"</param>
		/// <returns>Locked manifest handle</returns>
		///
		public ManifestDB Lock(string name)
		{
			ManifestDB manifest = null;

            // The name is reduced to its root with Path.GetPathRoot, so every path on one volume
            // shares one manifest; if PathAsVolume yields "C:\\Data\\x", the key is "C:\\".
            string volumeKey = Path.GetPathRoot(VolumeInfo.PathAsVolume(name));
            if (null != _manifests)
            {
                lock (_manifests)
                {
                    // Checking and adding under the dictionary lock means only one thread opens a
                    // volume's store; Dictionary.Add would throw on a second key.
                    if (!_manifests.ContainsKey(volumeKey))
                    {
                        // attempt to open existing manifest store
                        //
                        ManifestDB newStore = OpenConnection(volumeKey);
                        _manifests.Add(volumeKey, newStore);

                    }

                    manifest = _manifests[volumeKey];
                }
            }

            if (null != manifest)
            {
                // The per-manifest monitor is taken after the dictionary lock is released, so a
                // thread waiting on one volume does not block lookups for other volumes.
                Monitor.Enter(manifest);
                // Open runs on every Lock, so a manifest closed earlier but still held in the
                // dictionary is reopened here. If it fails the monitor is released, since the
                // caller gets no manifest to Unlock.
                try
                {
                    manifest.Open();
                }
                catch
                {
                    Monitor.Exit(manifest);
                    throw;
                }
            }

			return (manifest);
		}

		/// <summary>
		/// Release the lock on the specified manifest.
		/// </summary>
		///
		public void Unlock(ManifestDB manifest)
		{
			if (null != manifest)
			{
				// Monitor.Exit must run on the thread that called Lock, or it throws
				// SynchronizationLockException.
				Monitor.Exit(manifest);
			}
		}
        public void Close(string name)
        {
            EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "ManifestManager", "Begin Close");

            ManifestDB manifest = null;

            lock (_manifests)
            {
                // The name is matched exactly as given, so pass the volume root key that Lock
                // built. The entry stays in the dictionary after closing.
                if (_manifests.ContainsKey(name))
                {
                    manifest = _manifests[name];
                }
            }
            if (null != manifest)
            {
                Monitor.Enter(manifest);
                try
                {
                    manifest.Close();
                }
                finally
                {
                    Monitor.Exit(manifest);
                }
            }
            EventLogger.Singleton.LogInformation(DebugTraceSwitches.appSwitchLogMiscellaneous, "ManifestManager", "End Close");
        }

		/// <summary>
		/// Called under the dictionary lock with the volume root key, at most once per key.
		/// </summary>
		protected abstract ManifestDB OpenConnection(string name);
        #region IDisposable Members

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // clean up all managed resource here
                CloseManifests();
            }
            else
            {
                // clean up all managed resources first
                CloseManifests();
            }
        }

        /// <summary>
        /// Dispose of resources that are held, used by IDisposable interface to
        /// clean deterministically garbage collection by object owners.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // no finalization is needed once disposed explicitly
            GC.SuppressFinalize(this);
        }
        #endregion
	}
	#endregion ManifestManager (abstract) ------------------------------------------------
}// end namespace MIVIRIO
