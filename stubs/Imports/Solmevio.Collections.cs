// Only makes the first-commit line `using Solmevio.Collections;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Collections
{
	internal static class ImportOnly
	{
	}
}
