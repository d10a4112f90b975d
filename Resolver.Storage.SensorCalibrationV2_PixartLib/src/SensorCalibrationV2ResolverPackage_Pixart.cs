/*
 * Registers one singleton calibration resolver with the SimpleInjector container so that it is
 * available under two collection interfaces.
 */
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using Common.Internal;
using Common.PixartSensorCalibrationDataLib;

namespace Resolver.Storage.SensorCalibrationV2_PixartLib
{
	public class SensorCalibrationV2ResolverPackage_Pixart: IPackage
	{
		public void RegisterServices(Container container)
		{
			Registration registrationSensorCalibrationResolverV2_Pixart = Lifestyle.Singleton.CreateRegistration(typeof(SensorCalibrationV2Resolver_Pixart), container);

			// Both collections are given the same registration, so each one resolves to the same
			// single instance and shares its cache.
			container.AppendToCollection(typeof(IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>), registrationSensorCalibrationResolverV2_Pixart);
			container.AppendToCollection(typeof(IDataSensorCalibrationV2Resolver_Pixart<PixartCalibrationData, PixartCalibration>), registrationSensorCalibrationResolverV2_Pixart);
		}
	}
}
