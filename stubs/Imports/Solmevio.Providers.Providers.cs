// Only makes the first-commit line `using Solmevio.Providers.Providers;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Providers.Providers
{
	internal static class ImportOnly
	{
	}
}
