// Stand-in for the application's feature manager (IFeatureManager): the features that the host
// gives each device, by device handle.
using System;
using System.Collections.Generic;
using Common.Internal;
using Contract.Common;

namespace Host
{
	public class DeviceFeatures : IFeatureManager
	{
		private readonly Dictionary<long, List<Guid>> _features = new Dictionary<long, List<Guid>>();

		public void Give(Device device, params Guid[] features)
		{
			_features[device.Handle] = new List<Guid>(features);
		}

		public bool HasFeature(Device device, Guid feature)
		{
			List<Guid> features;
			return _features.TryGetValue(device.Handle, out features) && features.Contains(feature);
		}
	}
}
