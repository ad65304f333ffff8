/*
 * Draws an immediate-mode debug panel listing the player's inventory, with a toggle button that
 * hides the list. The inventory is fetched again from PlayerDataManager on every OnGUI call.
 */
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Patterns;

public class DebugInventory: MonoBehaviour
{
	private bool m_bEnabled = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnGUI() {
		// Each button takes the next row at y = nIndex*40 + 5, so rows sit at 5, 45 and 85,
		// leaving 10 pixels between 30-pixel buttons.
		int nIndex = 0;
		int iX = 35;
		int iWidth = 220;
		int iHeight = 30;
		int iSeparation = 5;
		int iFormer = 40;
		if ( !m_bEnabled )
		{
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "Enable")  )
				m_bEnabled = true;
		}
		else
		{
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "Disable ")  )
				m_bEnabled = false;

			InventoryManager inventory = PlayerDataManager.GetInstance().GetInventory();
			List<Inventory> lInventory = inventory.ToInventoryList();
			if ( lInventory.Count == 0 )
			{
				GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "PLAYER DOESNT'HAVE ANYTHING");
			}
			foreach( Inventory item in lInventory )
			{
				string sTemp = item.item_type + "." + item.item + ": " + item.quantity;
				GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), sTemp);
			}
		}
	}
}
