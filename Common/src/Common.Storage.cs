/*
 * Declares a get/set resolver and its extension with Id, Add and Delete; Get and Add hand their
 * item by ref.
 */
namespace Common.Storage
{
	public interface IFeatureResolver<T>
	{
		bool Get(ref T item);
		bool Set(T item);
	}

	public interface IDataFeatureResolver<T> : IFeatureResolver<T>
	{
		int Id { get; set; }
		bool Add(ref T item);
		bool Delete(T item);
	}
}
