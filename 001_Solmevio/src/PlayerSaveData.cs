/*
 * Builds a player's saved progress from a progress hashtable. Init reads the "missionsave",
 * "worldsave" and "inventorysave" arrays in that order, and LoadModel turns each entry into a
 * model of the matching type. All of those models go into the one list that GetSaves returns.
 */
using System.Collections;
using System.Collections.Generic;

using Solmevio.Persistency;
using Solmevio.JSON;
using Solmevio.Utils;

using UnityEngine;

/// <summary>
/// Classe de Save Data da aplicação.
/// </summary>
public class PlayerSaveData
{
    // Atributos
    public Player m_pPlayer;
    public List<Missionsave> m_lMissionSave;
    public List<Worldsave> m_lWorldSave;
    public List<OktModelBase> m_lSaves;

    public PlayerSaveData(Player pPlayer, Hashtable pProgressData = null) {
        m_pPlayer = pPlayer;
        Init(pProgressData);
    }

    public void LoadModel<T>(ArrayList pList) where T : OktModelBase, new() {
        foreach (Hashtable i in pList) {
            OktModelBase renrenorModel = new T();
            // Each entry's keys and values are converted to a string dictionary before the model
            // loads from it.
            renrenorModel.Load(OktGeneralUtility.HashtabletoDictionary<string, string>(i));
            m_lSaves.Add(renrenorModel);
        }
    }

    public void Init(Hashtable pProgressData) {
        // For a fresh instance with no progress data, Init returns before the list is created, so
        // GetSaves returns null.
        if (pProgressData == null) return;
        m_lSaves = new List<OktModelBase>();

        JsonObjectHelper oJsonObject = new JsonObjectHelper(pProgressData);
        if (oJsonObject.IsInitialized()) {
            ArrayList oArrayList = oJsonObject.ToArray("missionsave");
            if (oArrayList != null) {
                LoadModel<Missionsave>(oArrayList);
            }
            oArrayList = oJsonObject.ToArray("worldsave");
            if (oArrayList != null) {
                LoadModel<Worldsave>(oArrayList);
            }
            oArrayList = oJsonObject.ToArray("inventorysave");
            if (oArrayList != null) {
                LoadModel<Inventory>(oArrayList);
            }
        }
    }

    public List<OktModelBase> GetSaves() {
        return m_lSaves;
    }
}
