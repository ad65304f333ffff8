// Only makes the first-commit line `using Solmevio.GameSettings;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.GameSettings
{
	internal static class ImportOnly
	{
	}
}
