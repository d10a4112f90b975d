// Stand-in for the application's storage paths (IUtility): everything a device stores lies
// under <root>/<Product_ID>; the default files lie in the defaults folder.
using System.IO;
using Common.Internal;
using Contract.Common;

namespace Host
{
	public class FolderUtility : IUtility
	{
		private readonly string _root;
		private readonly string _defaults;

		public FolderUtility(string root, string defaults)
		{
			_root = root;
			_defaults = defaults;
		}

		public string GetDefaultFilePath<T>(T item) where T : DeviceItem
		{
			return Path.Combine(_defaults, typeof(T).Name + ".json");
		}

		public string GetFeatureStoragePath<T>(T item, string profileId) where T : DeviceItem
		{
			return Path.Combine(GetDeviceStoragePath(item.Device), profileId, typeof(T).Name);
		}

		public string GetDeviceStoragePath(Device device)
		{
			return Path.Combine(_root, device.Product_ID.ToString());
		}

		public string GetCalibrationsFilePath(Device device)
		{
			return Path.Combine(GetDeviceStoragePath(device), "Calibrations");
		}
	}
}
