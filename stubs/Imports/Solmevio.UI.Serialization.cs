// Only makes the first-commit line `using Solmevio.UI.Serialization;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.UI.Serialization
{
	internal static class ImportOnly
	{
	}
}
