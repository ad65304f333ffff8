// Only makes the first-commit line `using Solmevio.Services;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Services
{
	internal static class ImportOnly
	{
	}
}
