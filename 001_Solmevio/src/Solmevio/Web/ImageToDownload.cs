/*
 * Loads a downloaded image into a target GameObject's UITexture, optionally keeping a PNG copy on
 * disk keyed by URL. OnLoadStart hides the target and clears its texture. When disk use is on, it
 * first shows a cached or saved copy. GetWWWValue turns the download into a texture. OnLoadDone
 * saves that texture, decides visibility and applies it through ApplyContentValue.
 */
using UnityEngine;
using Solmevio.Text;
using Solmevio.Utils;

namespace Solmevio.Web
{
	public class ImageToDownload: GameObjectToDownloadBase 
	{
		protected bool m_bWasActive;
		protected bool m_bLocalCacheLoaded;
		/// <summary>
		/// When set, the downloaded image is copied into a new texture of this format without
		/// mipmaps. When null, the WWW texture is returned unchanged.
		/// </summary>
		public TextureFormat? m_eTextureFormat;
		protected UITexture 	m_pTexture;
		protected GameObject	m_pLoadingImage;
		
		public ImageToDownload(GameObject target, string sUrl, UtilityWWW.Callback callback, object defaultValue, bool bUseDisk):base(target, sUrl, callback, defaultValue, bUseDisk){}
		public ImageToDownload(GameObject target, string sUrl, UtilityWWW.Callback callback, object defaultValue):base(target, sUrl, callback, defaultValue){}
		public ImageToDownload(GameObject target, string sUrl, UtilityWWW.Callback callback):base(target, sUrl, callback, null){}
		public ImageToDownload(GameObject target, string sUrl):base(target, sUrl, null, null){}
		
		public static void ClearDownloadedTexture(GameObject gameObject)
		{
			UITexture pTexture = gameObject.GetComponent<UITexture>();
			if(pTexture != null)
				pTexture.mainTexture = null;
		}
		
		public GameObject 			GetLoadingImage() 		{return m_pLoadingImage;}
		
		public override object		GetWWWValue(WWW wwwObject)
		{
			Texture pTexture = wwwObject.texture;
			if(m_eTextureFormat.HasValue && pTexture != null)
			{
				Texture2D pTexture2D = new Texture2D(pTexture.width, pTexture.height, m_eTextureFormat.Value, false); 
				wwwObject.LoadImageIntoTexture(pTexture2D);
				return pTexture2D;
			}
			return pTexture;
		}
		
		/// <summary>
		/// Loading also requires the target to have a UITexture.
		/// </summary>
		public override bool 		IsLoadable()
		{
			if(base.IsLoadable())
				return (GetUITexture() != null);
			return false;
		}
		
		public override void OnLoadStart()
		{
			base.OnLoadStart();
			// Visibility is recorded before hiding, so OnLoadDone can restore it when the target
			// has no parent.
			m_bWasActive = IsTargetVisible();
			SetTargetVisible(false);
			ClearDownloadedTexture(m_Target);
			
			bool bLocalCacheLoaded = false;
			
			if(UseDisk())
			{
				// The disk file is read at most once per instance, and only while the loader holds
				// no cached value. A file that is found becomes both the default value and the
				// loader's cache.
				if(!m_bLocalCacheLoaded)
				{
					m_bLocalCacheLoaded = true;
					if(GetLoader().GetCacheValue() == null)
					{
						OktDownloadedObjHelper p = new OktDownloadedObjHelper();
						if(p.IsSaved(m_sUrl))
						{
							// LoadImage resizes the 0x0 texture to the stored image's size.
							Texture2D pTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
							pTexture.LoadImage(p.Load(m_sUrl));
							m_DefaultValue = pTexture;
							GetLoader().SetCacheValue(pTexture);
							GetLoader().UpdateCache();
						}
					}
				}
				
				if(GetLoader().GetCacheValue() != null)
				{
					ApplyContentValue(GetLoader().GetCacheValue());
					bLocalCacheLoaded = true;
				}
			}
			
			// When no cached texture was shown, the saved file for this URL is deleted. This also
			// happens whenever disk use is off.
			if(!bLocalCacheLoaded)
			{
				OktDownloadedObjHelper p = new OktDownloadedObjHelper();
				p.DeleteSaved(m_sUrl);
			}

		}
		
		public override void OnLoadDone(object obj)
		{
			base.OnLoadDone(obj);
			if(IsLoadable())
			{
				if(UseDisk() && obj is Texture2D)
				{
					Texture2D pTexture = obj as Texture2D;
					OktDownloadedObjHelper p = new OktDownloadedObjHelper();
					// Only Texture2D results are written to disk, encoded as PNG under the URL.
					p.Save(m_sUrl, pTexture.EncodeToPNG());
				}
				
				Transform containerTransform = m_Target.transform.parent;
				bool bVisibility = false;
				// The target is shown when its parent is active in the hierarchy, or when it has
				// no parent and was visible before the load. Otherwise it stays hidden.
				if(containerTransform != null && containerTransform.gameObject.activeInHierarchy)
				{
					bVisibility = true;
				}
				else if(m_bWasActive && containerTransform == null)
				{
					bVisibility = true;	
				}
				
				SetTargetVisible(bVisibility);
				
			}
			
			// The value is applied and the callback runs even when the target isn't loadable. In
			// that case ApplyContentValue changes nothing.
			ApplyContentValue(obj);
			ExecuteCallback();

		}
		
		public override void OnLoadError(string sError)
		{
			base.OnLoadError(sError);
		}
		
		public override 	bool 			IsValidValue(object value)
		{
			return value != null && value is Texture;
		}
		
		public override 	void	 		ApplyContentValue(object value)
		{
			if(IsValidValue(value) && IsLoadable())
			{
				Texture pTexture = (Texture)value;
				UITexture pUITexture = GetUITexture();
				if(pUITexture != null)
				{
					pUITexture.mainTexture = (Texture2D)pTexture;
				}
				else
				{
					m_Target.GetComponent<Renderer>().material.mainTexture = pTexture;
				}
			}
		}
		
		protected void SetTargetVisible(bool bVisible)
		{
			if(GetUITexture() != null)
			{
				UITexture pUITexture = GetUITexture();
				pUITexture.UpdateVisibility(bVisible, bVisible);
			}
		}
		
		protected bool IsTargetVisible()
		{
			UITexture pUITexture = GetUITexture();
			return pUITexture != null && pUITexture.isVisible;
		}
		
		/// <summary>
		/// The UITexture is looked up once and then cached. With a null target, the previously
		/// cached value is returned, or null if none was found.
		/// </summary>
		public UITexture 			GetUITexture()
		{
			if(m_Target != null)
			{
				if(m_pTexture == null)
					m_pTexture = m_Target.GetComponent<UITexture>();
			}
			return m_pTexture;
		}
	}
}
