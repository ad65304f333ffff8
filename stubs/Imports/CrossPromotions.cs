// Only makes the first-commit line `using CrossPromotions;` compile: the code imports this namespace
// but uses nothing from it.
namespace CrossPromotions
{
	internal static class ImportOnly
	{
	}
}
