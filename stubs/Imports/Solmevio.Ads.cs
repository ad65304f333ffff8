// Only makes the first-commit line `using Solmevio.Ads;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Ads
{
	internal static class ImportOnly
	{
	}
}
