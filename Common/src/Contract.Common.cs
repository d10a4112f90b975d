using System;

namespace Contract.Common
{
	public class Device
	{
		public uint Product_ID { get; set; }
		public uint Edition_ID { get; set; }
		public long Handle { get; set; }
		public string Tag { get; set; } = string.Empty;
	}

	/// <summary>
	/// Base of the stored items: the storage paths are found through the item's device.
	/// </summary>
	public class DeviceItem
	{
		public Device Device { get; set; }
	}

	public class Profile
	{
		public Guid ProfileId { get; set; }
		public string Name { get; set; } = string.Empty;
		public Device Device { get; set; }
	}

	public class Feature
	{
		public string Name { get; set; }
	}

	public interface IApplicationNotication
	{
		void Notify(string message);
	}
}
