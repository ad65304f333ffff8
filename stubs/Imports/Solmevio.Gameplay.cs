// Only makes the first-commit line `using Solmevio.Gameplay;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Gameplay
{
	internal static class ImportOnly
	{
	}
}
