// Only makes the first-commit line `using ExtensionsDotNET;` compile: the code imports this namespace
// but uses nothing from it.
namespace ExtensionsDotNET
{
	internal static class ImportOnly
	{
	}
}
