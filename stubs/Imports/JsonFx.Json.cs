// Only makes the first-commit line `using JsonFx.Json;` compile: the code imports this namespace
// but uses nothing from it.
namespace JsonFx.Json
{
	internal static class ImportOnly
	{
	}
}
