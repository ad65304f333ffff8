// Only makes the first-commit line `using Solmevio.Animation;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Animation
{
	internal static class ImportOnly
	{
	}
}
