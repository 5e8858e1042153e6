/*
 * Defines exceptions for a module that fails to load, and a single process-wide stack of cleanup
 * handlers run at shutdown. ModuleLoadExceptionHandlerException adds a second exception, raised
 * while the first was being handled. It saves that exception under one key and reads it back by
 * the same key, and ToString prints both exceptions in labelled sections. ModuleUninitializer's
 * static constructor creates its only instance, which subscribes to DomainUnload and ProcessExit.
 * AddHandler pushes delegates and the unload handler calls them, both under one shared lock.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// Deserialization constructor; the base restores the standard Exception fields before
        /// subclasses read their own entries.
        /// </summary>
        protected ModuleLoadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ModuleLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ModuleLoadException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders are filled by ToString in order: runtime type, message, primary (inner)
        /// exception text, nested exception text.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        /// <summary>
        /// May be null; ToString then prints an empty nested section.
        /// </summary>
        private Exception nestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Type typeFromHandle = typeof(Exception);
            string obj = "NestedException";
            // The key must match the one GetObjectData writes, or SerializationInfo.GetValue
            // throws a SerializationException.
            NestedException = (Exception)info.GetValue(obj, typeFromHandle);
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                return nestedException;
            }
            set
            {
                nestedException = value;
            }
        }

        /// <summary>
        /// Every null part becomes an empty string. For example, message "m" with no inner or
        /// nested exception gives the type name, ": m", and two empty labelled sections.
        /// </summary>
        public override string ToString()
        {
            object[] obj;
            string newValue;
            string empty;
            if (InnerException != null)
            {
                empty = InnerException.ToString();
            }
            else
            {
                empty = string.Empty;
            }

            if (NestedException != null)
            {
                newValue = NestedException.ToString();
            }
            else
            {
                newValue = string.Empty;
            }

            // Slot 0 takes the runtime type, so subclasses print their own name.
            obj = new object[4]
            {
                GetType(),
                null,
                null,
                null
            };

            string empty2;
            if (Message != null)
            {
                empty2 = Message;
            }
            else
            {
                empty2 = string.Empty;
            }

            obj[1] = empty2;
            string empty3;
            if (empty != null)
            {
                empty3 = empty;
            }
            else
            {
                empty3 = string.Empty;
            }

            obj[2] = empty3;
            string empty4;
            if (newValue != null)
            {
                empty4 = newValue;
            }
            else
            {
                empty4 = string.Empty;
            }

            obj[3] = empty4;
            string result = string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", obj);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Stores the nested exception with declared type Exception, under the key the
        /// deserialization constructor reads.
        /// </summary>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Exception value;
            Type typeFromHandle = typeof(Exception);
            value = NestedException;
            info.AddValue("NestedException", value, typeFromHandle);
            GC.KeepAlive(this);
        }
    }

    internal class ModuleUninitializer : System.Collections.Stack
    {
        /// <summary>
        /// Shared by AddHandler and SingletonDomainUnload, so a push cannot change the stack while
        /// another thread is enumerating it.
        /// </summary>
        private static object @lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // Monitor.Enter sets lockTaken only once the lock is held, so the finally block
            // releases only a lock this thread owns.
            bool lockTaken = false;
            try
            {
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the delegate ahead of time so it can run inside a constrained execution
                // region during unload.
                RuntimeHelpers.PrepareDelegate(handler);
                // Stack order means the last handler added is called first.
                Push(handler);
                return;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(@lock);
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One handler serves both events and never pops the stack, so if both events are
            // raised, every handler runs each time.
            EventHandler eventHandler = SingletonDomainUnload;
            AppDomain.CurrentDomain.DomainUnload += eventHandler;
            AppDomain.CurrentDomain.ProcessExit += eventHandler;
        }

        [PrePrepareMethod]
        [SecurityCritical]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(@lock, ref lockTaken);
                // Enumerates from top to bottom without removing items. If a handler throws, the
                // rest are skipped, but the lock is still released.
                foreach (EventHandler item in this)
                {
                    item(source, arguments);
                }

                return;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(@lock);
            }
        }
    }
}
