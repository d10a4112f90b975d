// Stand-in for the sign-in service (IAccounts): a signed-in flag that the host sets, and the
// preload of the user's settings that the host raises.
using System;
using Common.IxtelinCentral.Accounts;

namespace Host
{
	public class SignIn : IAccounts
	{
		public event Action<UserSettingsChangedEnum> OnPreLoadUserSettings;

		public bool LoggedIn { get; set; }

		public bool IsLoggedInUser(bool refresh)
		{
			return LoggedIn;
		}

		public void PreLoadUserSettings(UserSettingsChangedEnum status)
		{
			OnPreLoadUserSettings?.Invoke(status);
		}
	}
}
