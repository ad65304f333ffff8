// Only makes the first-commit line `using Solmevio.Input;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Input
{
	internal static class ImportOnly
	{
	}
}
