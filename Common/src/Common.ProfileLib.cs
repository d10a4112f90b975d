/*
 * Declares a resolver that gets and sets a Profile and exposes a read-only Id.
 */
using Common.Storage;
using Contract.Common;

namespace Common.ProfileLib
{
	public interface IDataProfileResolver : IFeatureResolver<Profile>
	{
		int Id { get; }
	}
}
