// Only makes the first-commit line `using Solmevio.Advertisement;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Advertisement
{
	internal static class ImportOnly
	{
	}
}
