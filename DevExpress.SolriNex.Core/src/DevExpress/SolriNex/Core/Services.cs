using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>Asks the IDE for a service by its service and interface GUIDs.</summary>
	public delegate object QueryServiceHandler(Guid serviceId, Guid interfaceId);

	/// <summary>The IDE's services; the add-in's start hands over the IDE's service provider.</summary>
	public sealed class Services
	{
		static QueryServiceHandler _Provider;

		private Services() { }

		public static QueryServiceHandler Provider { get { return _Provider; } set { _Provider = value; } }

		/// <summary>The IDE's service TService as TInterface; null when there is none.</summary>
		public static object GetService<TService, TInterface>()
		{
			QueryServiceHandler provider = _Provider;
			if (provider == null)
				return null;
			return provider(typeof(TService).GUID, typeof(TInterface).GUID);
		}
	}
}
