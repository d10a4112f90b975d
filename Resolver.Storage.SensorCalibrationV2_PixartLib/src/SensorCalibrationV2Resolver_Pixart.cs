/*
 * Keeps an in-memory cache of sensor calibration settings for each device handle. The cache is
 * filled from server storage, or from a local default file, when a device appears or user settings
 * are about to load, and an entry is dropped when its device is removed. The constructor
 * subscribes to the account and device-detection events that drive this. Callers read the cache
 * with Get and change it through Set or the three adjustment setters; each of these updates the
 * entry and then writes the whole calibration to that device's server path. Get and the setters
 * return false for a device that has no cache entry.
 */
using System;
using Common.Internal;
using Common.SensorCalibrationLib;
using Contract.SensorCalibrationLib;
using System.Collections.Generic;
using Common.Storage;
using Common.DeviceDetection;
using Contract.Common;
using System.Collections.Concurrent;
using Common.IxtelinCentral.Accounts;
using Common.Configurator;
using Contract.Central;
using Common.Storage.Basic;
using System.Reflection;
using System.Diagnostics;
using Common.PixartSensorCalibrationDataLib;

namespace Resolver.Storage.SensorCalibrationV2_PixartLib
{
	/// <summary>
	/// Holds one device's SensorCalibrationV2 as the cache value. SENSORCAL_PIXART is the storage
	/// key passed to every server read and write in the resolver.
	/// </summary>
	public class CalibrationV2Info_Pixart
	{
		public static readonly string SENSORCAL_PIXART = "SensorCalibrationV2_Pixart";
		public static readonly string PIXART_DATA = "PixartCalibrationData";

		public SensorCalibrationV2 SensorCalibrationV2 { set; get; }

		public CalibrationV2Info_Pixart()
		{
			SensorCalibrationV2 = new SensorCalibrationV2();
		}
	}

	public class SensorCalibrationV2Resolver_Pixart : IDataSensorCalibrationResolver_Pixart<PixartCalibrationData, PixartCalibration>, IDataSensorCalibrationV2Resolver_Pixart<PixartCalibrationData, PixartCalibration>
	{
		/// <summary>
		/// Being static, this lock is shared by every instance; it is taken around cache writes in
		/// the setters and around removal in UnloadCalibration.
		/// </summary>
		static object _lock = new object();

		private readonly ITextLogger _logger;
		private readonly IUtility _util;
		private readonly IServerWriter _server;
		private readonly ILocalWriter _local;
		private readonly IDeviceDetection _deviceDetector;
		private readonly IFeatureManager _manager;
		private readonly IAccounts _account;
		private readonly IThreadSafeList<ConnectedDevice> _devices;
		private readonly IConfiguratorManager _configManager;

		private static readonly int REFRESH_THRESHOLD = 5;    // in seconds
		/// <summary>
		/// Holds the time of the first load for each device handle; LoadCalibration skips a reload
		/// that falls within REFRESH_THRESHOLD seconds of it, and UnloadCalibration removes the
		/// entry.
		/// </summary>
		private ConcurrentDictionary<long, DateTime> _refreshList = new ConcurrentDictionary<long, DateTime>();

		private ConcurrentDictionary<long, CalibrationV2Info_Pixart> _calibrations;

		private ConcurrentDictionary<long, bool> _sensorChecklist;

		/// <summary>
		/// If the detector is null, device add and remove events are not handled, and the cache
		/// fills only through the account's pre-load event.
		/// </summary>
		public SensorCalibrationV2Resolver_Pixart(ITextLogger logger, IUtility util, IDeviceDetection detector, IServerWriter server, ILocalWriter local, IThreadSafeList<ConnectedDevice> devices, IFeatureManager manager, IAccounts account, IConfiguratorManager configManager)
		{
			_logger = logger;
			_util = util;
			_deviceDetector = detector;
			_server = server;
			_local = local;
			_manager = manager;
			_configManager = configManager;
			_calibrations = new ConcurrentDictionary<long, CalibrationV2Info_Pixart>();
			_devices = devices;
			Id = 0;
			_sensorChecklist = new ConcurrentDictionary<long, bool>();

			_account = account;
			_account.OnPreLoadUserSettings += _account_OnPreLoadUserSettings;

			if (_deviceDetector != null)
			{
				_deviceDetector.DeviceAdded += _deviceDetector_DeviceAdded;
				_deviceDetector.DeviceRemoved += _deviceDetector_DeviceRemoved;
			}
		}

