// Only makes the first-commit line `using Solmevio.Serialization.Config;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Serialization.Config
{
	internal static class ImportOnly
	{
	}
}
