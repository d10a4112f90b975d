/*
 * Exercises the brightness-region resolver from a composed container. Led sets an active profile
 * and group before handing out the resolver, and Region builds the same device and region every
 * time. Stored therefore reads back what earlier calls wrote under the current group.
 */
using System;
using System.IO;
using System.Linq;
using Common.Internal;
using Common.PhilipsHue;
using Common.ProfileLib;
using Common.Storage;
using Contract.Common;
using Contract.LedBrightnessRegionLib;
using Example;
using Host;
using Resolver.Storage.LedBrightnessPhilipsHueLib;
using SimpleInjector;
using Xunit;

namespace Tests
{
	public class LedBrightnessTests : HostTest
	{
		private readonly IDataFeatureResolver<LedBrightnessRegion> _led;

		public LedBrightnessTests()
		{
			_led = Led(_container);
		}

		#region Helpers

		private HueBridge Hue
		{
			get { return (HueBridge)_container.GetInstance<IPhilipsHueManager>(); }
		}

		private static IDataFeatureResolver<LedBrightnessRegion> Led(Container container)
		{
			// Single fails the test if more than one profile resolver or brightness resolver is
			// registered.
			container.GetAllInstances<IDataProfileResolver>().Single().Set(new Profile { ProfileId = Guid.NewGuid(), Name = "Gaming" });
			((HueBridge)container.GetInstance<IPhilipsHueManager>()).ActiveGroup = "Living room";
			return container.GetAllInstances<IDataFeatureResolver<LedBrightnessRegion>>().Single();
		}

		/// <summary>
		/// Product 769 puts files under &lt;storage&gt;/769, the folder that the DeleteAll test
		/// checks.
		/// </summary>
		private static LedBrightnessRegion Region(int brightness = 0, string tag = "")
		{
			return new LedBrightnessRegion
			{
				Device = new Device { Product_ID = 769, Tag = tag },
				Profile = new Profile(),
				Feature = new Feature { Name = "LedBrightness" },
				RegionId = 1,
				Brightness = brightness
			};
		}

		private int Stored()
		{
			LedBrightnessRegion region = Region();
			Assert.True(_led.Get(ref region));
			return region.Brightness;
		}

		#endregion

		[Fact]
		public void PackageRegistersOneInstanceForBothServices()
		{
			Assert.Same(_led, _container.GetInstance<IPhilipsHueStorage>());
		}

		[Fact]
		public void SetThenGetInActiveGroupReturnsStoredBrightnessAndNotifies()
		{
			Assert.True(_led.Set(Region(40)));

			Assert.Equal(40, Stored());
			// Set also sends exactly one notification with this text.
			Assert.Equal(new[] { "alexareport" }, ((Notifications)_container.GetInstance<IApplicationNotication>()).Received);
			// Under another group Get returns the default 100, so stored values belong to the
			// group that was active when they were written.
			Hue.ActiveGroup = "Kitchen";
			Assert.Equal(100, Stored());
		}

		[Fact]
		public void GetWithNothingStoredWritesDefaultsOrTheDefaultFile()
		{
			LedBrightnessRegion region = Region();
			Assert.True(_led.Get(ref region));
			Assert.Equal((100, 1), (region.Brightness, region.State));
			// Get with nothing stored also writes the value: exactly one 1.json must exist under
			// the storage root.
			Assert.Single(Directory.GetFiles(_storage, "1.json", SearchOption.AllDirectories));

			// A new container whose defaults folder holds Brightness 70 and State 0 returns those
			// values instead of 100 and 1; its separate root keeps the earlier file from being
			// found.
			string defaults = Path.Combine(_storage, "defaults");
			Directory.CreateDirectory(defaults);
			File.WriteAllText(Path.Combine(defaults, "LedBrightnessRegion.json"), "{\"Brightness\":70,\"State\":0}");
			region = Region();
			Assert.True(Led(Program.Compose(Path.Combine(_storage, "other"), defaults)).Get(ref region));
			Assert.Equal((70, 0), (region.Brightness, region.State));

			// An unreadable default file makes Add fail.
			File.WriteAllText(Path.Combine(defaults, "LedBrightnessRegion.json"), "{");
			region = Region();
			Assert.False(Led(Program.Compose(Path.Combine(_storage, "unreadable"), defaults)).Add(ref region));
		}

		[Fact]
		public void GetOfResetDeviceAndAddOverwriteStoredValueWithDefaults()
		{
			_led.Set(Region(40));
			// The reset tag makes Get replace the stored 40 with the default 100, both in the item
			// and in storage.
			LedBrightnessRegion reset = Region(40, "reset");

			Assert.True(_led.Get(ref reset));
			Assert.Equal(100, reset.Brightness);
			Assert.Equal(100, Stored());

			_led.Set(Region(40));
			// Add with a null Profile also overwrites the stored 40 with 100.
			LedBrightnessRegion withoutProfile = Region(40);
			withoutProfile.Profile = null;
			Assert.True(_led.Add(ref withoutProfile));
			Assert.Equal(100, Stored());
		}

		[Fact]
		public void DeleteRemovesRegionAndDeleteAllRemovesHueStorage()
		{
			LedBrightnessRegion region = Region(40);
			_led.Set(region);

			Assert.True(_led.Delete(region));
			Assert.Equal(100, Stored());
			// DeleteAll removes the device's folder under the storage root.
			Assert.True(_container.GetInstance<IPhilipsHueStorage>().DeleteAll());
			Assert.False(Directory.Exists(Path.Combine(_storage, "769")));
		}

		[Fact]
		public void CallsFailWithoutActiveGroupAndSetFailsWithoutProfileResolver()
		{
			// Nothing is written without a group, so the storage root does not exist afterwards.
			Hue.ActiveGroup = null;
			LedBrightnessRegion region = Region(40);
			Assert.False(_led.Add(ref region));
			Assert.False(_led.Get(ref region));
			Assert.False(_led.Set(region));
			Assert.False(_led.Delete(region));
			Assert.False(Directory.Exists(_storage));

			Hue.ActiveGroup = "Living room";
			_led.Set(Region(40));
			// Corrupting the only stored file makes the next Get fail instead of falling back to a
			// default.
			File.WriteAllText(Directory.GetFiles(_storage, "1.json", SearchOption.AllDirectories).Single(), "{");
			region = Region();
			Assert.False(_led.Get(ref region));

			JsonStore store = new JsonStore();
			// Built directly with an empty profile resolver array; Set then fails.
			LedBrightnessPhilipsHueDataResolver withoutProfiles = new LedBrightnessPhilipsHueDataResolver(new ConsoleLogger(), store, store,
				_container.GetInstance<IUtility>(), new IDataProfileResolver[0], Hue, _container.GetInstance<IApplicationNotication>());
			Assert.False(withoutProfiles.Set(Region(40)));
		}
	}
}