		#region OnPreLoadUserSettings event listener
		/// <summary>
		/// Reloads the calibration for every device in the shared connected-device list and logs
		/// the elapsed time; each device still passes the debounce check in LoadCalibration.
		/// </summary>
		void _account_OnPreLoadUserSettings(UserSettingsChangedEnum status)
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			foreach (var d in _devices.List)
			{
				LoadCalibration(d.Device);
			}
			stopwatch.Stop();
			_logger.Debug(string.Format("SensorCalibrationV2Resolver_Pixart: _account_OnPreLoadUserSettings took {0} ms.", stopwatch.ElapsedMilliseconds));
		}
		#endregion

		#region OnDeviceAdded event listener
		void _deviceDetector_DeviceAdded(DeviceDetection_EventArgs args)
		{
			// A device that appears before login is not loaded here; it can only be loaded by a
			// later pre-load event.
			if (_account.IsLoggedInUser(false))
			{
				LoadCalibration(args.Device);
			}
			else
				_logger.Error("SensorCalibrationV2Resolver_Pixart: User not yet logged-in.");
		}
		#endregion

		#region OnDeviceRemoved event listener
		void _deviceDetector_DeviceRemoved(DeviceDetection_EventArgs args)
		{
			UnloadCalibration(args.Device);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Reads the server copy into a new object and replaces item with it, stamped with device,
		/// only when the read succeeds. On a null writer or cache, a failed read or an exception,
		/// item is left unchanged and false is returned.
		/// </summary>
		bool ReadSensorCalibration(string path, Device device, ref SensorCalibrationV2 item)
		{
			try
			{
				if (_server == null)
					return false;

				if (_calibrations == null)
					return false;

				SensorCalibrationV2 calib = new SensorCalibrationV2();

				if (_server.Read(path, CalibrationV2Info_Pixart.SENSORCAL_PIXART, ref calib))
				{
					item = calib;
					item.Device = device;

					return true;
				}

				return false;
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodInfo.GetCurrentMethod()?.Name, ex));
				return false;
			}
		}

		void LoadCalibration(Device device)
		{
			if (device == null)
				return;

			// A device qualifies if it reports either feature id; otherwise no entry is cached,
			// and the setters later return false for it.
			if (!_manager.HasFeature(device, SensorCalibrationV2._id) &&
                !_manager.HasFeature(device, PixartCalibration._id))
				return;

			string path = _util.GetCalibrationsFilePath(device);
			if (string.IsNullOrEmpty(path))
				return;

			#region debounce code
			// Example: with the first load at 10:00:00, a call at 10:00:03 returns early because
			// 10:00:05 is later than now, while a call at 10:00:06 goes on to reload.
			if (_refreshList.TryGetValue(device.Handle, out DateTime loaded) == true)
			{
				if (loaded.AddSeconds(REFRESH_THRESHOLD) > DateTime.Now)
				{
					_logger.Debug(string.Format("LoadCalibration: still within threshold {0} {1} {2}", device.Product_ID, device.Edition_ID, device.Handle));
					return;
				}
			}
			else
			{
				// The time is stored only the first time a handle is seen, so the window counts
				// from that load until removal clears the entry.
				_refreshList[device.Handle] = DateTime.Now;
			}
			#endregion

			try
			{
				SensorCalibrationV2 sensorCal = new SensorCalibrationV2();
				sensorCal.Device = device;

				// The server copy is tried first; if the read fails, sensorCal keeps its Device so
				// that the default file path can be derived from it.
				bool readFailed = !ReadSensorCalibration(path, device, ref sensorCal);

				if (readFailed)
				{
					// Falls back to the local default file; if that read also fails, nothing is
					// cached, but the debounce time stays recorded.
					if (!_local.Read<SensorCalibrationV2>(_util.GetDefaultFilePath<SensorCalibrationV2>(sensorCal), ref sensorCal))
					{
						_logger.Warn("Failed to create default sensor calibration file. Feature might be unsupported.");
						return;
					}
				}

				if (sensorCal != null)
				{
					CalibrationV2Info_Pixart c = new CalibrationV2Info_Pixart()
					{
						SensorCalibrationV2 = sensorCal
					};

					lock (_calibrations)
					{
						_calibrations[device.Handle] = c;
					}

                    // Only a device that has this further feature gets the loaded copy written
                    // straight back to the server, which also stores a local default there.
                    if (_manager.HasFeature(device, Guid.Parse("C40A158D-464F-49B8-98ED-DD3BA574A2A3")))
					{
						_server.Write<SensorCalibrationV2>(path, CalibrationV2Info_Pixart.SENSORCAL_PIXART, c.SensorCalibrationV2);
					}
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodInfo.GetCurrentMethod()?.Name, ex));
			}
		}

		/// <summary>
		/// Removes the handle's cache entry and debounce time, then marks the handle false in the
		/// sensor checklist; a missing refresh entry is only logged at info level.
		/// </summary>
		void UnloadCalibration(Device device)
		{
			try
			{
				if (device == null)
					return;

				if (_calibrations == null)
					return;

				lock (_lock)
				{
					_calibrations.TryRemove(device.Handle, out _);
				}

				if (!_refreshList.TryRemove(device.Handle, out _))
					_logger.Info(string.Format("Failed to remove: {0} from refresh list.", device.Product_ID));

				if (_sensorChecklist.ContainsKey(device.Handle) == true)
				{
					_sensorChecklist[device.Handle] = false;
				}
				else
				{
					_sensorChecklist.TryAdd(device.Handle, false);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodInfo.GetCurrentMethod().Name, ex));
			}
		}
		#endregion

		#region ISensorCalibrationResolverV2
		public int Id { get; set; }

		/// <summary>
		/// Changes the mode on the cached object, stores the object again under the lock and
		/// persists the whole calibration. Returns the server write's result, or false if there is
		/// no entry; the other two setters follow the same steps for their own field.
		/// </summary>
		public bool SetAdjustmentMode(Device device, AdjustmentMode adjustmentMode)
		{
			if (_calibrations.TryGetValue(device.Handle, out var calib))
			{
				calib.SensorCalibrationV2.AdjustmentMode = adjustmentMode;

				lock (_lock)
				{
					_calibrations[device.Handle] = calib;
				}

				string path = _util.GetCalibrationsFilePath(device);
				return _server.Write<SensorCalibrationV2>(path, CalibrationV2Info_Pixart.SENSORCAL_PIXART, calib.SensorCalibrationV2);
			}

			return false;
		}

		public bool SetStandardAdjustment(Device device, StandardAdjustment standardAdjustment)
		{
			if (_calibrations.TryGetValue(device.Handle, out var calib))
			{
				calib.SensorCalibrationV2.StandardAdjustment = standardAdjustment;

				lock (_lock)
				{
					_calibrations[device.Handle] = calib;
				}

				string path = _util.GetCalibrationsFilePath(device);
				return _server.Write<SensorCalibrationV2>(path, CalibrationV2Info_Pixart.SENSORCAL_PIXART, calib.SensorCalibrationV2);
			}

			return false;
		}

		public bool SetProAdjustment(Device device, ProAdjustment proAdjustment)
		{
			if (_calibrations.TryGetValue(device.Handle, out var calib))
			{
				calib.SensorCalibrationV2.ProAdjustment = proAdjustment;

				lock (_lock)
				{
					_calibrations[device.Handle] = calib;
				}

				string path = _util.GetCalibrationsFilePath(device);
				return _server.Write<SensorCalibrationV2>(path, CalibrationV2Info_Pixart.SENSORCAL_PIXART, calib.SensorCalibrationV2);
			}

			return false;
		}
		#endregion

		#region IFeatureResolver<SensorCalibrationV2>
		/// <summary>
		/// item.Device must be set, because its Handle selects the entry; item is then replaced by
		/// the cached object and given back the caller's Device.
		/// </summary>
		public bool Get(ref SensorCalibrationV2 item)
		{
			if (_calibrations.TryGetValue(item.Device.Handle, out var calib) == true)
			{
				Device d = item.Device;
				item = calib.SensorCalibrationV2;
				item.Device = d;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Copies the state, the mode and both adjustment sets from item onto the cached entry, so
		/// both sets are overwritten whatever the mode. The entry is then stored and persisted as
		/// the setters do.
		/// </summary>
		public bool Set(SensorCalibrationV2 item)
		{
			if (_calibrations.TryGetValue(item.Device.Handle, out var calib) == true)
			{
				calib.SensorCalibrationV2.State = item.State;
				calib.SensorCalibrationV2.AdjustmentMode = item.AdjustmentMode;

				calib.SensorCalibrationV2.StandardAdjustment = item.StandardAdjustment;
				calib.SensorCalibrationV2.ProAdjustment = item.ProAdjustment;

				// check what type of calibration it is	
				if (item.AdjustmentMode == AdjustmentMode.Standard)
				{
					calib.SensorCalibrationV2.StandardAdjustment = item.StandardAdjustment;
				}                                      
				else if (item.AdjustmentMode == AdjustmentMode.Pro)
				{
					calib.SensorCalibrationV2.ProAdjustment = item.ProAdjustment;
				}
				
				lock (_lock)
				{
					_calibrations[item.Device.Handle] = calib;
				}

				// The path is derived from item.Device, not from the Device held by the cached
				// calibration.
				string path = _util.GetCalibrationsFilePath(item.Device);
                return _server.Write<SensorCalibrationV2>(path, CalibrationV2Info_Pixart.SENSORCAL_PIXART, calib.SensorCalibrationV2);
			}

			return false;
		}
		#endregion
	}
}
