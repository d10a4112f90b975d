/*
 * Declares two resolver contracts over two generic type arguments: one gets and sets whole
 * SensorCalibrationV2 items, and the other adds a settable Id to the per-device adjustment
 * setters. PixartCalibration holds a fixed Guid that the tests grant to devices as a feature.
 */
using System;
using Common.SensorCalibrationLib;
using Common.Storage;
using Contract.SensorCalibrationLib;

namespace Common.PixartSensorCalibrationDataLib
{
	public class PixartCalibrationData
	{
	}

	public class PixartCalibration
	{
		public static readonly Guid _id = new Guid("bbbf9ca1-3df2-4bcc-aa28-e85cc6a14b03");
	}

	public interface IDataSensorCalibrationResolver_Pixart<TData, TCalibration> : IFeatureResolver<SensorCalibrationV2>
	{
	}

	public interface IDataSensorCalibrationV2Resolver_Pixart<TData, TCalibration> : ISensorCalibrationResolverV2
	{
		int Id { get; set; }
	}
}
