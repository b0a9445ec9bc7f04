/*
 * Wraps a COM service provider and turns its QueryService results into managed objects, with
 * overloads taking GUIDs or types that all funnel into one GUID-based call.
 */
using System;
using System.Runtime.InteropServices;
using EnvDTE;
using DevExpress.ZenmeRix.Win32;
using CRInterop = Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.ZenmeRix.Shell
{
	internal class ServiceProvider
	{
		CRInterop.IServiceProvider m_Provider;
		public ServiceProvider(CRInterop.IServiceProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			this.m_Provider = provider;
		}
		public object QueryService(Guid serviceId, Guid interfaceId)
		{
			IntPtr unknown;
			// A failed HRESULT or a null pointer both yield null rather than an exception.
			if (HResult.Failed(this.m_Provider.QueryService(ref serviceId, ref interfaceId, out unknown)))
				return null;
			if (unknown == IntPtr.Zero)
				return null;
			try
			{
				return Marshal.GetObjectForIUnknown(unknown);
			}
			finally
			{
				// Releases the reference QueryService handed back once the runtime wrapper holds
				// its own, so the pointer is not leaked.
				Marshal.Release(unknown);
			}
		}
		public object QueryService(Guid id)
		{
			// Uses the one GUID as both service and interface id.
			return this.QueryService(id, id);
		}
		public object QueryService(Type serviceType, Type interfaceType)
		{
			if (serviceType == null)
				throw new ArgumentNullException("serviceType");
			if (interfaceType == null)
				throw new ArgumentNullException("interfaceType");
			return this.QueryService(serviceType.GUID, interfaceType.GUID);
		}
		public object QueryService(Type type)
		{
			return this.QueryService(type, type);
		}
	}
}
