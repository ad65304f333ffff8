/*
 * Builds the list of steps for each tutorial type from a lazily created singleton. Every list
 * built here holds one TutorialSettings, with its text looked up in Lokaki by index and an offset
 * that places the message. The power-up types share one builder and the two shop types share
 * another. A type with no case returns null. Each call creates new objects, so the one-shot
 * callbacks on a step are never shared between runs.
 */
using UnityEngine;
using Solmevio.Localization;

public class TutorialSettingsFactory
{
    private static TutorialSettingsFactory m_instance;

    public static TutorialSettingsFactory GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new TutorialSettingsFactory();
        }
        return m_instance;
    }

    /// <summary>
    /// After this, the next GetInstance creates a new factory.
    /// </summary>
    public static void Clear()
    {
        m_instance = null;
    }

    public TutorialSettings[] GetTutorialBlock(TUTORIAL_TYPE eType)
    {
        TutorialSettings[] aTutorialBlock = null;
        switch (eType)
        {
            case TUTORIAL_TYPE.PowerUpSkip:
                aTutorialBlock = GetTutorialPowerUp(POWER_UP.Skip);
                break;
            case TUTORIAL_TYPE.PowerUpBonusTime:
                aTutorialBlock = GetTutorialPowerUp(POWER_UP.BonusTime);
                break;
            case TUTORIAL_TYPE.PowerUpEliminate:
                aTutorialBlock = GetTutorialPowerUp(POWER_UP.Eliminate);
                break;
            case TUTORIAL_TYPE.PowerUpTip:
                aTutorialBlock = GetTutorialPowerUp(POWER_UP.Tip);
                break;
            case TUTORIAL_TYPE.CollectionItem:
                aTutorialBlock = GetTutorialCollectionItem();
                break;
            case TUTORIAL_TYPE.ShopCoin:
                aTutorialBlock = GetTutorialShop(eType);
                break;
            case TUTORIAL_TYPE.ShopEnergy:
                aTutorialBlock = GetTutorialShop(eType);
                break;
        }
        return aTutorialBlock;
    }

    protected TutorialSettings[] GetTutorialPowerUp(POWER_UP ePowerup)
    {
        // The text index is 164 plus the power-up's enum value, so a value of 2 reads entry 166.
        const int TEXT_INDEX = 164;
        Vector3 vMessageOffset = new Vector3(0, 450f);
        OktColor vColor = (OktColor)QuizUtility.GetPowerupColor(ePowerup);
        string sMessage = Lokaki.GetText(TEXT_INDEX + (int)ePowerup);
        // The name comes from the enum name, for example "PowerUpSkip_WaitTap".
        string sName = string.Format("PowerUp{0}_WaitTap", ePowerup.ToString());
        // Update text with Rich-Text-Colored-Tag
        sMessage = UtilityScript.ReplaceOneOccurrance(sMessage, "[-]", "[" + vColor.ToHex() + "]");

        TutorialSettings[] settings = {
			 new TutorialSettings(sName).
                SetMessage(sMessage, vMessageOffset)
			};
        return settings;
    }

    /// <summary>
    /// The CollectionItem step uses text 168 with the message offset to y = 530.
    /// </summary>
    protected TutorialSettings[] GetTutorialCollectionItem()
    {
        const int TEXT_INDEX = 168;
        string sMessage = Lokaki.GetText(TEXT_INDEX);
        Vector3 vMessageOffset = new Vector3(0.0f, 530.0f);

        TutorialSettings[] settings = 
        {
			 new TutorialSettings("CollectionItem_WaitTap")
                .SetMessage(sMessage, vMessageOffset),
            
        };

        return settings;
    }

    private TutorialSettings[] GetTutorialShopEnergy()
    {
        const int TEXT_INDEX = 258;
        string sMessage = Lokaki.GetText(TEXT_INDEX);
        Vector3 vMessageOffset = new Vector3(0.0f, 530.0f);

        TutorialSettings[] settings = 
        {
			 new TutorialSettings("ShopEnergy_WaitTab")
                .SetMessage(sMessage, vMessageOffset),
            
        };

        return settings;
    }

    /// <summary>
    /// ShopCoin uses text 258 at y = -236. Any other type, which here is ShopEnergy, uses text 259
    /// at y = -186.
    /// </summary>
    private TutorialSettings[] GetTutorialShop(TUTORIAL_TYPE eType)
    {
        if (eType == TUTORIAL_TYPE.ShopCoin)
        {
            const int TEXT_INDEX = 258;
            string sMessage = Lokaki.GetText(TEXT_INDEX);
            Vector3 vMessageOffset = new Vector3(0.0f, -236.0f);

            TutorialSettings[] settings =
            {
			    new TutorialSettings("ShopCoin_Step")
                    .SetMessage(sMessage, vMessageOffset),
            };

            return settings;
        }
        else
        {
            const int TEXT_INDEX = 259;
            string sMessage = Lokaki.GetText(TEXT_INDEX);
            Vector3 vMessageOffset = new Vector3(0.0f, -186.0f);

            TutorialSettings[] settings =
            {
			    new TutorialSettings("ShopEnergy_Step")
                    .SetMessage(sMessage, vMessageOffset),
            };

            return settings;
        }
    }
}
