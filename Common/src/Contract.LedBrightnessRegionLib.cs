/*
 * Holds one device region's brightness and state, plus the profile and feature it belongs to.
 */
using Contract.Common;

namespace Contract.LedBrightnessRegionLib
{
	public class LedBrightnessRegion : DeviceItem
	{
		public Profile Profile { get; set; }
		public Feature Feature { get; set; }
		public int Brightness { get; set; }
		public int State { get; set; }
		public int RegionId { get; set; }
	}
}
