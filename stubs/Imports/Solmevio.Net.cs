// Only makes the first-commit line `using Solmevio.Net;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Net
{
	internal static class ImportOnly
	{
	}
}
