/*
 * Keeps a group of tab buttons with one tab selected. OnStart collects the child UIOktTab
 * components as the tab list and selects m_defaultTab, and OnClickTab selects the tab that was
 * clicked. Each tab and its label get style index 0 when selected and 3 otherwise.
 */
using System;
using UnityEngine;
using Solmevio.UI;

public class UIOktTabManager : UIWidget
{
    private System.Action<int> m_delOnTabChanged;
    [SerializeField]
    private UIOktButton[] m_Tabs;

    [HideInInspector]
    public UIOktButton m_defaultTab;

	[SerializeField]
	private bool m_bDisableSelected;

	private System.Action<string> m_OnTabClickedEvent;

	private EventDelegate m_delOnClickTab;

	public void SetTabs(UIOktButton[] tabs)
	{
		m_Tabs = tabs;
	}

	protected override void OnStart()
	{
		base.OnStart();
		// Overwrites any serialized m_Tabs, so only child UIOktTab components take part.
		SetTabs(transform.GetComponentsInChildren<UIOktTab>());

		if (m_defaultTab != null)
		{
			SetTabEnabled(m_defaultTab);
		}
	}

	public void SetTabEnabled(UIOktButton btn)
	{
		for( int i=0; i< m_Tabs.Length ; i++ )
		{
			// State index 0 marks the selected tab and 3 the others. With m_bDisableSelected set,
			// the selected button is disabled and all others are enabled. Without it, the tabs are
			// put in the Normal or Disabled visual state instead.
			int iTabState = 0;
			if (btn != null && ReferenceEquals(m_Tabs[i], btn))
			{
				if (m_bDisableSelected)
				{
					btn.isEnabled = false;
					iTabState = 0;
				}
				else
				{
					m_Tabs[i].SetState(UIButtonColor.State.Normal, true);
					m_Tabs[i].ApplyStyleIndex(0);
					iTabState = 0;
				}
			}
			else
			{
				if (m_bDisableSelected)
				{
					m_Tabs[i].isEnabled = true;
					iTabState = 3;
				}
				else
				{
					m_Tabs[i].SetState(UIButtonColor.State.Disabled, true);
				m_Tabs[i].ApplyStyleIndex(3);
					iTabState = 3;
				}
			}
			// Update label
			UIOktLabel pLabel = m_Tabs[i].m_pTextLabel;
			if (pLabel != null)
			{
                // The sub-style is looked up on the clicked button's style, not on each tab's own
                // style. If a sub-style exists for the state, the label switches to it at index 0.
                // Otherwise the label's current style is applied at iTabState. A null btn treats
                // every tab as unselected.
                SpriteStyle pStyle = btn != null ? Solmevio.UI.SpriteStyleManager.GetInstance().GetStyle(btn.GetStyleName()) : null;
                if (pStyle != null && pStyle.HasSubStyle(iTabState))
                {
                    pLabel.SetStyle(pStyle.GetSubStyle(iTabState));
                    pLabel.ApplyStyleIndex(0);
                } else
				    pLabel.ApplyStyleIndex(iTabState);
			}
		}
	}

	public void OnClickTab(UIOktButton btn)
	{
		SetTabEnabled(btn);
	}	
    public void AddOntabChangeEvent(Action<int> delOnChangeTab)
    {
        // Null listeners are ignored.
        if (delOnChangeTab != null )
            m_delOnTabChanged += delOnChangeTab;
    }
}
