/*
 * Runs registered cleanup handlers when the application domain unloads or the process exits. The
 * static constructor creates a single instance, and that instance subscribes SingletonDomainUnload
 * to both events. AddHandler pushes handlers onto the inherited Stack under a shared lock, and the
 * unload handler walks the stack under the same lock, so handlers run last-registered first.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails;

internal class ModuleUninitializer : Stack
{
    /// <summary>
    /// Shared by AddHandler and SingletonDomainUnload, so a push cannot interleave with the
    /// enumeration; enumerating a Stack while it changes throws InvalidOperationException.
    /// </summary>
    private static object @lock;

    internal static ModuleUninitializer _ModuleUninitializer;

    [SecuritySafeCritical]
    internal void AddHandler(EventHandler handler)
    {
        bool lockTaken = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            Monitor.Enter(@lock, ref lockTaken);
            // PrepareDelegate compiles the handler ahead of time, so it can run inside the
            // constrained region during unload.
            RuntimeHelpers.PrepareDelegate(handler);
            Push(handler);
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(@lock);
            }
        }
    }

    [SecurityCritical]
    static ModuleUninitializer()
    {
        @lock = new object();
        _ModuleUninitializer = new ModuleUninitializer();
    }

    [SecuritySafeCritical]
    private ModuleUninitializer()
    {
        EventHandler eventHandler = SingletonDomainUnload;
        AppDomain.CurrentDomain.DomainUnload += eventHandler;
        AppDomain.CurrentDomain.ProcessExit += eventHandler;
    }

    [SecurityCritical]
    [PrePrepareMethod]
    private void SingletonDomainUnload(object source, EventArgs arguments)
    {
        bool lockTaken = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            RuntimeHelpers.PrepareConstrainedRegions();
            Monitor.Enter(@lock, ref lockTaken);
            IEnumerator enumerator = GetEnumerator();
            try
            {
                // Handlers are not popped, so each raised event invokes every handler registered
                // so far.
                while (enumerator.MoveNext())
                {
                    ((EventHandler)enumerator.Current)(source, arguments);
                }
            }
            finally
            {
                IEnumerator enumerator2 = enumerator;
                if (enumerator2 is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(@lock);
            }
        }
    }
}
