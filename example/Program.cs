/*
 * Builds a SimpleInjector container from host services and two resolver packages, then runs a
 * brightness-region job and a calibration job once each and prints each result. The tests call
 * Compose too, so its registrations are what they exercise. Before calling the resolvers, each job
 * sets the state they read, such as the active profile and group, the sign-in flag, device
 * features and connected devices.
 */
using System;
using System.IO;
using System.Linq;
using Common.Configurator;
using Common.DeviceDetection;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.PhilipsHue;
using Common.PixartSensorCalibrationDataLib;
using Common.ProfileLib;
using Common.Storage;
using Common.Storage.Basic;
using Contract.Central;
using Contract.Common;
using Contract.LedBrightnessRegionLib;
using Contract.SensorCalibrationLib;
using Host;
using Resolver.Storage.LedBrightnessPhilipsHueLib;
using Resolver.Storage.SensorCalibrationV2_PixartLib;
using SimpleInjector;

namespace Example
{
	/// <summary>
	/// The host's part: registers the stand-ins, loads both packages, then runs each job once.
	/// </summary>
	public class Program
	{
		#region Composition

		/// <summary>
		/// Host services go in as fixed instances before the packages, which build their services
		/// from them; storage is the root for device data, and defaults is the folder for default
		/// files.
		/// </summary>
		public static Container Compose(string storage, string defaults)
		{
			Container container = new Container();
			ConsoleLogger logger = new ConsoleLogger();
			JsonStore store = new JsonStore();
			// Registered under both device interfaces, so the events and the list share one set of
			// devices; callers cast back to it to add and remove devices.
			UsbDevices devices = new UsbDevices();

			container.RegisterInstance<ITextLogger>(logger);
			container.RegisterInstance<IServerWriter>(store);
			container.RegisterInstance<ILocalWriter>(store);
			container.RegisterInstance<IUtility>(new FolderUtility(storage, defaults));
			container.Collection.Register<IDataProfileResolver>(new IDataProfileResolver[] { new ActiveProfile() });
			container.RegisterInstance<IPhilipsHueManager>(new HueBridge());
			container.RegisterInstance<IApplicationNotication>(new Notifications(logger));
			container.RegisterInstance<IDeviceDetection>(devices);
			container.RegisterInstance<IThreadSafeList<ConnectedDevice>>(devices);
			container.RegisterInstance<IAccounts>(new SignIn());
			container.RegisterInstance<IFeatureManager>(new DeviceFeatures());
			container.RegisterInstance<IConfiguratorManager>(new ConfiguratorManager());

			new LedBrightnessPhilipsHueDataResolverPackage().RegisterServices(container);
			new SensorCalibrationV2ResolverPackage_Pixart().RegisterServices(container);
			// Verify throws if any registration cannot be built, so a package that needs an
			// unregistered service fails here rather than during a job.
			container.Verify();
			return container;
		}

		#endregion

		public static void Main(string[] args)
		{
			// Without an argument a fixed temp folder is used, so repeated runs see files left by
			// earlier ones.
			string storage = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ResolverStorage");
			Container container = Compose(storage, Path.Combine(AppContext.BaseDirectory, "Defaults"));

			RunLed(container);
			RunCalibration(container);
			Console.WriteLine("Stored under {0}", storage);
		}

		#region Jobs

		private static void RunLed(Container container)
		{
			// The profile and the group must be set first: the tests show Add, Get, Set and Delete
			// all failing while the group is null.
			container.GetAllInstances<IDataProfileResolver>().First().Set(new Profile { ProfileId = Guid.NewGuid(), Name = "Gaming" });
			((HueBridge)container.GetInstance<IPhilipsHueManager>()).ActiveGroup = "Living room";
			IDataFeatureResolver<LedBrightnessRegion> led = container.GetAllInstances<IDataFeatureResolver<LedBrightnessRegion>>().First();

			LedBrightnessRegion region = new LedBrightnessRegion
			{
				Device = new Device { Product_ID = 769 },
				Profile = new Profile(),
				Feature = new Feature { Name = "LedBrightness" },
				RegionId = 1
			};
			// With nothing stored, the tests expect true, brightness 100 and state 1, or the
			// values from a default file.
			Console.WriteLine("LED Get: {0}, brightness {1}, state {2}", led.Get(ref region), region.Brightness, region.State);
			region.Brightness = 40;
			Console.WriteLine("LED Set brightness 40: {0}", led.Set(region));
			Console.WriteLine("LED Get: {0}, brightness {1}", led.Get(ref region), region.Brightness);
			// After Delete, Get falls back to 100; DeleteAll removes the device's whole folder, as
			// the tests check for product 769.
			Console.WriteLine("LED Delete: {0}", led.Delete(region));
			Console.WriteLine("LED DeleteAll: {0}", container.GetInstance<IPhilipsHueStorage>().DeleteAll());
		}

		private static void RunCalibration(Container container)
		{
			UsbDevices devices = (UsbDevices)container.GetInstance<IDeviceDetection>();
			// The tests show both interfaces resolving to one object, so adjustments change what
			// calibrations.Get returns.
			IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration> calibrations =
				container.GetAllInstances<IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>>().First();
			IDataSensorCalibrationV2Resolver_Pixart<PixartCalibrationData, PixartCalibration> adjustments =
				container.GetAllInstances<IDataSensorCalibrationV2Resolver_Pixart<PixartCalibrationData, PixartCalibration>>().First();

			// Sign-in and the feature grant come before Add: per the tests, a device added while
			// signed in with this feature gets a default calibration, and one added while signed
			// out gets none.
			Device mouse = new Device { Product_ID = 1234, Handle = 1 };
			((SignIn)container.GetInstance<IAccounts>()).LoggedIn = true;
			((DeviceFeatures)container.GetInstance<IFeatureManager>()).Give(mouse, SensorCalibrationV2._id);
			devices.Add(mouse);

			SensorCalibrationV2 calibration = new SensorCalibrationV2 { Device = mouse };
			Console.WriteLine("Calibration Get: {0}, mode {1}", calibrations.Get(ref calibration), calibration.AdjustmentMode);
			calibration.AdjustmentMode = AdjustmentMode.Pro;
			Console.WriteLine("Calibration Set Pro: {0}", calibrations.Set(calibration));
			Console.WriteLine("Calibration SetStandardAdjustment: {0}", adjustments.SetStandardAdjustment(mouse, new StandardAdjustment()));
			devices.Remove(mouse);
			calibration = new SensorCalibrationV2 { Device = mouse };
			// The tests expect Get to fail after removal, so this prints False.
			Console.WriteLine("Calibration Get after removal: {0}", calibrations.Get(ref calibration));
		}

		#endregion
	}
}
