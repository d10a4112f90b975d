/*
 * Declares per-device setters for the adjustment mode and for the standard and pro adjustment
 * values, each returning success.
 */
using Contract.Common;
using Contract.SensorCalibrationLib;

namespace Common.SensorCalibrationLib
{
	public interface ISensorCalibrationResolverV2
	{
		bool SetAdjustmentMode(Device device, AdjustmentMode adjustmentMode);
		bool SetStandardAdjustment(Device device, StandardAdjustment standardAdjustment);
		bool SetProAdjustment(Device device, ProAdjustment proAdjustment);
	}
}
