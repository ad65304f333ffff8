// Only makes the first-commit line `using SimpleSQL;` compile: the code imports this namespace
// but uses nothing from it.
namespace SimpleSQL
{
	internal static class ImportOnly
	{
	}
}
