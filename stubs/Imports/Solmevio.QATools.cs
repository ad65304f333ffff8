// Only makes the first-commit line `using Solmevio.QATools;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.QATools
{
	internal static class ImportOnly
	{
	}
}
