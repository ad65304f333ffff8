// Only makes the first-commit line `using Solmevio.IO;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.IO
{
	internal static class ImportOnly
	{
	}
}
