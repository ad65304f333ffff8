// Only makes the first-commit line `using Solmevio.Resolution;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Resolution
{
	internal static class ImportOnly
	{
	}
}
