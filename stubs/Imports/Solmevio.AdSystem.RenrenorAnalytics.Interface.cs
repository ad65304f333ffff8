// Only makes the first-commit line `using Solmevio.AdSystem.RenrenorAnalytics.Interface;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.AdSystem.RenrenorAnalytics.Interface
{
	internal static class ImportOnly
	{
	}
}
