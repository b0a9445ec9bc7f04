using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using System.Threading;
using DevExpress.ZenmeRix.Diagnostics.Loader;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.ZenmeRix.Loader {
	internal class SystemEventThread {
		
		private string  _SystemEventName    = null;
		private System.Threading.EventWaitHandle _Event  = null; 
		private System.Threading.Thread _Thread             = null;
		private System.ComponentModel.ISynchronizeInvoke _SynchronizingObject;
		private uint _TimeOutInterval       = 0;
		private bool _EnableRaisingEvents   = true;

		public SystemEventThread(string sysEventName )
		{
			if(sysEventName == null || sysEventName == "" )
			{
				throw new System.InvalidOperationException("System event name is not specified.");
			}
			this._SystemEventName = sysEventName;					
			// Default wait slice of 100 ms between checks of the event.
			this._TimeOutInterval = 100;
		}

		public SystemEventThread(string sysEventName, uint timeOutInterval )
			: this(sysEventName)
		{
			this._TimeOutInterval = timeOutInterval;			
		}




		public string SystemEventName
		{
			get{ return this._SystemEventName; }
		}

		public uint TimeOutInterval
		{
			get{ return this._TimeOutInterval; }
		}

		public System.ComponentModel.ISynchronizeInvoke SynchronizingObject
		{
			get{ return this._SynchronizingObject; }
			set{ this._SynchronizingObject = value; }
		}
		
		
		public System.Threading.EventWaitHandle GetSysEvent()
		{
			System.Threading.EventWaitHandle e = null;
			try
			{
				// Opens the named event if it exists, else creates a manual-reset one,
				// non-signalled at start.
				e = System.Threading.EventWaitHandle.OpenExisting(this._SystemEventName);
			}
			catch
			{
				e = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, _SystemEventName);
			}			
			return e;
		}


		public void Start()
		{
			this._Thread = new System.Threading.Thread(new ThreadStart( MainThreadMetod));
			this._Thread.Start();
		}

		/// <summary>
		/// Останавливает работу программной нитки 
		/// </summary>
		public void Stop()
		{
			this._EnableRaisingEvents = false;
			// Aborting the thread is what ends the endless wait loop; the flag only stops handlers
			// running in between.
			this._Thread.Abort(); 
			if( this._Event != null )
			{
				this._Event.Close();
			}
			this._Thread  = null;
			this._Event   = null;
		}

		public void PulseEvent()
		{
			System.Threading.EventWaitHandle eve = GetSysEvent();
			// Pulsing releases any thread waiting at that moment and then leaves the event reset,
			// so a watcher between waits misses it.
			DevExpress.SolriNex.Win32.NativeMethods.PulseEvent( eve.SafeWaitHandle );

			eve.Close();				
		}




		private event EventHandler _EventHanler = null;

		public event EventHandler Event
		{
			add{ this._EventHanler +=  value;}
			remove{ this._EventHanler -=  value;}
		}

		
		
		
		/// <summary>
		/// механизм работы: делает запрос объекта - если объект найден то делаем запрос с таймаутом		
		/// нитка может быть остановлена вызовом функции  Stop()
		/// </summary>
		private void MainThreadMetod()
		{
			//делаем запрос объекта
			this._Event = GetSysEvent();

			while(true)
			{
				//делаем запрос с таймаутом
				if(DevExpress.SolriNex.Win32.NativeMethods.WaitForSingleObject(this._Event.SafeWaitHandle, this._TimeOutInterval ) == 0 )
				{
					if(this._EnableRaisingEvents)
					{
						HandledEvent();
					}
				}
			}
		}


		private void HandledEvent()
		{
			if(this._EventHanler == null ) return;
			
			//если объект ыналичиваем синхронезирующий объект и для него будет вызван метод InvokeRequired == true
			//то вызываем методом BeginInvoke в контексте синхронезирующего объекта обработчик
			//иначе вызываем обработчик						
			if(this._SynchronizingObject != null && this._SynchronizingObject.InvokeRequired )
			{				
				// Runs the handlers asynchronously on the owner's thread, with this instance as sender.
				this._SynchronizingObject.BeginInvoke(this._EventHanler, new object[]{ this, EventArgs.Empty} );
			}
			else
			{
				this._EventHanler( this, EventArgs.Empty ); 
			}
		}

		public bool EnableRaisingEvents
		{
			get{ return this._EnableRaisingEvents; }
			set{ this._EnableRaisingEvents = value; }
		}

	}
}
