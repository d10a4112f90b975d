/*
 * Declares an empty service contract that Compose registers a single instance for.
 */
namespace Common.Configurator
{
	public interface IConfiguratorManager
	{
	}
}
