// Only makes the first-commit line `using Solmevio.BillingSystem.Core;` compile: the code imports this namespace
// but uses nothing from it.
namespace Solmevio.BillingSystem.Core
{
	internal static class ImportOnly
	{
	}
}
