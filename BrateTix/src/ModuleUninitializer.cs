/*
 * Keeps one process-wide stack of cleanup handlers and runs them when the application domain
 * unloads or the process exits. The static constructor creates the single instance, whose private
 * constructor subscribes it to both events. AddHandler pushes handlers under a shared static lock.
 * SingletonDomainUnload takes the same lock and invokes the stored handlers from the top of the
 * stack down, so the most recently added handler runs first.
 */
using System;
using System.Collections;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;

namespace BrateTix
{
    class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // The lock is taken inside an empty try's finally block after preparing a constrained
            // region, so an asynchronous thread abort cannot land between acquiring the monitor
            // and setting lockTaken.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
            }

            try
            {
                // The handler is prepared here so it is ready to run later, during unload or exit.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(ModuleUninitializer.@lock);
            }
        }

        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            lock (ModuleUninitializer.@lock)
            {
                // Stack enumeration starts at the top, so handlers run in the reverse of the order
                // they were added.
                foreach (EventHandler body in this)
                    body(source, arguments);    
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        internal static ModuleUninitializer _ModuleUninitializer;

        private static object @lock = new object();
    }
}
