// Stand-in for the application's profile resolver (IDataProfileResolver, Id 0): holds the
// active profile that the host sets.
using Common.ProfileLib;
using Contract.Common;

namespace Host
{
	public class ActiveProfile : IDataProfileResolver
	{
		private Profile _active;

		public int Id
		{
			get { return 0; }
		}

		public bool Get(ref Profile item)
		{
			if (_active == null)
			{
				return false;
			}
			item = item ?? new Profile();
			item.ProfileId = _active.ProfileId;
			item.Name = _active.Name;
			return true;
		}

		public bool Set(Profile item)
		{
			_active = item;
			return true;
		}
	}
}
