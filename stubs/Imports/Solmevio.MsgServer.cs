// Only makes the first-commit line `using Solmevio.MsgServer;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.MsgServer
{
	internal static class ImportOnly
	{
	}
}
