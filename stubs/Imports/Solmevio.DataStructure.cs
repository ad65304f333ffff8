// Only makes the first-commit line `using Solmevio.DataStructure;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.DataStructure
{
	internal static class ImportOnly
	{
	}
}
