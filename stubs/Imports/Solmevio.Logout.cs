// Only makes the first-commit line `using Solmevio.Logout;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Logout
{
	internal static class ImportOnly
	{
	}
}
