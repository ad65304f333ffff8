// Only makes the first-commit line `using Spine;` compile: the code imports this namespace
// but uses nothing from it.
namespace Spine
{
	internal static class ImportOnly
	{
	}
}
