/*
 * Declares a signed-in query with a refresh flag and a settings-preload event.
 */
using System;

namespace Common.IxtelinCentral.Accounts
{
	public enum UserSettingsChangedEnum
	{
	}

	public interface IAccounts
	{
		event Action<UserSettingsChangedEnum> OnPreLoadUserSettings;
		bool IsLoggedInUser(bool refresh);
	}
}
