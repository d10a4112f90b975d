// Stand-in for the USB device detection (IDeviceDetection) and its connected-device list
// (IThreadSafeList<ConnectedDevice>): the host adds and removes the devices.
using System;
using System.Collections.Generic;
using Common.DeviceDetection;
using Common.Internal;
using Contract.Central;
using Contract.Common;

namespace Host
{
	public class UsbDevices : IDeviceDetection, IThreadSafeList<ConnectedDevice>
	{
		private readonly List<ConnectedDevice> _devices = new List<ConnectedDevice>();

		public event Action<DeviceDetection_EventArgs> DeviceAdded;
		public event Action<DeviceDetection_EventArgs> DeviceRemoved;

		public List<ConnectedDevice> List
		{
			get
			{
				lock (_devices)
				{
					return new List<ConnectedDevice>(_devices);
				}
			}
		}

		public void Add(Device device)
		{
			lock (_devices)
			{
				_devices.Add(new ConnectedDevice { Device = device });
			}
			DeviceAdded?.Invoke(new DeviceDetection_EventArgs { Device = device });
		}

		public void Remove(Device device)
		{
			lock (_devices)
			{
				_devices.RemoveAll(connected => connected.Device.Handle == device.Handle);
			}
			DeviceRemoved?.Invoke(new DeviceDetection_EventArgs { Device = device });
		}
	}
}
