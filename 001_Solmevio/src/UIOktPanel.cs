/*
 * Base for UI panels driven by a UIPanel on the same GameObject. Subclasses supply the open, close
 * and animation state. The base forwards each lifecycle hook to the TriggerManager singleton,
 * loads panel prefabs from Resources by type, and caches the screen extents scaled to UI units.
 */
using Solmevio.Patterns;
using OktUtil;
using System;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public abstract class UIOktPanel : Solmevio.Utils.AutoReferenceMonoBehaviour
{
    [SerializeField]
    [Solmevio.Utils.IgnoreAutoReferenceAttribute]
    UIPanel m_pPanel;

    /// <summary>
    /// Filled on the first GetScreenExtents call and never cleared here, so later screen size
    /// changes are not reflected.
    /// </summary>
    protected Vector3? m_vScreenExtents = null;

    public abstract bool IsOpen();

    public abstract bool IsAnimating();

    public abstract void Open();

    public abstract bool Close();

    protected virtual void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor, which fills the
        // serialized reference up front.
        m_pPanel = GetPanel();
    }

    public UIPanel GetPanel()
    {
        // Lazy fallback for the case where the serialized reference was never set.
        if (m_pPanel == null)
        {
            m_pPanel = gameObject.GetComponent<UIPanel>();
        }
        return m_pPanel;
    }

    protected virtual void OnWake() 
    {
        // Each hook passes this panel to TriggerManager, so an override that skips the base call
        // stops that trigger.
        SingletonClass<TriggerManager>.GetInstance().TriggerOnPanelOnWake(this);
    }

    protected virtual void AfterWake()
    {
        SingletonClass<TriggerManager>.GetInstance().TriggerOnPanelAfterWake(this);
    }

    protected virtual void OnClose() 
    {
        SingletonClass<TriggerManager>.GetInstance().TriggerOnPanelOnClose(this);
    }

    protected virtual void OnSleep() 
    {
        SingletonClass<TriggerManager>.GetInstance().TriggerOnPanelOnSleep(this);
    }

    public static UIOktPanel GetPanelPrefab(Type type)
    {
        string resource = null;
        // The folder is chosen by subclass kind. For example, a type MyPopup deriving from UIPopup
        // loads "Prefabs/Popup/MyPopup". IsSubclassOf is false for the base type itself, so
        // passing UIWindow returns null.
        if (type.IsSubclassOf(typeof(UIWindow)))
        {
            resource = "Prefabs/Window/" + type.Name;
        }
        else if (type.IsSubclassOf(typeof(UIPopup)))
        {
            resource = "Prefabs/Popup/" + type.Name;
        }
        else if (type.IsSubclassOf(typeof(UIFrame)))
        {
            resource = "Prefabs/Frame/" + type.Name;
        }
        else
        {
            return null;
        }

        GameObject objPrefab = (GameObject)(Resources.Load(resource, typeof(GameObject)));
        if (objPrefab == null) return null;
        // Returns null when the prefab is missing or does not carry a component of the requested
        // type.
        Component compPrefab = objPrefab.GetComponent(type);
        if (compPrefab == null) return null;
        UIOktPanel prefabWindow = ((UIOktPanel)compPrefab);
        return prefabWindow;
    }

    public static T GetPanelPrefab<T>() where T : UIOktPanel
    {
        UIOktPanel comp = GetPanelPrefab(typeof(T));
        // Returns null instead of throwing when the loaded component is not a T.
        if (comp is T)
        { 
            return (T)comp;
        }
        return null;
    }

    public Vector3 GetScreenExtents()
    {
        if (!m_vScreenExtents.HasValue)
        {
            float fPixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment((GetPanel() as MonoBehaviour).gameObject);
            Vector2 vScreenSize = UtilityScript.GetApplicationScreenSize();

            // Size is scaled by the pixel adjustment and floored, and z stays 0. For example, an
            // adjustment of 1.5 on a 1024x768 screen gives 1536x1152.
            float fWidth = Mathf.Floor(fPixelSizeAdjustment * vScreenSize.x);
            float fHeight = Mathf.Floor(fPixelSizeAdjustment * vScreenSize.y);
            m_vScreenExtents = new Vector3(fWidth, fHeight);
        }
        return m_vScreenExtents.Value;
    }

}
