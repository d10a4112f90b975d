// Stand-in for the application's server store (IServerWriter) and local file reader
// (ILocalWriter): each item is a JSON file, <path>/<key>.json in the server store.
using System.IO;
using System.Text.Json;
using Common.Storage.Basic;

namespace Host
{
	public class JsonStore : IServerWriter, ILocalWriter
	{
		#region IServerWriter

		public bool Write<T>(string path, string key, T item)
		{
			Directory.CreateDirectory(path);
			File.WriteAllText(FilePath(path, key), JsonSerializer.Serialize(item));
			return true;
		}

		public bool Read<T>(string path, string key, ref T item)
		{
			return Read(FilePath(path, key), ref item);
		}

		public bool Delete(string path, string key)
		{
			string file = FilePath(path, key);
			if (!File.Exists(file))
			{
				return false;
			}
			File.Delete(file);
			return true;
		}

		public bool DeleteFolder(string path)
		{
			if (!Directory.Exists(path))
			{
				return false;
			}
			Directory.Delete(path, true);
			return true;
		}

		#endregion
		#region ILocalWriter

		public bool Read<T>(string path, ref T item)
		{
			if (!File.Exists(path))
			{
				return false;
			}
			item = JsonSerializer.Deserialize<T>(File.ReadAllText(path));
			return true;
		}

		#endregion

		private static string FilePath(string path, string key)
		{
			return Path.Combine(path, key + ".json");
		}
	}
}
