// Only makes the first-commit line `using Solmevio.Web.WebUtils;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.Web.WebUtils
{
	internal static class ImportOnly
	{
	}
}
