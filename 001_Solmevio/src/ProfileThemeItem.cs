/*
 * A pooled row showing one theme's image and a performance bar. The profile window spawns it, then
 * sets the image, the bar value and the bar's background and foreground styles by name. Each
 * setter does nothing when its widget is not assigned, and the pool hooks do nothing.
 */
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Spawnpool;

public class ProfileThemeItem : AutoReferenceMonoBehaviour, IPoolObject
{
	[SerializeField]
	private UIOktLabel m_labelPercentage = null;

	[SerializeField]
	private UIProgressBar m_barPerformance = null;

	[SerializeField]
	private UITexture m_imgTheme;

	#region IPoolObject implementation
	public void OnSpawn()
	{
	}

	public void OnDespawn()
	{
	}

	public void OnDespawnIn (float fTime)
	{
	}

	public Solmevio.Spawnpool.IPool PoolOwner {
		get;
		set;
	}

	#endregion

	public void SetThemeImage(string sName)
	{
		if(m_imgTheme != null)
		{
			m_imgTheme.mainTexture = QuizTextureFactory.GetThemeTexture(sName);
		}
	}

	public void SetPerformance(float fValue)
	{
		if(m_barPerformance != null)
		{
			m_barPerformance.Value = fValue;
		}
	}

	public void SetBarStyleBackground(string sStyleName)
	{
		if(m_barPerformance != null)
		{
			// The background style goes on a UIOktSprite found on the bar's own game object; when
			// there is none, the call has no effect.
			UIOktSprite sprite = m_barPerformance.GetComponent<UIOktSprite>();

			if(sprite != null)
			{
				sprite.SetStyle(sStyleName);
			}
		}
	}

	public void SetBarStyleForeground(string sStyleName)
	{
		if(m_barPerformance != null)
		{
			// The foreground is styled only when it is a UIOktSprite; any other widget type is
			// left unchanged.
			if(m_barPerformance.foregroundWidget is UIOktSprite)
			{
				UIOktSprite sprite = (UIOktSprite)m_barPerformance.foregroundWidget;

				sprite.SetStyle(sStyleName);
			}
		}
	}
}
