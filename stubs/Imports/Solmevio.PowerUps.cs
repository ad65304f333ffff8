// Only makes the first-commit line `using Solmevio.PowerUps;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.PowerUps
{
	internal static class ImportOnly
	{
	}
}
