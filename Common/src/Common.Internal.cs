/*
 * Declares host contracts: four-level text logging, storage path builders for a device, its
 * calibrations, a profile's feature item and a default file, a list property, and a per-device
 * feature check by Guid.
 */
using System;
using System.Collections.Generic;
using Contract.Common;

namespace Common.Internal
{
	public interface ITextLogger
	{
		void Error(string message);
		void Warn(string message);
		void Info(string message);
		void Debug(string message);
	}

	public interface IUtility
	{
		string GetDefaultFilePath<T>(T item) where T : DeviceItem;
		string GetFeatureStoragePath<T>(T item, string profileId) where T : DeviceItem;
		string GetDeviceStoragePath(Device device);
		string GetCalibrationsFilePath(Device device);
	}

	public interface IThreadSafeList<T>
	{
		List<T> List { get; }
	}

	public interface IFeatureManager
	{
		bool HasFeature(Device device, Guid feature);
	}
}
