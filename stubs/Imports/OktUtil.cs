// Only makes the first-commit line `using OktUtil;` compile: the code imports this namespace
// but uses nothing from it.
namespace OktUtil
{
	internal static class ImportOnly
	{
	}
}
