using Solmevio.Spawnpool;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one animated loading sprite per key, created from the pool's prefab and reused on later
/// requests.
/// </summary>
public abstract class LoadingUtility
{
	private const string DEFAULT_POOL = "LoadingSpritePool";

	protected static readonly Dictionary<string, UISpriteAnimation> m_dSprites = new Dictionary<string, UISpriteAnimation>();
	 
	protected LoadingUtility()
	{
	}

	/**
	 * get pool
	 */
	public static SpawnPool GetPool()
	{
		return PoolManager.GetInstance().GetPool<SpawnPool>(DEFAULT_POOL);
	}

	/**
	 * Sets the visibility of a given Sprite
	 * @param bWithFade Flag to indicate wether the sprite should fade or not
	 */
	public static UISpriteAnimation SetVisible(string sKey, bool bVisible, bool bWithFade = false)
	{
        UISpriteAnimation pSprite = GetSprite(sKey);
		if (pSprite != null)
        {
            if (bVisible)
            {
                pSprite.gameObject.SetActive(true);
                UISprite uisprite = pSprite.GetSprite();
                if (uisprite != null)
                {
                    // Stops a running fade first so an earlier fade cannot override the alpha set
                    // now.
                    EZAnimator.instance.Stop(uisprite, EZAnimation.ANIM_TYPE.ClbFade, false);
					if(bWithFade)
					{
						float fTime = .2f;
						// Fades alpha from 0 to 1 over 0.2 seconds with no delay.
						ClbFade.DoAlpha(uisprite, EZAnimation.ANIM_MODE.FromTo, 0, 1f,
						                EZAnimation.linear, fTime, 0.0f, null);
					}
                }
            }
            else
            {
                pSprite.gameObject.SetActive(false);
            }
        }
		return pSprite;
	}

	/**
	 * Sets the visibility of a given Sprite
	 * @param bWithFade Flag to indicate wether the sprite should fade or not
	 */
	public static UISpriteAnimation SetVisible(Component pComponent, bool bVisible, bool bWithFade = false)
	{
		if(pComponent == null)
		    return null;

		// Key is the component's instance id, so each component owns its own sprite.
		string sKey = pComponent.GetInstanceID().ToString();
		return SetVisible(sKey, bVisible, bWithFade);
	}

	/**
	 * Returns a loading sprite for a given key
	 */
	public static UISpriteAnimation GetSprite(string sKey)
	{
		UISpriteAnimation pSprite = null;
		if (m_dSprites.TryGetValue(sKey, out pSprite))
		{
			// pSprite with this name already exists, OK...
			if (pSprite != null)
			{
				return pSprite;
			}
		}
		
		// get pool
		SpawnPool pPool = GetPool();
		if (pPool != null && pPool.GetPrefab() != null)
		{
			// create instance
			GameObject ptObject = GameObject.Instantiate(pPool.GetPrefab()) as GameObject;
			pSprite = ptObject.GetComponent<UISpriteAnimation>();
			// Prefab lacks the animation component; the instance is destroyed and null is stored
			// for this key.
			if (pSprite == null)
			{
				GameObject.Destroy(ptObject);
			}
		}
		// Stored even when null, so a later call tries to create again.
		m_dSprites[sKey] = pSprite;

		return pSprite;
	}

	public static UISpriteAnimation InitSprite(string sKey, Transform tTarget, Vector3? vOffset = null)
	{
		UISpriteAnimation pSprite = null;

		if (tTarget != null)
		{
			// is currently visible?
			bool bVisible = IsVisible(sKey);

			// get sprite
			pSprite = GetSprite(sKey);
			
			// make sure, we have a child
			if (pSprite != null)
			{
				Transform ptSpriteTrans = pSprite.transform;
				{
					// put inside the target's parent, or the target if it has none
					Transform parent = tTarget.parent;
					if (parent != null)
					{
						ptSpriteTrans.parent = parent;
					}
					else
					{
						// Placed beside the target under its parent, so it is not hidden or scaled
						// with the target; without a parent it becomes the target's child.
						ptSpriteTrans.parent = tTarget;
					}
					ptSpriteTrans.localScale = Vector3.one;
					// Offset is local to the new parent; none given means its origin.
					ptSpriteTrans.localPosition = vOffset.GetValueOrDefault(Vector3.zero);
				}
				// restore visibility
				pSprite.gameObject.SetActive(bVisible);
			}
		}
		
		return pSprite;
	}

	public static UISpriteAnimation InitSprite(Component pComponent, Transform tTarget, Vector3? vOffset = null)
	{
		// Throws on a null component, unlike SetVisible.
		string sKey = pComponent.GetInstanceID().ToString();
		return InitSprite(sKey, tTarget, vOffset);
	}

	public static bool IsVisible(string sKey)
	{
		UISpriteAnimation pSprite = null;
		if (m_dSprites.TryGetValue(sKey, out pSprite))
		{
			// pSprite with this name already exists, OK...
			if (pSprite != null && pSprite.gameObject.activeSelf)
			{
				return true;
			}
		}
		
		return false;
	}
}
