/*
 * Declares storage addressed by folder and key (read, write, delete, folder delete), plus a read
 * by file path.
 */
namespace Common.Storage.Basic
{
	public interface IServerWriter
	{
		bool Write<T>(string path, string key, T item);
		bool Read<T>(string path, string key, ref T item);
		bool Delete(string path, string key);
		bool DeleteFolder(string path);
	}

	public interface ILocalWriter
	{
		bool Read<T>(string path, ref T item);
	}
}
