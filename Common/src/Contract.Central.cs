/*
 * Wraps a Device as one entry of a connected-device list.
 */
using Contract.Common;

namespace Contract.Central
{
	public class ConnectedDevice
	{
		public Device Device { get; set; }
	}
}
