/*
 * Keeps a process-wide stack of EventHandler callbacks and runs them when the current AppDomain
 * unloads or the process exits. The static constructor creates the shared lock and then the single
 * ModuleUninitializer instance, whose constructor hooks both events to SingletonDomainUnload.
 * AddHandler pushes callbacks and SingletonDomainUnload replays them, both holding that same lock.
 * A serializable exception type sits alongside.
 */
using System;
using System.Security;
using System.Collections;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace CrtImplementationDetails {
	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception {
		/// <summary>
		/// Deserialization constructor, which lets the [Serializable] exception be rebuilt from
		/// SerializationInfo.
		/// </summary>
		protected OpenMPWithMultipleAppdomainsException(
			System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context) 
			: base(info, context)
		{
		}
		public OpenMPWithMultipleAppdomainsException() {
		}
	}

	/// <summary>
	/// Stack enumeration is last-in first-out, so handlers run in reverse of the order they were
	/// added.
	/// </summary>
	internal class ModuleUninitializer : Stack {
		private static Object _lock;
		internal static ModuleUninitializer _ModuleUninitializer;
		
		[System.Security.SecuritySafeCritical]
		internal void AddHandler(EventHandler handler) {
			bool taken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try {
				RuntimeHelpers.PrepareConstrainedRegions();
				// The ref flag records whether the lock was really taken, so the finally block
				// releases it only in that case.
				Monitor.Enter(_lock, ref taken);
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally {
				if (taken)
					Monitor.Exit(_lock);
			}
		}

		[SecurityCritical]
		static ModuleUninitializer() {
			_lock = new Object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer() {
			EventHandler handler = new EventHandler(SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}
		

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(Object source, EventArgs arguments) {
			bool taken = false; 
			RuntimeHelpers.PrepareConstrainedRegions(); 
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(_lock, ref taken);
				foreach (EventHandler handler in this)
					handler(source, arguments);
			}
			finally
			{
				if (taken)
					Monitor.Exit(_lock);
			} 
		}

	}

}
