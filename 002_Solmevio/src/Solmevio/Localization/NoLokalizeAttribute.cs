using System;

namespace Solmevio.Localization
{
	/// <summary>
	/// Marks a serialized text field that is not localized: its text is set by code.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class NoLokalizeAttribute : Attribute
	{
	}
}
