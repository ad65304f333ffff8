// Only makes the first-commit line `using Solmevio.Utils.Unity;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Utils.Unity
{
	internal static class ImportOnly
	{
	}
}
