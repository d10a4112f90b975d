/*
 * Defines add and remove events for devices, each passing the affected Device in its event
 * arguments.
 */
using System;
using Contract.Common;

namespace Common.DeviceDetection
{
	public class DeviceDetection_EventArgs : EventArgs
	{
		public Device Device { get; set; }
	}

	public interface IDeviceDetection
	{
		event Action<DeviceDetection_EventArgs> DeviceAdded;
		event Action<DeviceDetection_EventArgs> DeviceRemoved;
	}
}
