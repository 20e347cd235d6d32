/*
 * Lets .NET delegates receive events from a COM connection point. Each add_ method creates a sink
 * helper, advises it on the connection point and stores the returned cookie in it. The matching
 * remove_ method finds the helper by its delegate and unadvises it with that cookie. The
 * connection point is looked up on the first add, from a container held only through a weak
 * reference. All three event kinds share one helper list and one connection point, and every add
 * and remove locks on the instance.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace TorvaRa
{
    /// <summary>
    /// _IBackupEvents_EventProvider connects to the _IBackupEvents_ connection
    /// point of a COM connection point container, so that .NET delegates can
    /// be advised on the events it raises.
    /// </summary>
    internal sealed class _IBackupEvents_EventProvider : _IBackupEvents_Event,IDisposable
    {
        // Connection point container
        private WeakReference m_wkConnectionPointContainer;

        /// <summary>
        /// Holds one sink helper per added handler, each with its cookie and one delegate; null
        /// before the first add and again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Null means not yet looked up or already released; each add method tests it to decide
        /// whether Init must run first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Finds the _IBackupEvents_ connection point and creates the list of sink helpers.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            // The interface ID that tells the container which connection point to return.
            Guid tmpIID = new Guid(0x3b78e91e, 0xb8bc, 0x41e4, 0xb0, 0xd0,
                0x4, 0x21, 0x7e, 0xa9, 0xab, 0x28);

            // The container is read through the weak reference only when Init runs, so the
            // provider itself does not keep it alive.
            IConnectionPointContainer connectionPointContainer =
                (IConnectionPointContainer)m_wkConnectionPointContainer.Target;

            connectionPointContainer.FindConnectionPoint(ref tmpIID,
                out tmpConnectionPoint);

            m_ConnectionPoint = tmpConnectionPoint;

            // Init runs only while m_ConnectionPoint is null, which is also when the list is
            // missing or was reset, so a fresh empty list is right here.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_BackupFile(_IBackupEvents_BackupFileEventHandler h)
        {
            lock (this)
            {
                _IBackupEvents_SinkHelper tmpSinkHelper;

                // Lazy lookup, which also runs again after the last handler was removed and the
                // connection point released.
                if(m_ConnectionPoint == null)
                    Init();

                tmpSinkHelper = new _IBackupEvents_SinkHelper();
                int cookie = 0;

                // Every add advises a separate sink, so adding the same delegate twice yields two
                // helpers with two cookies, and each remove drops only one of them.
                m_ConnectionPoint.Advise(tmpSinkHelper, out cookie);
                tmpSinkHelper.m_dwCookie = cookie;

                // Only this event's delegate field is set, so only remove_BackupFile, which tests
                // that field, can find this helper.
                tmpSinkHelper.m_BackupFileDelegate = h;

                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            // lock
        }

        public void remove_BackupFile(_IBackupEvents_BackupFileEventHandler h)
        {
            lock (this)
            {
                // With no list, either nothing was added or everything was removed, and the call
                // does nothing; an unknown handler is likewise ignored.
                if(m_aEventSinkHelpers != null)
                {
                    // The count is taken before any removal and later serves as the last-helper
                    // test.
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if(0 < cnt)
                    {
                        do
                        {
                            _IBackupEvents_SinkHelper tmpSinkHelper = (_IBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                            // Delegate Equals compares target and method, so a new delegate built
                            // over the same method and object still matches.
                            if (tmpSinkHelper.m_BackupFileDelegate != null &&
                                tmpSinkHelper.m_BackupFileDelegate.Equals(h))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                                // Because cnt is the count before RemoveAt, cnt of 1 means the
                                // list is now empty: with one handler added, removing it releases
                                // the connection point and nulls both fields, so the next add
                                // calls Init.
                                if (cnt <= 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                // Stops at the first match, so only one registration is undone per
                                // call.
                                break;
                            }
                            index++;
                        }
                        while (index < cnt);
                    }
                }
            }
            // lock
        }

        /// <summary>
        /// Same steps as add_BackupFile, but the helper carries the BackupFolder delegate.
        /// </summary>
        public void add_BackupFolder(_IBackupEvents_BackupFolderEventHandler h)
        {
            lock (this)
            {
                _IBackupEvents_SinkHelper tmpSinkHelper;

                if(m_ConnectionPoint == null)
                    Init();

                tmpSinkHelper = new _IBackupEvents_SinkHelper();
                int cookie = 0;

                m_ConnectionPoint.Advise(tmpSinkHelper, out cookie);
                tmpSinkHelper.m_dwCookie = cookie;

                tmpSinkHelper.m_BackupFolderDelegate = h;

                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            // lock
        }

        /// <summary>
        /// Same search and release as remove_BackupFile, matching on the BackupFolder field.
        /// </summary>
        public void remove_BackupFolder(_IBackupEvents_BackupFolderEventHandler h)
        {
            lock (this)
            {
                if(m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if(0 < cnt)
                    {
                        do
                        {
                            _IBackupEvents_SinkHelper tmpSinkHelper = (_IBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if (tmpSinkHelper.m_BackupFolderDelegate != null &&
                                tmpSinkHelper.m_BackupFolderDelegate.Equals(h))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                                if (cnt <= 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < cnt);
                    }
                }
            }
            // lock
        }

        /// <summary>
        /// Same steps as add_BackupFile, but the helper carries the StopAllBackups delegate.
        /// </summary>
        public void add_StopAllBackups(_IBackupEvents_StopAllBackupsEventHandler h)
        {
            lock (this)
            {
                _IBackupEvents_SinkHelper tmpSinkHelper;

                if(m_ConnectionPoint == null)
                    Init();

                tmpSinkHelper = new _IBackupEvents_SinkHelper();
                int cookie = 0;

                m_ConnectionPoint.Advise(tmpSinkHelper, out cookie);
                tmpSinkHelper.m_dwCookie = cookie;

                tmpSinkHelper.m_StopAllBackupsDelegate = h;

                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            // lock
        }

        /// <summary>
        /// Same search and release as remove_BackupFile, matching on the StopAllBackups field.
        /// </summary>
        public void remove_StopAllBackups(_IBackupEvents_StopAllBackupsEventHandler h)
        {
            lock (this)
            {
                if(m_aEventSinkHelpers != null)
                {
                    int cnt = m_aEventSinkHelpers.Count;
                    int index = 0;
                    if(0 < cnt)
                    {
                        do
                        {
                            _IBackupEvents_SinkHelper tmpSinkHelper = (_IBackupEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if (tmpSinkHelper.m_StopAllBackupsDelegate != null &&
                                tmpSinkHelper.m_StopAllBackupsDelegate.Equals(h))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                                if (cnt <= 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < cnt);
                    }
                }
            }
            // lock
        }

        public _IBackupEvents_EventProvider(Object connectionPointContainer)
        {
            // The cast throws InvalidCastException for an object that is not a connection point
            // container; no connection point is looked up until the first add.
            m_wkConnectionPointContainer =
                new WeakReference(
                (IConnectionPointContainer)connectionPointContainer, false);
        }

        public void Dispose()
        {
            // Finalize cannot be called directly from C#, so it is invoked through reflection, and
            // SuppressFinalize then keeps the garbage collector from running it again.
            typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }

    }
    // class _IBackupEvents_EventProvider
}
