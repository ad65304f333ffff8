// Only makes the first-commit line `using Solmevio.Miscellaneous;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Miscellaneous
{
	internal static class ImportOnly
	{
	}
}
