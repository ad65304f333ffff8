/*
 * Lays out a mission map as a zigzag spline that climbs upward, with one copy of a sample stage
 * view placed along it for each mission. Line settings (seeds, distance and amplitude ranges,
 * start point, curve offsets, shadow flag) are loaded from JSON by FromJson, reached through
 * SetMapStyle or DrawLine, and ToJson writes them back out. DrawLine runs Clear, CalcLength,
 * CalcNodes, CreateStageNodes and then CreateLineShadow if enabled, in that order: stage distances
 * set how long the spline must grow, and the spline must exist before stages can be placed on it.
 * Fixed seeds make the same settings produce the same layout every time. The lookup and friend
 * methods work on the views created by the last draw.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio.JSON;
using Solmevio.Utils;
using Random = UnityEngine.Random;

/**
*	Size the scenario horizontally and vertically by lines.
*/
public class MapLineGenerator : AutoReferenceMonoBehaviour, ILineDrawer, IJsonObject {
	/*Data to save*/

	//random distance between missions
	protected int m_iRandomSeedDistance;
	/// <summary>
	/// Min and max spacing between consecutive stages along the line, scaled by the object's x
	/// scale in CalcLength.
	/// </summary>
	protected Vector2 m_vRandomDistance;

	protected int m_iRandomSeedNodes;
	//starting point
	protected Vector3 m_vStartPosition;
	//random amplitude oftstage across the line
	protected Vector2 m_vRandomHorizontal;
	protected Vector2 m_vRandomVertical;
	//vector for curve
	protected Vector2 m_vCurve;
	//should draw shadow?
	protected bool m_bShadow;
	//line color
	protected Color m_cMainLine;
	//shadow color
	protected Color m_cShadowLine;

	/// <summary>
	/// Supplies the mission count and the MissionData assigned to each created stage view.
	/// </summary>
	protected WorldData m_pWorldData;
	//how many mission stages
	protected int m_iStageCount;

	/*json representation*/
	protected string m_sStageLineSetting;

	//all stages handled
	protected float[] m_vDistances;
	//all nodes throught
	protected Vector3[] m_vNodes;
	//total length
	protected float m_fLength;
	//whether we drawed lines at least once
	protected bool m_bInitialized;

	//the stage which will be duplicated
	[SerializeField] protected MissionDataView m_sampleStage;
	//the line
	[SerializeField] protected SplineTrailRenderer m_pLineRenderer;
	//the line shadow
	[SerializeField] protected SplineTrailRenderer m_pLineRendererShadow;


	//all stages
	protected MissionDataView[] m_vMissionDataView;

	/// <summary>
	/// Always writes version 1 with the long key names, so a FromJson of this output takes the
	/// version 1 branch.
	/// </summary>
	public string ToJson() {
		Hashtable hs = new Hashtable();
		hs.Add("version", 1);
		hs.Add("iSeedDistance", m_iRandomSeedDistance);
		hs.Add("vRandomDistance", m_vRandomDistance);
		hs.Add("iSeedNodes", m_iRandomSeedNodes);
		hs.Add("vStartPosition", m_vStartPosition);
		hs.Add("vRandomHorizontal", m_vRandomHorizontal);
		hs.Add("vRandomVertical", m_vRandomVertical);
		hs.Add("vCurve", m_vCurve);
		hs.Add("bShadow", m_bShadow);
		return LegacyMiniJSON.JsonEncode(hs);
	}

	public void FromJson(string sJson) {
		JsonObjectHelper pJson = new JsonObjectHelper(sJson);
		if (pJson.IsInitialized()) {
			int iVersion = pJson.GetInt("version", 0);
			// Version 1 uses long keys; any other version, including JSON with no "version" key
			// (read as 0), uses the short keys such as "iRSD" and "vSP".
			if (iVersion == 1) {
				m_iRandomSeedDistance = pJson.GetInt("iSeedDistance", 1);
				m_vRandomDistance = pJson.GetVector3("vRandomDistance");
				m_iRandomSeedNodes = pJson.GetInt("iSeedNodes", 1);
				m_vStartPosition = pJson.GetVector3("vStartPosition");
				m_vRandomHorizontal = pJson.GetVector3("vRandomHorizontal");
				m_vRandomVertical = pJson.GetVector3("vRandomVertical");

				if (pJson.ContainsKey("vCurve")) {
					m_vCurve = pJson.GetVector3("vCurve");
				} else {
					m_vCurve = new Vector2(0.1f, 0.11f);
				}
			} else {
				m_iRandomSeedDistance = pJson.GetInt("iRSD", 1);
				m_vRandomDistance = pJson.GetVector3("vRD");
				m_iRandomSeedNodes = pJson.GetInt("iRSN", 1);
				m_vStartPosition = pJson.GetVector3("vSP");
				m_vRandomHorizontal = pJson.GetVector3("vSH");
				m_vRandomVertical = pJson.GetVector3("vSV");

				if (pJson.ContainsKey("vC")) {
					m_vCurve = pJson.GetVector3("vC");
				} else {
					m_vCurve = new Vector2(0.1f, 0.11f);
				}
			}
			
			// Read the same way in both branches, so both key sets share the "bShadow" key.
			m_bShadow = pJson.GetBool("bShadow");
		}
	}

