// Only makes the first-commit line `using Solmevio.Social.GooglePlus;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Social.GooglePlus
{
	internal static class ImportOnly
	{
	}
}
