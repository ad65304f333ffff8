using System;

namespace Solmevio.Store
{
	/// <summary>
	/// Marks a constant of a store as the name of a value it puts in PurchaseValidationData.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ValidationDataKeyAttribute : Attribute
	{
	}
}