	/// <summary>
	/// A null style is ignored. This only stores colours and line settings and does not draw.
	/// </summary>
	public void SetMapStyle(MapStyleData pMapStyleData) {
		if (pMapStyleData != null) {
			m_cMainLine = pMapStyleData.GetColorMainLine();
			m_cShadowLine = pMapStyleData.GetColorShadowLine();

			m_sampleStage.SetThemeColor(pMapStyleData.GetColorThemeIcon());

			m_sampleStage.SetMinigameThemeColor(pMapStyleData.GetColorMinigameThemeIcon());

			FromJson(pMapStyleData.GetLineJson());

			m_sampleStage.SetUnlockedColors(new UnityEngine.Color[]{pMapStyleData.GetColorMissionLocked(),pMapStyleData.GetColorMissionComplete()});
		}
	}

	/// <summary>
	/// A null pData keeps the previous stage count. The line is redrawn unless bIgnoreApply is
	/// true.
	/// </summary>
	public void SetData(WorldData pData, bool bIgnoreApply) {
		m_pWorldData = pData;
		if (pData != null) {
			m_iStageCount = pData.GetMissionTotal();
		}
		if (!bIgnoreApply) {
			DrawLine();
		}
	}

	public void DrawLine(int iStages, string sDesignJson) {
		m_iStageCount = iStages;
		m_sStageLineSetting = sDesignJson;
		// Refuses to draw without settings, leaving the current fields and drawing untouched.
		if (String.IsNullOrEmpty(m_sStageLineSetting)) {
			Debug.LogError("Can't draw maps without a line style", gameObject);
			return;
		}

		FromJson(sDesignJson);

		DrawLine();
	}

	public void DrawLine() {
		// On the first call only, this does a two-stage draw from the current settings through
		// DrawLine(int, string). That call re-enters here with m_bInitialized already true, then
		// the saved count is restored and the real draw below follows.
		if (!m_bInitialized) {
			m_bInitialized = true;

			int temp = m_iStageCount;
			DrawLine(2, ToJson());
			//restore count
			m_iStageCount = temp;
		}
		// CalcLength writes index 0 of the distance array, so a count of zero must stop here.
		if (m_iStageCount <= 0) {
			Debug.LogError("Can't draw maps with 0 stages", gameObject);
			return;
		}
		Clear();
		CalcLength();
		CalcNodes();
		CreateStageNodes();
		if (m_bShadow) {
			CreateLineShadow();
		}
		// Reseeds the shared Random from the tick count so later users of Random do not continue
		// the fixed sequence seeded for layout.
		Random.seed = Environment.TickCount;
	}

