// Only makes the first-commit line `using Solmevio.Sound;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Sound
{
	internal static class ImportOnly
	{
	}
}
