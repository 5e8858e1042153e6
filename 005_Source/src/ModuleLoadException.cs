/*
 * Defines the exceptions used when a C++ module fails to load, and a stack of handlers that run
 * when the application domain unloads or the process exits. ModuleLoadExceptionHandlerException
 * keeps two failures: the primary one as InnerException and a later one as NestedException. It
 * serializes the nested one under its own key and prints both in separate marked blocks.
 * ModuleUninitializer is one shared instance that hooks its own callback to DomainUnload and
 * ProcessExit when it is built. AddHandler pushes handlers under a static lock, and the callback
 * runs them under the same lock.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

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
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private Exception _nestedException;

		public Exception NestedException
		{
			get
			{
				return _nestedException;
			}
			set
			{
				_nestedException = value;
			}
		}

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads back the value GetObjectData stored under "NestedException"; the key and type
			// must match what was written there.
			_nestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
			GC.KeepAlive(this);
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			this.NestedException = nestedException;
		}

		public override string ToString()
		{
			// Null parts render as empty text so both blocks still appear; with no nested
			// exception, the nested block is empty between its markers.
			string result = ((InnerException != null) ? InnerException.ToString() : string.Empty);
			string text = ((NestedException != null) ? NestedException.ToString() : string.Empty);
			// Same layout as formatString: type name and message, then the primary block, then the
			// nested block.
			string text2 = $"\n{GetType()}: {((Message != null) ? Message : string.Empty)}\n--- Start of primary exception ---\n{((result != null) ? result : string.Empty)}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{((text != null) ? text : string.Empty)}\n--- End of nested exception ---\n";
			GC.KeepAlive(this);
			return text2;
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			Exception value = NestedException;
			info.AddValue("NestedException", value, typeof(Exception));
			GC.KeepAlive(this);
		}
	}
	internal class ModuleUninitializer : Stack
	{
		/// <summary>
		/// Shared by AddHandler and SingletonDomainUnload, so no handler can be pushed while the
		/// stack is being run.
		/// </summary>
		private static object @lock = new object();

		/// <summary>
		/// Built during static initialization, so the constructor hooks the unload events once per
		/// domain.
		/// </summary>
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			// Calling PrepareConstrainedRegions before the try makes the finally a constrained
			// region, so the lock release is prepared ahead of time.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				// The ref flag lets the finally release the lock only if Enter actually took it.
				Monitor.Enter(@lock, ref lockTaken);
				// Prepares the handler's code now, so it can run during unload without further
				// preparation.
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
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// One delegate serves both events, so the stack is run when either event fires.
			EventHandler value = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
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
				// Stack enumerates from the most recent push, so handlers run last-registered
				// first; a throwing handler skips the rest, and the lock is still released.
				IEnumerator enumerator = GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					if (enumerator is IDisposable disposable)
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
}