	/// <summary>
	/// Destroys every stage view from the previous draw and hides the sample and both line
	/// renderers. CalcNodes and CreateLineShadow turn the renderers back on.
	/// </summary>
	public void Clear() {
		if (m_vMissionDataView != null) {
			for (int i = 0; i < m_vMissionDataView.Length; ++i) {
				if (m_vMissionDataView[i] != null) {
					Destroy(m_vMissionDataView[i].gameObject);
				}
			}
		}

		if (m_sampleStage != null) {
			m_sampleStage.gameObject.SetActive(false);
		}

		if (m_pLineRenderer != null) {
			m_pLineRenderer.Clear();
			m_pLineRenderer.gameObject.SetActive(false);
		}
		if (m_pLineRendererShadow != null) {
			m_pLineRendererShadow.Clear();
			m_pLineRendererShadow.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Builds cumulative stage distances from a fixed seed. For example, with 3 stages, range (600,
	/// 800), scale 1 and draws of 650 and 720, the distances are [0, 650, 1370] and m_fLength is
	/// 1370.
	/// </summary>
	protected void CalcLength() {
		int count = m_iStageCount;
		m_vDistances = new float[count];
		Random.seed = m_iRandomSeedDistance;
		float fDistance = 0.0f;
		m_vDistances[0] = 0.0f;

		Vector2 vRandomDistance = m_vRandomDistance * transform.lossyScale.x;
		
		for (int i = 1; i < count; ++i) {
			fDistance += Random.Range(vRandomDistance.x, vRandomDistance.y);
			m_vDistances[i] = fDistance;
		}
		m_fLength = fDistance;
	}

	/// <summary>
	/// Grows the spline one zigzag step at a time until its length passes m_fLength, so every stage
	/// distance lies on the line.
	/// </summary>
	protected void CalcNodes() {
		if (m_pLineRenderer == null) {
			return;
		}

		m_pLineRenderer.vertexColor = m_cMainLine;
		//clear animated line
		m_pLineRenderer.Clear();

		List<Vector3> pList = new List<Vector3>(m_iStageCount);
		CatmullRomSpline pLineSpline = m_pLineRenderer.spline;
		pLineSpline.Parametrize();

		Vector3 vCurrent = m_vStartPosition;
		Random.seed = m_iRandomSeedNodes;
		//just to make sure it wont be here forever
		int iLimit = 9988;
		int step = 0;
		float fTotalLength = m_fLength;
		Transform pParent = m_sampleStage.GetRoot();
		
		while (pLineSpline.Length() <= fTotalLength) {
			int idx = pLineSpline.NbSegments;
			
			if (step > 0) {
				float fRandomX = Random.Range(m_vRandomHorizontal.x, m_vRandomHorizontal.y);
				// Flipping the sign whenever the current x is positive alternates the sides.
				// Starting at x = 254, the next x is negative, e.g. -400, and the one after that
				// is positive again.
				if (vCurrent.x > 0f) {
					fRandomX *= -1;
				}
				float fRandomY = Random.Range(m_vRandomVertical.x, m_vRandomVertical.y);
				// Vertical offsets accumulate, so each step sits higher than the last by a value
				// within the vertical range.
				fRandomY += vCurrent.y;
				vCurrent.x = fRandomX;
				vCurrent.y = fRandomY;
			}
			Vector3 vPointGlobal = pParent.TransformPoint(vCurrent);
			Vector3 vCenterPoint = vPointGlobal;

			Vector3 vLeftPoint = vCenterPoint;
			// The curve offsets are applied after TransformPoint, so they are in world units. The
			// side is chosen from the local x, pulling the extra knots toward the centre.
			if (vCurrent.x > 0) {
				vCenterPoint.x -= m_vCurve.x;
			} else {
				vCenterPoint.x += m_vCurve.x;
			}
			// Every step after the first adds a knot below the point, and every step adds the
			// point and a knot above it. Each bend therefore has up to three knots.
			if (step > 0) {
				//curve...lame because it's a few points
				vLeftPoint = vCenterPoint;
				vLeftPoint.y -= m_vCurve.y;
				pList.Add(vLeftPoint);
				pLineSpline.knots.Add(new Knot(vLeftPoint));
			}
			pList.Add(vPointGlobal);
			pLineSpline.knots.Add(new Knot(vPointGlobal));

			//curve...lame because it's a few points
			Vector3 vRightPoint = vCenterPoint;
			vRightPoint.y += m_vCurve.y;
			pList.Add(vRightPoint);
			pLineSpline.knots.Add(new Knot(vRightPoint));
			
			// Re-parametrizes only the segments added in this step, from the segment count
			// recorded at the start of the step.
			pLineSpline.Parametrize(idx, pLineSpline.NbSegments);

			//if we are here for too long break...
			if (iLimit-- < 3) {
				break;
			}
			step++;
		}
		m_vNodes = pList.ToArray();
		//keep z so it won't be in wrong positions
		m_vNodes[0].z = m_pLineRenderer.transform.position.z;
		m_pLineRenderer.gameObject.SetActive(true);
		m_pLineRenderer.SetPoints(m_vNodes);
	}

	/// <summary>
	/// Places a copy of the sample stage for each distance and attaches it to the matching mission
	/// by index.
	/// </summary>
	protected void CreateStageNodes() {
		if (m_pLineRenderer == null) {
			return;
		}
		Transform pStageParent = gameObject.transform;
		Transform pParentSample = m_sampleStage.GetRoot();
		//if sample is in another z only, lets get this deep position
		float fSampleZ = m_sampleStage.transform.localPosition.z;
			
		int lastIndex = m_vDistances.Length - 1;
		//array for stages
		m_vMissionDataView = new MissionDataView[m_vDistances.Length];
		Vector3 maskOffset = Vector3.zero;
		MissionMapWindow window = UIWindowManager.GetWindow<MissionMapWindow>(true);
		if (window != null) {
			maskOffset = window.GetContainerOffset();
		}
		List<MissionData> missions = m_pWorldData != null ? m_pWorldData.GetMissions() : new List<MissionData>();
		for (int i = 0; i < m_vDistances.Length; ++i) {
			float nodePosition = 0f;
			Vector3 vPoint;
			// The last stage is not placed at its own distance. It sits at the midpoint of the
			// final two nodes, and its node position is the spline length minus the gap between
			// those nodes.
			if (i == lastIndex) {
				Vector3 vFirst = m_vNodes[m_vNodes.Length - 2];
				Vector3 vSecond = m_vNodes[m_vNodes.Length - 1];
				vPoint = UtilityScript.Vector3Center(vFirst, vSecond);
				float distance = Vector3.Distance(vFirst, vSecond);
				nodePosition = m_pLineRenderer.spline.Length() - distance;
			} else {
				nodePosition = m_vDistances[i];
				vPoint = m_pLineRenderer.spline.FindPositionFromDistance(nodePosition);
			}

			GameObject copy = NGUITools.AddChild(pStageParent.gameObject, m_sampleStage.gameObject);
			MissionDataView dataView = copy.GetComponent<MissionDataView>();
			copy.SetActive(true);
			// A stage with no matching mission is still created and numbered; only SetData is
			// skipped.
			if (i < 0 || i >= missions.Count) {
				Debug.LogWarning("Mission out of index: " + i);
			} else {
				MissionData mission = missions[i];
				dataView.SetData(mission);
			}
			dataView.SetStageNumber(i + 1);
			vPoint.z = fSampleZ;
			// Converts the world point into the sample's root space, then subtracts the map
			// window's container offset so views line up inside the window.
			vPoint = pParentSample.InverseTransformPoint(vPoint);
			vPoint.y -= maskOffset.y;
			copy.transform.localPosition = vPoint;
			dataView.SetNodePosition(nodePosition);
			m_vMissionDataView[i] = dataView;
		}
	}

	/// <summary>
	/// Draws a second line through the same nodes under the main line's parent, 20 units lower and
	/// 0.01 further back in z.
	/// </summary>
	protected void CreateLineShadow() {
		if (m_pLineRenderer == null) {
			return;
		}
		m_pLineRendererShadow.gameObject.SetActive(true);
		m_pLineRendererShadow.vertexColor = m_cShadowLine;
		m_pLineRendererShadow.SetPoints(m_vNodes);

		//copy and move to the back
		Transform shadowTransform = m_pLineRendererShadow.transform;
		shadowTransform.parent = m_pLineRenderer.transform.parent;
		shadowTransform.localScale = Vector3.one;

		Vector3 vCurrent = m_pLineRenderer.transform.localPosition;
		vCurrent.y += -20;
		vCurrent.z += 0.01f;
		shadowTransform.localPosition = vCurrent;
	}

	public Vector3 GetLineSize() {
		return m_pLineRenderer.GetComponent<Renderer>().bounds.size;
	}

#region TEST
	/// <summary>
	/// Times a 100-stage draw from short-key JSON, which has no "version" key and so goes through
	/// the short-key branch of FromJson.
	/// </summary>
	public void _test2() {
		string str = @"{""vSP"":[254, -1261, 0], ""vRD"":[600, 800], ""vSH"":[333, 541], ""iRSN"":400, ""iRSD"":400, ""vSV"":[155, 509], ""vC"":[0.100000001490116, 0.109999999403954]}";
		int count = 100;
		float before = Time.realtimeSinceStartup;
		DrawLine(count, str);
		float after = Time.realtimeSinceStartup;
		Debug.Log("Total:" + ((after - before) * 1000f) + "ms");
	}
	
	/// <summary>
	/// Sets the fields directly instead of loading JSON, so the curve and shadow settings keep
	/// whatever values they already have.
	/// </summary>
	public void _test() {
		m_iRandomSeedDistance = 400;
		m_vRandomDistance = new Vector2(600, 800);
		m_iRandomSeedNodes = 400;
		m_vStartPosition = new Vector3(254, -1261, 0);
		m_vRandomHorizontal = new Vector2(333, 541);
		m_vRandomVertical = new Vector2(155, 509);
		m_iStageCount = 10;
		m_vCurve = new Vector2(0.10f, 0.11f);
		DrawLine();
	}

	public void _testSetRandomSeed(int iSeed) {
		m_iRandomSeedDistance = iSeed;
		m_iRandomSeedNodes = iSeed;
	}
#endregion

	public MissionDataView[] GetMissionDataViewAll() {
		return m_vMissionDataView;
	}

	/// <summary>
	/// Linear search by mission id, skipping empty slots. Returns null when no view matches, and
	/// relies on a draw having created the view array.
	/// </summary>
	public MissionDataView GetMissionDataView(long iMissionId) {
		for (int i = 0; i < m_vMissionDataView.Length; ++i) {
			MissionDataView node = m_vMissionDataView[i];
			if (node != null) {
				if (node.GetData().GetMissionId() == iMissionId) {
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Scans from the last stage backwards, so it returns the highest-numbered unlocked stage.
	/// </summary>
	public MissionDataView GetMissionDataViewLastUnlocked() {
		for (int i = m_vMissionDataView.Length - 1; i >= 0; --i) {
			MissionDataView node = m_vMissionDataView[i];
			if (node != null) {
				if (node.GetData().IsUnlocked()) {
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A null array clears friends on every view. Otherwise players are sorted by current mission
	/// id and grouped, and each group goes to that mission's view in a single SetFriends call.
	/// </summary>
	public void SetFriends(PlayerData[] vPlayerData) {
		if (vPlayerData == null) {
			for (int i = 0; i < m_vMissionDataView.Length; ++i) {
				MissionDataView node = m_vMissionDataView[i];
				if (node != null) {
					node.SetFriends(null);
				}
			}
			return;
		}
		//order asc
		List<PlayerData> playerData = new List<PlayerData>(vPlayerData);
		playerData.Sort(delegate(PlayerData x, PlayerData y) {
    		return x.GetCurrentMission().CompareTo(y.GetCurrentMission());
		});
		PlayerData[] sorted = playerData.ToArray();

		List<PlayerData> collected = new List<PlayerData>(4);
		// Starts at -42 so the first player always opens a new group; the collected list is empty
		// at that point, so nothing is delivered.
		long currentMissionId = -42;
		//make one extra loop to collect the last one
		int value = sorted.Length + 1;
		for	 (int i = 0; i < value; ++i) {
			PlayerData pData = null;
			bool isLast = i == sorted.Length;
			if (!isLast) {
				pData = sorted[i];
			}

			//checking changes
			if (isLast || currentMissionId != pData.GetCurrentMission()) {
				//deliver and clear previous
				if (collected.Count > 0) {
					MissionDataView mission = GetMissionDataView(currentMissionId);
					if (mission != null) {
						mission.SetFriends(collected.ToArray());
					}
				}
				collected.Clear();
				//change control vars
				if (!isLast) {
					currentMissionId = pData.GetCurrentMission();
				}
			}

			if (!isLast && currentMissionId == pData.GetCurrentMission()) {
				//just add
				collected.Add(pData);
			}
		}
		
	}

	/// <summary>
	/// Uses the same world-to-local conversion and window offset as stage placement, so the result
	/// matches stage local positions. Returns zero when either the line renderer or the sample
	/// stage is unset.
	/// </summary>
	public Vector3 GetPositionAtDistance(float fDistance) {
		Vector3 vPosition = Vector3.zero;
		if (m_pLineRenderer != null && m_sampleStage != null) {
			vPosition = m_pLineRenderer.spline.FindPositionFromDistance(fDistance);

			Transform pMapHolder = m_sampleStage.GetRoot();
			vPosition = pMapHolder.InverseTransformPoint(vPosition);

			MissionMapWindow window = UIWindowManager.GetWindow<MissionMapWindow>(false);
			if (window != null) {
				vPosition.y -= window.GetContainerOffset().y;
			}
		}
		return vPosition;
	}
}
