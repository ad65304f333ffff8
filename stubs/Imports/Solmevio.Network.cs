// Only makes the first-commit line `using Solmevio.Network;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Network
{
	internal static class ImportOnly
	{
	}
}
