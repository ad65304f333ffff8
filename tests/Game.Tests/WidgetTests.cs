using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of first-commit widgets that rest on the UI toolkit stand-in.
/// </summary>
public class WidgetTests
{
	private static object Field(object pTarget, string sName, object pValue = null)
	{
		FieldInfo pField = pTarget.GetType().GetField(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		if (pValue != null)
		{
			pField.SetValue(pTarget, pValue);
		}
		return pField.GetValue(pTarget);
	}

	[Fact]
	public void ClockPointerFollowsItsBarOnlyWhileEnabled()
	{
		TestEngine.Start();
		UIProgressClockPointer pPointer = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UIProgressClockPointer")).GetComponent<UIProgressClockPointer>();
		Field(pPointer, "m_fAngleMax", 270f);
		UIProgressBar pBar = (UIProgressBar)Field(pPointer, "m_barTarget");
		Transform pHand = (Transform)Field(pPointer, "m_tRotateTarget");

		pBar.value = 0.5f;
		Assert.Equal(135f, pHand.localEulerAngles.z, 2);

		// Disabling takes the very delegate it added off the bar, so the hand stays put.
		pPointer.enabled = false;
		pBar.value = 1f;
		Assert.Equal(135f, pHand.localEulerAngles.z, 2);

		pPointer.enabled = true;
		pBar.value = 0f;
		Assert.Equal(0f, pHand.localEulerAngles.z, 2);
	}
}
