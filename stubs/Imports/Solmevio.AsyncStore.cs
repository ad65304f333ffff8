// Only makes the first-commit line `using Solmevio.AsyncStore;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.AsyncStore
{
	internal static class ImportOnly
	{
	}
}
