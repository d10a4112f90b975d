// Stand-in for the application's configurator (IConfiguratorManager): the parts call nothing on it.
using Common.Configurator;

namespace Host
{
	public class ConfiguratorManager : IConfiguratorManager
	{
	}
}
