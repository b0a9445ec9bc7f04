using System;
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

		/// <summary>Waits until the event is signalled or the time (ms) runs out: WAIT_OBJECT_0 or WAIT_TIMEOUT.</summary>
		public static uint WaitForSingleObject(SafeWaitHandle handle, uint milliseconds)
		{
			int timeout = milliseconds == INFINITE ? Timeout.Infinite : (int)Math.Min(milliseconds, (uint)int.MaxValue);
			return new BorrowedEvent(handle).WaitOne(timeout) ? WAIT_OBJECT_0 : WAIT_TIMEOUT;
		}
		/// <summary>Signals the event so that the threads waiting on it wake, then resets it.</summary>
		public static bool PulseEvent(SafeWaitHandle handle)
		{
			BorrowedEvent e = new BorrowedEvent(handle);
			if (!e.Set())
				return false;
			// The waiters must get to run while the event is set: a reset right away can be seen
			// before they wake.
			Thread.Sleep(50);
			return e.Reset();
		}
	}
}
