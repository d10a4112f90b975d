using System;
using System.IO;
using Example;
using SimpleInjector;

namespace Tests
{
	/// <summary>
	/// Composes the container as the start does, on a new storage folder for each test.
	/// </summary>
	public abstract class HostTest : IDisposable
	{
		protected static readonly string DEFAULTS = Path.Combine(AppContext.BaseDirectory, "Defaults");

		protected readonly string _storage = Path.Combine(Path.GetTempPath(), "ResolverStorageTests", Guid.NewGuid().ToString());
		protected readonly Container _container;

		protected HostTest()
		{
			_container = Program.Compose(_storage, DEFAULTS);
		}

		public void Dispose()
		{
			if (Directory.Exists(_storage))
			{
				Directory.Delete(_storage, true);
			}
		}
	}
}
