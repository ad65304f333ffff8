// Only makes the first-commit line `using GameProfile;` compile: the code imports this namespace
// but uses nothing from it.
namespace GameProfile
{
	internal static class ImportOnly
	{
	}
}
