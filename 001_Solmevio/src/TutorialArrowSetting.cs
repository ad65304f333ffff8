/*
 * Holds a tutorial arrow's target, side and offset; the side defaults to BOTTOM and a missing
 * offset becomes Vector3.zero.
 */
using UnityEngine;
using Solmevio.Utils.Extensions;

public class TutorialArrowSetting
{
	public Transform m_tTarget;
	public TutorialArrow.ARROW_POSITION m_eArrowPosition;
	public Vector3 m_vOffset;

	public TutorialArrowSetting(Transform tTarget,TutorialArrow.ARROW_POSITION eArrowPosition = TutorialArrow.ARROW_POSITION.BOTTOM, Vector3? vOffset = null)
	{
		m_tTarget = tTarget;
		m_eArrowPosition = eArrowPosition;
		if (vOffset.HasValue)
		{
			m_vOffset = vOffset.Value;
		}
		else
		{
			m_vOffset = Vector3.zero;
		}
	}
}
