/*
 * Declares a query for the active group name and a storage-wide delete.
 */
namespace Common.PhilipsHue
{
	public interface IPhilipsHueManager
	{
		string GetActiveGroup();
	}

	public interface IPhilipsHueStorage
	{
		bool DeleteAll();
	}
}
