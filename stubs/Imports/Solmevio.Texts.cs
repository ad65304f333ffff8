// Only makes the first-commit line `using Solmevio.Texts;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Texts
{
	internal static class ImportOnly
	{
	}
}
