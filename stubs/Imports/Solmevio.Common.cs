// Only makes the first-commit line `using Solmevio.Common;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Common
{
	internal static class ImportOnly
	{
	}
}
