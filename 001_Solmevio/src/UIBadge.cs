/*
 * Shows a count that is hidden at zero or below, and gives an upward punch when an animated update
 * raises the count above the last stored one.
 */
using UnityEngine;

public class UIBadge : Solmevio.Utils.AutoReferenceMonoBehaviour {

	[SerializeField]
	protected UILabel m_labelAmount;

	protected int m_iCount;

	public void SetCount(int iCount, bool bAnimate=false) {
		if(m_labelAmount != null){
			if(iCount > 0){
				gameObject.SetActive(true);
				m_labelAmount.text = UtilityScript.ThousandFormat(iCount);
				if(bAnimate && iCount > m_iCount){
					PunchPosition.Do(gameObject, new Vector3(0,43,0),0.8f,0);
				}
			}else{
				gameObject.SetActive(false);
			}
		}
		m_iCount = iCount;
	}
}
