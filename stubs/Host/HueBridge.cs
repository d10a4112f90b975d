// Stand-in for the Philips Hue bridge (IPhilipsHueManager): the active light group is the one
// that the host sets, null until then.
using Common.PhilipsHue;

namespace Host
{
	public class HueBridge : IPhilipsHueManager
	{
		public string ActiveGroup { get; set; }

		public string GetActiveGroup()
		{
			return ActiveGroup;
		}
	}
}
