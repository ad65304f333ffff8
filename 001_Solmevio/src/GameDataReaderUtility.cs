/*
 * Reads game configuration XML fetched through GameDataDownloader and turns it into typed data
 * such as defines values, shop and store products, level tables, country records, offers and
 * minigame settings. GetXMLDoc is the single entry point for raw documents, and each reader method
 * builds its result from the returned XmlDocument. Two static dictionaries shared by all callers
 * hold cached documents and cached results, so repeated calls skip downloading and parsing.
 * ClearCache empties both, and the next call of any reader fetches and parses again.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System;
using Solmevio.XML;
using Solmevio.Localization;
using Solmevio.AdSystem.Config;
using System.Xml.Linq;
using Solmevio.Store;

public abstract class GameDataReaderUtility
{
	private const string UNDEFINED_TYPE = "Undefined";
	/// <summary>
	/// Parsed results keyed by a per-method string. A null value is stored too, so a lookup that
	/// found nothing returns null again without rescanning until ClearCache.
	/// </summary>
	protected static readonly Dictionary<string, object> m_dCache = new Dictionary<string, object>();
	/// <summary>
	/// Parsed documents keyed by file name. A missing file is stored as null when caching was
	/// requested.
	/// </summary>
	protected static readonly Dictionary<string, XmlDocument> m_dCacheXmlDoc = new Dictionary<string, XmlDocument>();

	protected GameDataReaderUtility()
	{
	}

	/**
	 * get gamedata (define File)
	 */
	protected static XmlDocument GetXMLDoc(string sFileName, bool bFromCache = false)
	{
		XmlDocument pXmlDoc;

		// cached XmlDocument?
		if (bFromCache && m_dCacheXmlDoc.TryGetValue(sFileName, out pXmlDoc))
		{
			return pXmlDoc;
		}


		// A null content means the downloader has no such file. A warning is logged and null is
		// returned to the caller.
		string content = GameDataDownloader.GetInstance().GetFile(sFileName);
		if (content == null)
		{
			Debug.LogWarning("XML: Resource not found: " + sFileName);
			pXmlDoc = null;
		}
		else
		{
			pXmlDoc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities that the content
			// refers to.
			pXmlDoc.XmlResolver = null;
			pXmlDoc.LoadXml(content);
		}

		// cache XmlDocument?
		if (bFromCache)
		{
			// Runs even when pXmlDoc is null, so later cached calls return null for that file
			// without asking the downloader again.
			m_dCacheXmlDoc[sFileName] = pXmlDoc;
		}

		return pXmlDoc;
	}

	protected static XmlNodeList GetXMLNodeList(string sName, bool bFromCache = false)
	{
		// The file name is the tag plus "Configs". For example, "Country" reads the file
		// "CountryConfigs" and returns its "Country" elements.
		XmlDocument pDoc = GetXMLDoc(sName + "Configs", bFromCache);

		if (pDoc != null)
		{
			return pDoc.GetElementsByTagName(sName);
		}
		return null;
	}

	public static void ClearCache()
	{
		m_dCache.Clear();
		m_dCacheXmlDoc.Clear();
	}

	/**
	 * definesdatei auslesen
	 */
	public static string GetDefsValue(GameDataDownloader.FILES eFile, string sKey)
	{
		string sValue = null;

		// check cache for entry
		string sCacheKey = eFile.ToString() + sKey;
		object sInternValue = null;
		if (m_dCache.TryGetValue(sCacheKey, out sInternValue))
		{
			if (sInternValue != null)
			{
				sValue = sInternValue.ToString();
			}
			return sValue;
		}



		XmlDocument pDoc = GetXMLDoc(eFile.ToString(), true);
		// Only the first element with the key as its tag name is used, and its InnerText includes
		// the text of all its children.
		XmlNode pNode = pDoc.GetElementsByTagName(sKey).Item(0);
        if (pNode != null)
        {
			sValue = pNode.InnerText;
        }

		// Stored even when null, so an absent key is not looked up in the document again.
		m_dCache[sCacheKey] = sValue;
		return sValue;

	}


	public static string GetPlayerDefsValue(PLAYER_SUBSCRIPTION eSubscription, string sKey)
	{
		GameDataDownloader.FILES eFile;
		switch (eSubscription)
		{
			case PLAYER_SUBSCRIPTION.Normal:
				{
					eFile = GameDataDownloader.FILES.PlayerDefsNormal;
					break;
				}
			case PLAYER_SUBSCRIPTION.Vip:
				{
					eFile = GameDataDownloader.FILES.PlayerDefsVip;
					break;
				}
			case PLAYER_SUBSCRIPTION.Trial:
				{
					eFile = GameDataDownloader.FILES.PlayerDefsTrial;
					break;
				}
			// Any subscription value not listed falls back to the normal player defines file.
			default: 
				{
					eFile = GameDataDownloader.FILES.PlayerDefsNormal;
					break;
				}
		}

		return GetDefsValue(eFile, sKey);
	}

	public static MapStyleData GetMapStyle(int iId)
	{
		MapStyleData pData = null;
		XmlDocument pDoc = GetXMLDoc("MapStyle", true);
		XmlNodeList ptMapNodes = pDoc.GetElementsByTagName("Map");
		// Linear scan returning the first Map whose numeric id matches. int.Parse throws on an id
		// attribute that is not an integer. The MapStyleData itself is not cached, only the
		// document.
		for (int i = 0; i < ptMapNodes.Count; i++)
		{
			XmlNode pNode = ptMapNodes[i];
			XmlAttribute pId = pNode.Attributes["id"];
			if (pId != null)
			{
				int iValue = int.Parse(pId.InnerText);
				if (iValue == iId)
				{
					pData = new MapStyleData();
					pData.SetXmlNode(pNode);
					break;
				}
			}

		}

		return pData;

	}

	public static XmlDocument GetIAPInfoXML()
	{
		// cached?
		string sKey = "IAPInfoXML";
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			return (XmlDocument)pValue;
		}
		
		// Returns before caching anything, so a call made after the downloader becomes ready still
		// loads the document.
		if (!GameDataDownloader.GetInstance().IsReady())
			return null;

		XmlDocument xmlDoc = GetXMLDoc("IAPInfo", true);
		m_dCache.Add(sKey, xmlDoc);
		return xmlDoc;
	}

	public static List<OktStoreProduct> GetIAPInfo()
	{
		// cached?
		string sKey = "IAPInfo";
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			return (List<OktStoreProduct>)pValue;
		}

		XmlDocument xmlDoc = GetXMLDoc("IAPInfo", true);

		if (xmlDoc != null)
		{
			List<OktStoreProduct> productData = new List<OktStoreProduct>();
			XmlNodeList products = xmlDoc.GetElementsByTagName("Product");

			for(int i = 0; i < products.Count; i++)
			{
				OktStoreProduct productStorage = new OktStoreProduct();
				// Product elements must carry name, type and identifier attributes, because the
				// Value access has no null check.
				productStorage.SetProductHeader(products[i].Attributes["name"].Value, 
			                                products[i].Attributes["type"].Value, 
				                             products[i].Attributes["identifier"].Value);
			
			
				List<string> alreadyChecked = new List<string>(new string[]{ "name", "type", "identifier" });
				for(int k = 0; k < products[i].Attributes.Count; k++)
				{
					XmlAttribute attribute = products[i].Attributes[k];
				
					if(alreadyChecked.Contains(attribute.Name))
						continue;
				
					// Every other attribute is copied onto the product by its own name through the
					// indexer.
					productStorage[attribute.Name] = attribute.Value;
				}
			
				productData.Add(productStorage);
			}

			// Only a successfully loaded list is cached. When the document is missing, null is
			// returned and the next call tries again.
			m_dCache.Add(sKey, productData);
			return productData;
		}

		return null;
	}

	public static ShopItemData GetShopItemData(ITEM_TYPE eItemType, SHOP_ITEM_CURRENCY eCurrency = SHOP_ITEM_CURRENCY.IAP)
	{
		ShopItemData[] ptItems = GetAllShopItemData(eItemType);
		if (ptItems != null)
		{
			for (int i=0; i<ptItems.Length; i++)
			{
				// Returns the first entry in sorted order whose currency matches, or null when
				// none match or the file is missing.
				if(ptItems[i].GetItemCurrency() == eCurrency)
				{
					return ptItems[i];
				}
			}
		}
		return null;
	}

	/**
	 * Laedt alle IAP Informationen fuer die Items einer uebergebenen Itemklasse (ITEM_TYPE_...)
	 */
	public static ShopItemData[] GetAllShopItemData(ITEM_TYPE eType)
	{
		// Loaded without the document cache, so each call parses ShoppingInfo again.
		XmlDocument xmlDoc = GetXMLDoc("ShoppingInfo", false);

		if (xmlDoc != null)
		{
			List<ShopItemData> lItems = new List<ShopItemData>();
			XmlNodeList listOfItems = xmlDoc.GetElementsByTagName("item");
			for(int i = 0; i < listOfItems.Count; i++)
			{
				if(listOfItems[i].Attributes["item_type"] != null)
				{
					string sType = listOfItems[i].Attributes["item_type"].InnerText;
					// Items whose item_type is missing or is not an exact enum member name are
					// skipped rather than failing the parse.
					if(Enum.IsDefined(typeof(ITEM_TYPE), sType))
					{
						ITEM_TYPE eItemType = (ITEM_TYPE)Enum.Parse(typeof(ITEM_TYPE), sType);
				
						if(eItemType == eType)
						{
							ShopItemData pShopItem = new ShopItemData();
							pShopItem.SetAttributes(listOfItems[i].Attributes);
							lItems.Add(pShopItem);
						}
					}
				}
			}

			// The order comes from the default comparer of ShopItemData.
			lItems.Sort();

			return lItems.ToArray();
		}

		return null;
	}

	/**
	 * Laedt die Level Datei
	 */
	public static LevelData[] GetLevelExperience()
	{
		LevelData[] levelData = null;
		string sKey = "PlayerLevel";
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			if (pValue != null)
			{
				levelData = (LevelData[])pValue;
			}
			return levelData;
		}

		XmlDocument xmlDoc = GetXMLDoc("PlayerLevel", true);

		if (xmlDoc != null)
		{
			XmlNodeList levelsXml = xmlDoc.GetElementsByTagName("Item");
			List<LevelData> lLevelList = new List<LevelData>(levelsXml.Count);

			for (int i = 0; i < levelsXml.Count; i++)
			{
				XmlNode levelXml = levelsXml[i];

				int iLevel = 0;
				int iExp = 0;
				int iReward = 0;

				// A missing numeric value leaves the field at 0, because TryParse sets its out
				// value to 0 on failure.
				int.TryParse(levelXml.Attributes["iLevel"].InnerText, out iLevel);
				int.TryParse(levelXml.Attributes["iExp"].InnerText, out iExp);
				int.TryParse(levelXml.Attributes["iReward"].InnerText, out iReward);

				LevelData cLevelData = new LevelData(iLevel, iExp, iReward);
				lLevelList.Add(cLevelData);
			}

			// Sorted by level ascending, so the array order follows level numbers whatever their
			// order in the file.
			lLevelList.Sort(delegate(LevelData x, LevelData y) { return x.GetLevel().CompareTo(y.GetLevel()); });

			levelData = lLevelList.ToArray();

		}

		m_dCache[sKey] = levelData;
		return levelData;
	}


	public static AdSystemConfig GetAdSystemConfig()
	{
		XmlDocument xmlDoc = GetXMLDoc(GameDataDownloader.FILES.AdSystemConfig.ToString(), true);
		AdSystemConfig cConfig = null;
		using (XmlNodeReader xnr = new XmlNodeReader(xmlDoc))
		{
			// MoveToContent positions the reader on the root element so XDocument.Load starts
			// there.
			xnr.MoveToContent();
			XDocument xd  = XDocument.Load(xnr);
			cConfig = new AdSystemConfig(xd);
		}

		return cConfig;
	}

	public static CountryData[] GetCountryDataAll()
	{
		CountryData[] listCountryIDs = null;

		// cached?
		string sKey = "GetCountryDataAll";
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			if (pValue != null)
			{
				listCountryIDs = (CountryData[])pValue;
			}
			return listCountryIDs;
		}


		XmlDocument xmlDoc = GetXMLDoc(GameDataDownloader.FILES.CountriesConfig.ToString(), true);
		XmlNodeList elemList = xmlDoc.GetElementsByTagName("Country");
		// The array matches the Country element count and keeps document order.
		listCountryIDs = new CountryData[elemList.Count];

		for (int i = 0; i < elemList.Count; i++)
		{
			CountryMetaData cData = new CountryMetaData();
			cData.SetXmlNode(elemList[i]);
			listCountryIDs[i] = cData.ToCountryData();
		}

		m_dCache[sKey] = listCountryIDs;
		return listCountryIDs;
	}

	public static CountryData GetCountryData(int iCountryId)
	{
		CountryData countryData = null;
		// Linear search through the cached array. Returns null when no country has that id.
		foreach (CountryData countryID in GetCountryDataAll())
		{
			if (countryID.Id == iCountryId)
			{
				countryData = countryID;
				break;
			}
		}
		return countryData;
	}

	public static string GetCountryFlagResourceName(int iCountryId)
	{
		XmlDocument xmlDoc = GetXMLDoc(GameDataDownloader.FILES.CountriesConfig.ToString(), true);

		using (XmlNodeReader xnr = new XmlNodeReader(xmlDoc))
		{
			xnr.MoveToContent();
			XDocument xd  = XDocument.Load(xnr);

			foreach (XElement element in xd.Element("CountriesConfig").Descendants("Country"))    
			{
				// Compares strings, so an id written as "007" does not match 7.
				if (element.Attribute("id").Value == iCountryId.ToString())
				{
					XAttribute flagAbr = element.Attribute("flag");
					if (flagAbr != null)
						return flagAbr.Value;
				}
			}

		}
		
		// Returned both when no country matches and when the matching one has no flag attribute.
		return "notfound";
	}

	public static string GetCountryFlagResourcePath(int iCountryId)
	{
		string sCountryAbbrevation = GetCountryFlagResourceName(iCountryId);
		// Appends the abbreviation directly. The fallback gives
		// "Images/Flags/Sprite_Countrynotfound".
		string sResourcePath = "Images/Flags/Sprite_Country" + sCountryAbbrevation;
		return sResourcePath;
	}

	public static int GetCountryLokakiId(int iCountryId)
	{
		XmlDocument xmlDoc = GetXMLDoc(GameDataDownloader.FILES.CountriesConfig.ToString(), true);
		// Stays -1 when no matching country has a lokaki attribute. A matching one without the
		// attribute does not stop the loop.
		int iLokakiId = -1;
		
		using (XmlNodeReader xnr = new XmlNodeReader(xmlDoc))
		{
			xnr.MoveToContent();
			XDocument xd = XDocument.Load(xnr);
			
			foreach (XElement element in xd.Element("CountriesConfig").Descendants("Country"))    
			{
				string sCountryId = iCountryId.ToString();
				if (element.Attribute("id").Value == sCountryId)
				{
					XAttribute cLokakiIdAttr = element.Attribute("lokaki");
					if (cLokakiIdAttr != null)
					{
						string sLokakiId = cLokakiIdAttr.Value;
						// A non-numeric lokaki value yields 0, not -1.
						Int32.TryParse(sLokakiId, out iLokakiId);
						break;
					}
				}
			}
			
		}
		
		return iLokakiId;
	}

	public static List<OfferItemData> GetOffersInfo()
	{
		// cached?
		string sKey = "OffersInfo";
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			return (List<OfferItemData>)pValue;
		}

		// While the downloader is not ready, null is returned. The built list is not stored in
		// m_dCache, so each call rebuilds it.
		if (!GameDataDownloader.GetInstance().IsReady())
			return null;

		XmlDocument xmlDoc = GetXMLDoc("OfferPopup", true);
		XmlNodeList listOfOffers = xmlDoc.GetElementsByTagName("Offer");

		List<OfferItemData> m_items = new List<OfferItemData>();
		for (int i = 0; i < listOfOffers.Count; i++)
		{
			OfferItemData item = new OfferItemData(listOfOffers[i]);
		    
			// Offers flagged as rejected are logged and left out of the returned list.
			if(!item.IsRejected())
				m_items.Add(item); 
			else
				Debug.LogError(item.GetId() + " was rejected due to invalid items");
		}
		return m_items;
	}

	protected static T[] LoadXmlDatas<T>(string sFileName) where T : BaseXMLData, new()
	{
		T[] pDatas = null;

		// cached?
		string sKey = typeof(T) + sFileName;
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			if (pValue != null)
			{
				pDatas = (T[])pValue;
			}
			return pDatas;
		}


		XmlDocument xmlDoc = GetXMLDoc(sFileName);
		// Expects data elements whose tag name equals the file name, for example MinigameSettings
		// elements inside the MinigameSettings file.
		XmlNodeList pTypeNodes = xmlDoc.GetElementsByTagName(sFileName);
		List<T> lDatas = new List<T>(pTypeNodes.Count);
		for (int i = 1; i < pTypeNodes.Count; i++)
		{
			T pData = new T();
			pData.SetXmlNode(pTypeNodes[i]);
			lDatas.Add(pData);
		}
		pDatas = lDatas.ToArray();

		m_dCache[sKey] = pDatas;
		return pDatas;
	}

	protected static T LoadXmlData<T>(string sFileName, string sNodeName) where T : BaseXMLData, new()
	{
		T pData = default(T);

		// cached
		string sKey = typeof(T) + sFileName + "." + sNodeName;
		object pValue = null;
		if (m_dCache.TryGetValue(sKey, out pValue))
		{
			if (pValue != null)
			{
				pData = (T)pValue;
			}
			return pData;
		}


		XmlDocument xmlDoc = GetXMLDoc(sFileName);
		XmlNodeList pTypeNodes = xmlDoc.GetElementsByTagName(sFileName);
		for (int i = 0; i < pTypeNodes.Count; i++)
		{
			XmlNode pNode = pTypeNodes[i];
			// The entry is chosen by exact, case-sensitive match of its name attribute. Elements
			// without that attribute are skipped.
			XmlAttribute pName = pNode.Attributes["name"];
			if (pName != null)
			{
				string sValue = pName.Value;
				if (sValue == sNodeName)
				{
					T pModel = new T();
					pModel.SetXmlNode(pTypeNodes[i]);
					pData = pModel;
					break;
				}
			}

		}

		m_dCache[sKey] = pData;
		return pData;
	}


	/**
	 * Returns all Minigames aka "Battle Styles (TD, EC, SOUNDDEFENCE)
	 * return MinigameData[]
	 */
	public static MinigameData[] GetMinigameDataAll()
	{
		return LoadXmlDatas<MinigameData>(GameDataDownloader.FILES.MinigameSettings.ToString());
	}

	/**
	 * Returns a specific Minigame aka "Battle Style (TD, EC, SOUNDDEFENCE)
	 * return MinigameData
	 */
	public static MinigameData GetMinigameData(string sMinigameName)
	{
		return LoadXmlData<MinigameData>(GameDataDownloader.FILES.MinigameSettings.ToString(), sMinigameName);
	}

}
