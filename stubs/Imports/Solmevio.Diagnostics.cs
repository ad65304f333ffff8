// Only makes the first-commit line `using Solmevio.Diagnostics;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Diagnostics
{
	internal static class ImportOnly
	{
	}
}
