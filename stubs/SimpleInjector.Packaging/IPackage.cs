// Stand-in for the SimpleInjector.Packaging package, which is not served here: the one
// interface through which a package registers its services into the container.
namespace SimpleInjector.Packaging
{
	public interface IPackage
	{
		void RegisterServices(Container container);
	}
}
