/*
 * Exercises the calibration resolvers from a composed container. Connect sets the shared sign-in
 * flag and the device's features before adding the device, because the resolver acts on the add.
 * Cached asks the resolver for its item, while Stored reads the calibrations file straight from
 * the server writer, so the tests can compare the two.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.DeviceDetection;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.PixartSensorCalibrationDataLib;
using Common.Storage.Basic;
using Contract.Common;
using Contract.SensorCalibrationLib;
using Example;
using Host;
using Resolver.Storage.SensorCalibrationV2_PixartLib;
using SimpleInjector;
using Xunit;

namespace Tests
{
	public class SensorCalibrationTests : HostTest
	{
		/// <summary>
		/// A further feature Guid: in the last test, a device given it besides
		/// SensorCalibrationV2._id gets its calibration written to storage, and a device without it
		/// does not.
		/// </summary>
		private static readonly Guid WRITE_BACK = Guid.Parse("C40A158D-464F-49B8-98ED-DD3BA574A2A3");

		/// <summary>
		/// The handles differ because UsbDevices removes by Handle and DeviceFeatures keys by
		/// Handle, while storage folders follow Product_ID.
		/// </summary>
		private readonly Device _mouse = new Device { Product_ID = 1234, Handle = 1 };
		private readonly Device _other = new Device { Product_ID = 1235, Handle = 2 };

		#region Helpers

		private IDataSensorCalibrationV2Resolver_Pixart<PixartCalibrationData, PixartCalibration> Adjustments
		{
			get { return _container.GetAllInstances<IDataSensorCalibrationV2Resolver_Pixart<PixartCalibrationData, PixartCalibration>>().Single(); }
		}

		private static IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration> Calibrations(Container container)
		{
			return container.GetAllInstances<IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>>().Single();
		}

		/// <summary>
		/// Give replaces the device's whole feature list, so passing no features leaves the device
		/// with none; LoggedIn is a single flag shared by all devices.
		/// </summary>
		private static void Connect(Container container, Device device, bool signedIn, params Guid[] features)
		{
			((SignIn)container.GetInstance<IAccounts>()).LoggedIn = signedIn;
			((DeviceFeatures)container.GetInstance<IFeatureManager>()).Give(device, features);
			((UsbDevices)container.GetInstance<IDeviceDetection>()).Add(device);
		}

		/// <summary>
		/// The cached calibration of the device, null when the resolver has none.
		/// </summary>
		private static SensorCalibrationV2 Cached(Container container, Device device)
		{
			SensorCalibrationV2 item = new SensorCalibrationV2 { Device = device };
			return Calibrations(container).Get(ref item) ? item : null;
		}

		private string CalibrationsPath(Device device)
		{
			return _container.GetInstance<IUtility>().GetCalibrationsFilePath(device);
		}

		private SensorCalibrationV2 Stored(Device device)
		{
			// The item starts as null, so a missing file yields null.
			SensorCalibrationV2 item = null;
			_container.GetInstance<IServerWriter>().Read(CalibrationsPath(device), CalibrationV2Info_Pixart.SENSORCAL_PIXART, ref item);
			return item;
		}

		#endregion

		[Fact]
		public void PackageRegistersOneInstanceForBothInterfaces()
		{
			Assert.Same(Calibrations(_container), Adjustments);
		}

		[Fact]
		public void DeviceAddedWhileSignedInGetsDefaultCalibration()
		{
			// The mouse's stored calibration file is made unreadable first, yet the mouse still
			// ends up with a Standard calibration.
			Directory.CreateDirectory(CalibrationsPath(_mouse));
			File.WriteAllText(Path.Combine(CalibrationsPath(_mouse), CalibrationV2Info_Pixart.SENSORCAL_PIXART + ".json"), "{");
			Connect(_container, _mouse, true, PixartCalibration._id);
			// This second Connect signs out, so _other, added while signed out, gets no
			// calibration despite the feature; the mouse was loaded before that.
			Connect(_container, _other, false, SensorCalibrationV2._id);

			Assert.Equal(AdjustmentMode.Standard, Cached(_container, _mouse).AdjustmentMode);
			Assert.Null(Cached(_container, _other));
		}

		[Fact]
		public void SetIsStoredAndLoadedByTheNextStart()
		{
			Connect(_container, _mouse, true, SensorCalibrationV2._id);
			Assert.True(Calibrations(_container).Set(new SensorCalibrationV2 { Device = _mouse, State = 2, AdjustmentMode = AdjustmentMode.Pro }));

			// A second container on the same root reads back State 2 and Pro when the device is
			// added there, so Set persists the item.
			Container next = Program.Compose(_storage, DEFAULTS);
			Connect(next, _mouse, true, SensorCalibrationV2._id);
			SensorCalibrationV2 loaded = Cached(next, _mouse);
			Assert.Equal((2, AdjustmentMode.Pro), (loaded.State, loaded.AdjustmentMode));
		}

		[Fact]
		public void AdjustmentCallsChangeCachedCalibrationAndStoreIt()
		{
			Connect(_container, _mouse, true, SensorCalibrationV2._id);

			// Each setter succeeds even with null values, and both the resolver's item and the
			// stored file show all three changes.
			Assert.True(Adjustments.SetAdjustmentMode(_mouse, AdjustmentMode.Pro));
			Assert.True(Adjustments.SetStandardAdjustment(_mouse, null));
			Assert.True(Adjustments.SetProAdjustment(_mouse, null));
			foreach (SensorCalibrationV2 calibration in new[] { Cached(_container, _mouse), Stored(_mouse) })
			{
				Assert.Equal(AdjustmentMode.Pro, calibration.AdjustmentMode);
				Assert.Null(calibration.StandardAdjustment);
				Assert.Null(calibration.ProAdjustment);
			}
		}

		[Fact]
		public void RemovedDeviceHasNoCalibration()
		{
			Connect(_container, _mouse, true, SensorCalibrationV2._id);
			((UsbDevices)_container.GetInstance<IDeviceDetection>()).Remove(_mouse);

			// After Remove the resolver has no item for the device.
			Assert.Null(Cached(_container, _mouse));
		}

		[Fact]
		public void CallsDuringDeviceAddsAndRemovalsOnAnotherThreadDoNotThrow()
		{
			UsbDevices devices = (UsbDevices)_container.GetInstance<IDeviceDetection>();
			Connect(_container, _mouse, true, SensorCalibrationV2._id);
			// One task unplugs and replugs the mouse 1000 times while this thread reads and sets;
			// Wait rethrows any exception from the task, so the test fails only if something
			// throws.
			Task plugging = Task.Run(() =>
			{
				for (int i = 0; i < 1000; i++)
				{
					devices.Remove(_mouse);
					devices.Add(_mouse);
				}
			});
			while (!plugging.IsCompleted)
			{
				Cached(_container, _mouse);
				Adjustments.SetAdjustmentMode(_mouse, AdjustmentMode.Pro);
			}
			plugging.Wait();
		}

		[Fact]
		public void PreloadingUserSettingsLoadsEachConnectedDevice()
		{
			Connect(_container, _mouse, false, SensorCalibrationV2._id);
			Connect(_container, _other, false, SensorCalibrationV2._id);

			((SignIn)_container.GetInstance<IAccounts>()).PreLoadUserSettings(default(UserSettingsChangedEnum));
			// Preload loads every connected device even though the flag is still signed out.
			Assert.NotNull(Cached(_container, _mouse));
			Assert.NotNull(Cached(_container, _other));
		}

		[Fact]
		public void LoadingRulesAndCallsForDevicesWithoutCalibration()
		{
			Device plain = new Device { Product_ID = 1236, Handle = 3 };
			Connect(_container, plain, true);
			Connect(_container, _mouse, true, SensorCalibrationV2._id);
			Connect(_container, _other, true, SensorCalibrationV2._id, WRITE_BACK);
			// plain has no feature and gets nothing, and nothing is stored for the mouse; only
			// _other, which also has WRITE_BACK, gets a stored file.
			Assert.Null(Cached(_container, plain));
			Assert.Null(Stored(_mouse));
			Assert.NotNull(Stored(_other));

			// After a Pro calibration is written to _other's file and preload is raised, the
			// resolver still reports Standard.
			_container.GetInstance<IServerWriter>().Write(CalibrationsPath(_other), CalibrationV2Info_Pixart.SENSORCAL_PIXART,
				new SensorCalibrationV2 { AdjustmentMode = AdjustmentMode.Pro });
			((SignIn)_container.GetInstance<IAccounts>()).PreLoadUserSettings(default(UserSettingsChangedEnum));
			Assert.Equal(AdjustmentMode.Standard, Cached(_container, _other).AdjustmentMode);

			// Every write call fails for a device that lacks the calibration feature.
			Assert.False(Calibrations(_container).Set(new SensorCalibrationV2 { Device = plain }));
			Assert.False(Adjustments.SetAdjustmentMode(plain, AdjustmentMode.Pro));
			Assert.False(Adjustments.SetStandardAdjustment(plain, new StandardAdjustment()));
			Assert.False(Adjustments.SetProAdjustment(plain, new ProAdjustment()));
		}
	}
}
