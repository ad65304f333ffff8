using System;

namespace Solmevio.Utils
{
	/// <summary>
	/// Leaves a field out of the auto-reference scan (OktMonoBehaviourUtility.ScanFieldReferences).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class IgnoreAutoReferenceAttribute : Attribute
	{
	}
}
