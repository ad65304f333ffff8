// Only makes the first-commit line `using Solmevio.Security;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Security
{
	internal static class ImportOnly
	{
	}
}
