/*
 * Stores per-region LED brightness settings for Philips Hue in a folder for each profile and the
 * active Hue group, using the injected writer, reader and utility services. Add fills an item with
 * defaults and writes it. Get reads the stored item, and calls Add when the read fails or the
 * device is tagged "reset". Set writes the item and then sends a notification. Delete removes one
 * region's entry, while DeleteAll removes the whole device folder. Add, Get, Set and Delete all
 * need a non-empty active group from the manager; otherwise they write nothing and return false.
 */
using Common.Internal;
using Common.Storage;
using Common.Storage.Basic;
using Common.ProfileLib;
using Common.PhilipsHue;
using Contract.Common;
using Contract.LedBrightnessRegionLib;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Resolver.Storage.LedBrightnessPhilipsHueLib
{
  public class LedBrightnessPhilipsHueDataResolver : IDataFeatureResolver<LedBrightnessRegion>,
                                           IPhilipsHueStorage
  {
		/// <summary>
		/// Used both as this resolver's Id and as the product id that DeleteAll uses to locate the
		/// device storage root.
		/// </summary>
		private readonly int PHILIPSHUE_PID = 769;

		public LedBrightnessPhilipsHueDataResolver(ITextLogger logger,
																						IServerWriter writer,
                                    ILocalWriter reader,
                                    IUtility util,
                                    IEnumerable<IDataProfileResolver> profileResolvers,
                                    IPhilipsHueManager manager,
                                    IApplicationNotication notification)
    {
      _logger = logger;
      _writer = writer;
      _reader = reader;
      _util = util;
			// Only the profile resolver with Id 0 is kept. If none is registered, the field is
			// null, so Set rejects every item and GetProfileId returns false.
			_profileResolver = profileResolvers.FirstOrDefault(resolver => resolver.Id == 0);
      _manager = manager;
      _notification = notification;

      Id = PHILIPSHUE_PID;
    }

		#region "Public interface"

		/// <summary>
		/// Set to PHILIPSHUE_PID by the constructor, but callers can overwrite it.
		/// </summary>
		public int Id { get; set; }

		public virtual bool Add(ref LedBrightnessRegion item)
		{
			bool result = false;

			try
			{
				// If the manager is null, group is null and the method returns false without
				// writing.
				string group = _manager?.GetActiveGroup();
				if (item != null &&
						 !string.IsNullOrEmpty(item.Device.Product_ID.ToString()) &&
						 !string.IsNullOrEmpty(group))
				{
          // defaultItem starts as the same reference as item, and Read may replace it through ref.
          // Only Brightness and State are copied back into item.
          LedBrightnessRegion defaultItem = item;
					Profile profile = item.Profile;

					// Get default values from Brightness Region
					result = _reader.Read<LedBrightnessRegion>(_util.GetDefaultFilePath<LedBrightnessRegion>(item), ref defaultItem);
					if (result && defaultItem != null)
					{
						item.Brightness = defaultItem.Brightness;
						item.State = defaultItem.State;
					}
					else
					{
            // Used when no default file could be read: brightness 100 and state 1.
            item.Brightness = 100;
            item.State = 1;
					}

					// Setup default Profile
					if (profile == null || profile.ProfileId.Equals(Guid.Empty))
					{
						// If the profile is still null after this call, profile.ProfileId below
						// throws; the catch turns that into false.
						GetProfileId(ref profile);
					}


					// The path is the profile's feature folder plus the group folder, and the key
					// is the absolute RegionId. For example, regions -3 and 3 both map to "3". For
					// int.MinValue, Math.Abs throws OverflowException, which the catch turns into
					// false.
					result = _writer.Write<LedBrightnessRegion>(Path.Combine(_util.GetFeatureStoragePath<LedBrightnessRegion>(item, profile.ProfileId.ToString()), group),
																							Math.Abs(item.RegionId).ToString(),
																							item);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", ex, MethodBase.GetCurrentMethod()?.Name));
				return false;
			}

			return result;
		}

		public virtual bool Delete(LedBrightnessRegion item)
		{
			bool result = false;

			try
			{
				string group = _manager?.GetActiveGroup();
				if (item != null && item.Profile != null && 
						!string.IsNullOrEmpty(item.Profile.ProfileId.ToString()) && item.Device != null && 
						!string.IsNullOrEmpty(item.Device.Product_ID.ToString()) && 
						_writer != null && !string.IsNullOrEmpty(group))
				{
					// Uses the same path and key as Add and Set, so it removes the entry they
					// wrote. The profile id is taken as given and is not looked up first.
					result = _writer.Delete(Path.Combine(_util.GetFeatureStoragePath<LedBrightnessRegion>(item, item.Profile.ProfileId.ToString()), group),
																	Math.Abs(item.RegionId).ToString());
				}
				else
				{
					_logger.Error(string.Format("{0}: Invalid data.", MethodBase.GetCurrentMethod().Name));
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
				return false;
			}

			return result;
		}

		public virtual bool Get(ref LedBrightnessRegion item)
		{
			bool result = false;

			try
			{
				string group = _manager?.GetActiveGroup();
				if (item != null && item.Device != null)
				{
					uint productId = item.Device.Product_ID;
					if (!string.IsNullOrEmpty(productId.ToString()) && _writer != null && !string.IsNullOrEmpty(group))
					{

						// Check if we are resetting
						Profile profile = item.Profile;
						// profile is the same object as item.Profile, so this also sets
						// item.Profile.Device. A null Profile throws here, which ends in false.
						profile.Device = item.Device;
						if (item.Profile.ProfileId == Guid.Empty)
						{
							GetProfileId(ref profile);
						}
						// With the "reset" tag, the stored value is not read. Add rewrites the
						// defaults, and the resolved profile and device are then put back on item.
						if (item.Device.Tag.Equals("reset"))
						{
							if (Add(ref item))
							{
								item.Profile = profile;
								item.Device = profile.Device;
								result = true;
							}
							else
							{
								_logger.Error(String.Format("Failed to reset default profile for {0}.", item.Feature.Name));
							}

							return result;
						}

						// Get item from storage
						result = _writer.Read<LedBrightnessRegion>(Path.Combine(_util.GetFeatureStoragePath<LedBrightnessRegion>(item, profile.ProfileId.ToString()), group),
																								Math.Abs(item.RegionId).ToString(), ref item);

						if (result)
						{
							item.Profile = profile;
							item.Device = profile.Device;
						}
						else
						{
							// A missing or unreadable entry is replaced with defaults. In that
							// case the method still returns true once Add succeeds.
							_logger.Warn(string.Format("Failed to get {0} from storage. Adding default.", item.Feature.Name));
							if (Add(ref item))
							{
								item.Profile = profile;
								item.Device = profile.Device;
								result = true;
							}
							else
							{
								_logger.Error(String.Format("Failed to add default profile for {0}.", item.Feature.Name));
							}
						}
					}
					else
					{
						_logger.Error(string.Format("{0}: Invalid data.", MethodBase.GetCurrentMethod().Name));
					}
				}
				else
				{
					_logger.Error(string.Format("{0}: Invalid data.", MethodBase.GetCurrentMethod().Name));
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodBase.GetCurrentMethod()?.Name, ex));
				return false;
			}

			return result;
		}

		public virtual bool Set(LedBrightnessRegion item)
		{
			bool result = false;

			try
			{
				string group = _manager?.GetActiveGroup();
				if (item != null && item.Device != null &&
						!string.IsNullOrEmpty(item.Device.Product_ID.ToString()) && _writer != null && _profileResolver != null && !string.IsNullOrEmpty(group))
				{
					Profile profile = item.Profile;
					profile.Device = item.Device;
					if (item.Profile.ProfileId == Guid.Empty)
					{
						GetProfileId(ref profile);
					}
					result = _writer.Write<LedBrightnessRegion>(Path.Combine(_util.GetFeatureStoragePath<LedBrightnessRegion>(item, profile.ProfileId.ToString()), group),
                                              Math.Abs(item.RegionId).ToString(),
                                              item);
          if (result)
					{
						// Sent only after a successful write here; Add and Delete send no
						// notification.
						_notification?.Notify("alexareport");
					}
				}
				else
				{
					_logger.Error(string.Format("{0}: Invalid data.", MethodBase.GetCurrentMethod().Name));
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
				return false;
			}

			return result;
		}

		#endregion
		#region "Private interface"

		/// <summary>
		/// Fills a profile's id and name from the profile resolver. If item was null, it takes the
		/// resolver's profile instead. It returns whether the name is non-empty, and a null Name
		/// ends in false through the catch. No caller checks the return value.
		/// </summary>
		private bool GetProfileId(ref Profile item)
		{
			try
			{
				if (_profileResolver == null)
				{
					return false;
				}

				Profile profile = item;

				if (_profileResolver.Get(ref profile))
				{
					item = item ?? profile;
					item.ProfileId = profile.ProfileId;
					item.Name = profile.Name;
				}

				return item.Name.Length > 0;
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("{0}: {1}", MethodBase.GetCurrentMethod().Name, ex));
				return false;
			}
		}
		
    // Delete the entire philips hue storage
		public bool DeleteAll()
		{
			bool result = false;

			try
			{
				string root = _util?.GetDeviceStoragePath(new Device { Product_ID = (uint)PHILIPSHUE_PID });
				// Deletes the folder only when its path contains the product id, so that a path
				// for some other device is never removed. If _util is null, root is null and
				// Contains throws, which ends in false.
				if (root.Contains(PHILIPSHUE_PID.ToString()))
				{
					result = _writer.DeleteFolder(root);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(string.Format("DeleteAll: Exception occured {0}", ex));
				return false;
			}

			return result;
		}
		#endregion
		#region "Members"

		private readonly ITextLogger _logger;
		private IServerWriter _writer;
    private ILocalWriter _reader;
    private IUtility _util;
		private readonly IDataProfileResolver _profileResolver;
		private readonly IPhilipsHueManager _manager;
		private IApplicationNotication _notification;

		#endregion
	}

	public class LedBrightnessPhilipsHueDataResolverPackage : IPackage
	{
    public void RegisterServices(Container container)
    {
      // A single singleton registration is shared, so the feature-resolver collection and
      // IPhilipsHueStorage both resolve to the same instance.
      var registration = Lifestyle.Singleton.CreateRegistration<LedBrightnessPhilipsHueDataResolver>(container);
      container.AppendToCollection(typeof(IDataFeatureResolver<LedBrightnessRegion>), registration);
			container.AddRegistration(typeof(IPhilipsHueStorage), registration);
		}
	}
}
