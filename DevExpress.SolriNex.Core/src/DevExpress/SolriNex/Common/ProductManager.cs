/*
 * Builds and caches the list of installed products: ZenmeRix itself first, then one entry per
 * registry subkey of the Products key whose "ID" value is an int. Products builds the list on its
 * first read, and IsInstalled searches it in order.
 */
using System;
using System.Collections;
using Microsoft.Win32;

namespace DevExpress.SolriNex.Common
{
	public sealed class ProductIds
	{
		private ProductIds() { }
		public const int ZenmeRix = 1;
	}

	/// <summary>An installed product of the family.</summary>
	public class ZenmeRixProduct
	{
		int _ID;
		string _Name;

		public ZenmeRixProduct(int id, string name)
		{
			_ID = id;
			_Name = name;
		}
		public int ID { get { return _ID; } }
		public string Name { get { return _Name; } }
	}

	/// <summary>Lists the installed products: ZenmeRix itself, plus one per subkey of
	/// HKLM\&lt;RegistryRoot&gt;\Products that holds a DWORD "ID" (the installers write them).
	/// It only lists; it grants nothing.</summary>
	public sealed class ProductManager
	{
		static ZenmeRixProduct[] _Products;

		private ProductManager() { }

		public static void Initialize()
		{
			ArrayList products = new ArrayList();
			products.Add(new ZenmeRixProduct(ProductIds.ZenmeRix, "ZenmeRix"));
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ZenmeRixPaths.GetInstance().RegistryRoot + "\\Products"))
			{
				// With no Products key the list holds only ZenmeRix.
				if (key != null)
					foreach (string name in key.GetSubKeyNames())
						using (RegistryKey productKey = key.OpenSubKey(name))
						{
							object id = productKey == null ? null : productKey.GetValue("ID");
							// Only integer (DWORD) values count, and a subkey reusing ZenmeRix's
							// id is skipped so that id is listed once; the subkey's name becomes
							// the product name.
							if (id is int && (int)id != ProductIds.ZenmeRix)
								products.Add(new ZenmeRixProduct((int)id, name));
						}
			}
			_Products = (ZenmeRixProduct[])products.ToArray(typeof(ZenmeRixProduct));
		}
		public static ZenmeRixProduct[] Products
		{
			get
			{
				// Calling Initialize again rebuilds the cached list.
				if (_Products == null)
					Initialize();
				return _Products;
			}
		}
		public static bool IsInstalled(int productID)
		{
			foreach (ZenmeRixProduct product in Products)
				if (product.ID == productID)
					return true;
			return false;
		}
	}
}
