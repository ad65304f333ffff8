// Only makes the first-commit line `using Solmevio.Serialization;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Serialization
{
	internal static class ImportOnly
	{
	}
}
