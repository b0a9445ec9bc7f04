using System;
using System.Collections;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace DevExpress.SolriNex.Win32
{
	/// <summary>
	/// The kernel32 event calls, written in managed code: kernel32 is absent under Mono on Linux.
	/// The handle stays owned by the caller's EventWaitHandle; the wrappers here never close it.
	/// </summary>
	public sealed class NativeMethods
	{
		private NativeMethods() { }

		public const uint WAIT_OBJECT_0 = 0;
		public const uint WAIT_TIMEOUT = 0x102;
		public const uint INFINITE = 0xFFFFFFFF;

		sealed class BorrowedEvent : EventWaitHandle
		{
			public BorrowedEvent(SafeWaitHandle handle)
				: base(false, EventResetMode.ManualReset)
			{
				SafeWaitHandle own = SafeWaitHandle;
				SafeWaitHandle = handle;
				own.Dispose();
			}
		}

		// A pulse wakes the threads waiting at that moment, once: the event stays set until they
		// have woken, and threads that come to wait meanwhile wait for the reset. Named events are
		// shared within this process only (under Mono), where one event has one handle value.
		sealed class PulseState
		{
			public int Waiting;
			public bool Pulsing;
		}
		static readonly Hashtable _States = new Hashtable();

		static PulseState GetState(SafeWaitHandle handle)
		{
			IntPtr key = handle.DangerousGetHandle();
			PulseState state = (PulseState)_States[key];
			if (state == null)
			{
				state = new PulseState();
				_States[key] = state;
			}
			return state;
		}

		/// <summary>Waits until the event is signalled or the time (ms) runs out: WAIT_OBJECT_0 or WAIT_TIMEOUT.</summary>
		public static uint WaitForSingleObject(SafeWaitHandle handle, uint milliseconds)
		{
			int timeout = milliseconds == INFINITE ? Timeout.Infinite : (int)Math.Min(milliseconds, (uint)int.MaxValue);
			PulseState state;
			lock (_States)
			{
				state = GetState(handle);
				while (state.Pulsing)
					Monitor.Wait(_States);
				state.Waiting++;
			}
			try
			{
				return new BorrowedEvent(handle).WaitOne(timeout) ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
			}
			finally
			{
				lock (_States)
				{
					state.Waiting--;
					Monitor.PulseAll(_States);
				}
			}
		}
		/// <summary>Sets the event until the threads waiting on it have woken, then resets it.</summary>
		public static bool PulseEvent(SafeWaitHandle handle)
		{
			BorrowedEvent e = new BorrowedEvent(handle);
			PulseState state;
			lock (_States)
			{
				state = GetState(handle);
				state.Pulsing = true;
			}
			try
			{
				if (!e.Set())
					return false;
				DateTime end = DateTime.Now.AddSeconds(1);
				lock (_States)
					while (state.Waiting > 0 && DateTime.Now < end)
						Monitor.Wait(_States, 50);
				return e.Reset();
			}
			finally
			{
				lock (_States)
				{
					state.Pulsing = false;
					Monitor.PulseAll(_States);
				}
			}
		}
	}
}
