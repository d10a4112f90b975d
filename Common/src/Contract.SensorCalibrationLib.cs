/*
 * Defines a device calibration item that holds a state, the active adjustment mode and a value
 * object for each mode, plus the fixed Guid that the tests grant to devices as the calibration
 * feature.
 */
using System;
using Contract.Common;

namespace Contract.SensorCalibrationLib
{
	public enum AdjustmentMode
	{
		/// <summary>
		/// Standard is the enum's zero value, so a newly created SensorCalibrationV2 starts in
		/// Standard mode.
		/// </summary>
		Standard,
		Pro
	}

	public class StandardAdjustment
	{
	}

	public class ProAdjustment
	{
	}

	public class SensorCalibrationV2 : DeviceItem
	{
		public static readonly Guid _id = new Guid("6d4739b7-b64e-4a97-a763-c0d707b29a6e");

		public int State { get; set; }
		public AdjustmentMode AdjustmentMode { get; set; }
		public StandardAdjustment StandardAdjustment { get; set; }
		public ProAdjustment ProAdjustment { get; set; }
	}
}
