/*
 * Decides once, on Awake, whether this GameObject stays, is deactivated or is destroyed, based on
 * a build feature reported by QuizUtility. With m_bEnable set, the object follows the feature:
 * active when the feature is available, removed when it is not. With m_bEnable clear, the object
 * is removed when the feature is available and otherwise left as it is.
 */
using UnityEngine;
using Solmevio.Debug;

public class UIForFeature : MonoBehaviour
{
	public enum FEATURE
	{
		Bemobi,
		StoreIAP,
		Facebook,
		WebPlatform,
		
		Debug
	}
	public enum DISABLE_MODE
	{
		GameObjectDisable,
		GameObjectDestroy
	}
	
	/// 
	/// Which feature to validate
	/// 
	[Tooltip("Which feature to validate")]
	[SerializeField] protected FEATURE m_eFeature;
	
	/// 
	/// how should we disable the gameobject: deactive or destroy.
	/// 
	[Tooltip("how should we disable the gameobject: deactive or destroy.")]
	[SerializeField] protected DISABLE_MODE m_eDisableMode;
	
	/// 
	/// When true, will enable if given feature is available. When false, disables this gameobject, based on m_eDisableMode
	/// 
	[Tooltip("When true, will enable if given feature is available. When false, disables this gameobject, based on m_eDisableMode")]
	[SerializeField] protected bool m_bEnable;
	
	
	protected virtual void Awake()
	{
		bool bFeatureEnabled = IsFeatureEnabled(m_eFeature);
		
		// Null means the object is left untouched. That happens only when m_bEnable is false and
		// the feature is unavailable.
		bool? bNewState = null;
		if(m_bEnable) {
			if(bFeatureEnabled) {
				bNewState = true;
			}
			else {
				bNewState = false;
			}
		}
		else {
			if(bFeatureEnabled) {
				bNewState = false;
			}
		}
		
		if(bNewState.HasValue) {
			SetEnabled(bNewState.Value);
		}
	}
	
	protected void Reset()
	{
	}
	
	/// <summary>
	/// Enabling always just activates the object. Disabling follows m_eDisableMode.
	/// </summary>
	protected virtual void SetEnabled(bool bEnabled)
	{
		if(bEnabled) 
		{
			gameObject.SetActive(bEnabled);
		}
		else 
		{
			switch(m_eDisableMode)
			{
			case DISABLE_MODE.GameObjectDisable:
				gameObject.SetActive(bEnabled);
				break;
			case DISABLE_MODE.GameObjectDestroy:
				Destroy(gameObject);
				break;
			}
		}
	}
	
	public static bool IsFeatureEnabled(FEATURE eFeature)
	{
		bool bReturn = false;
		switch(eFeature)
		{
		case FEATURE.Bemobi:
			bReturn = QuizUtility.IsBemobiBuild();
			break;
		case FEATURE.StoreIAP:
			bReturn = QuizUtility.HasShoppingIAP();
			break;
		case FEATURE.Facebook:
			bReturn = QuizUtility.HasFacebook();
			break;
		case FEATURE.WebPlatform:
			bReturn = QuizUtility.IsWebPlatform();
			break;
		// Debug always reports false, so objects set to enable on Debug are always removed.
		case FEATURE.Debug:
			
			break;
		}
		
		return bReturn;
	}
}
