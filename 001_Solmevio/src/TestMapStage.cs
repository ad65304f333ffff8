using UnityEngine;

/// <summary>
/// Debug scene that builds a stage map from the two input fields, stacks enough background tiles to
/// cover it and reports build time and frame rate.
/// </summary>
public class TestMapStage : MonoBehaviour
{
    public UIGrid m_pBackground;    
    public Transform m_sampleBackground;
    protected Transform[] m_vBackgrounds;
    public UIScrollView m_pScrollView;
    public MapLineGenerator m_pGenerator;
    public UIInput m_inputStages;
	public UIInput m_inputMap;
    /// <summary>
    /// Starting generator settings applied once in Start before the first map is built.
    /// </summary>
    public string m_sFirstJson = "{\"vSP\":[254, -1261, 0], \"vRD\":[600, 800], \"vSH\":[583, 651], \"iRSN\":1, \"iRSD\":1, \"vSV\":[255, 509], \"vC\":[0.12, 0.13]}";
    public float m_fDragFactor = 0.5f;
    public UILabel m_labelCreateTime;
	public UILabel m_labelFPS;

    // Use this for initialization
	public void Start () 
    {
        m_pGenerator.FromJson(m_sFirstJson);
		m_inputStages.value = "7";
		m_inputMap.value = "1";
        // Inputs are filled before CreateMap because it parses both fields as integers.
        CreateMap();
	}

    public void OnClickCreate()
    {
        CreateMap();
    }

    protected void CreateMap() 
    {
        // Unscaled real time, so the measured build time ignores Time.timeScale.
        float timeStart = Time.realtimeSinceStartup; 

        m_pGenerator.Clear();
        // Old map and backgrounds are removed first so a rebuild never stacks on the previous one.
        ClearBackground();

        // Reset scrollview's position
        m_pScrollView.ResetPosition();
        m_pScrollView.transform.localPosition = Vector3.zero;

        //Create map
        int vStages = int.Parse(this.m_inputStages.value);
		// int.Parse throws on empty or non-numeric input, which aborts the whole rebuild.
		int iMapSeed = int.Parse(this.m_inputMap.value);
		m_pGenerator._testSetRandomSeed(iMapSeed);
		// The generator's own settings, after the seed is set, are fed back as the JSON for
		// DrawLine.
		string sJson = m_pGenerator.ToJson();
		// The stages show the selected world's missions, as on the mission map.
		m_pGenerator.SetData(SinglePlayerModeManager.GetInstance().GetSelectedWorld(), true);
        m_pGenerator.DrawLine(vStages, sJson);

        //Create background
        CreateBackground();

        //Ref: http://www.tasharen.com/forum/index.php?topic=2741.0;
        m_pScrollView.ResetPosition();

        float timeEnd = Time.realtimeSinceStartup;
        // Seconds to milliseconds, e.g. 0.01234 s shows as "12.34ms".
        m_labelCreateTime.text = ((timeEnd - timeStart) * 1000).ToString("0.00") + "ms";
    }

    /// <summary>
    /// Destroys the tiles but keeps the array, so entries become destroyed objects that the null
    /// check below skips.
    /// </summary>
    public void ClearBackground()
    {
        if (m_vBackgrounds != null)
        {
            for (int i = 0; i < m_vBackgrounds.Length; i++)
            {
                if (m_vBackgrounds[i] != null)
                {
                    GameObject.Destroy(m_vBackgrounds[i].gameObject);
                }
            }
        }
    }

    public void CreateBackground()
    {
        // Tile size comes from the renderer bounds of the sample, in world units.
        MeshRenderer pBackground = m_sampleBackground.GetComponentInChildren<MeshRenderer>();
        if (pBackground != null)
        {
            //Get background size
            Vector3 vRealBackgroundSize = pBackground.bounds.size;

            //Calculate scale 
            float pScale = m_pScrollView.panel.root.transform.localScale.x;

            //Recalculate background size by current scale
            m_pBackground.cellHeight = vRealBackgroundSize.y / pScale;

            //How many background for map?
            float pMapSize = m_pGenerator.GetLineSize().y;

            //Count of background
            int iBackgroundCount = Mathf.CeilToInt(pMapSize / vRealBackgroundSize.y);

            //Create background 
            m_vBackgrounds = new Transform[iBackgroundCount];
            for (int i = 0; i < iBackgroundCount; i++)
            {
                // New tiles are kept in m_vBackgrounds, so the next ClearBackground removes them.
                GameObject instance = GameObject.Instantiate(m_sampleBackground.gameObject) as GameObject;
                Transform instanceT = m_vBackgrounds[i] = instance.transform;
                // Parenting under the sample's parent puts the tiles in the grid that Reposition
                // lays out.
                instanceT.parent = m_sampleBackground.parent;
                instanceT.localScale = Vector3.one;
            }

            //Reposition
            m_pBackground.Reposition();
        }
    }

    // Update is called once per frame
	public void Update ()
    {
		this.CalcFPS();
    }

    public void LateUpdate()
    {
    }

	//** FPS ******************************************************************
	public float updateInterval = 0.5f;  // How often should the number update

	/// <summary>
	/// Averages instantaneous frame rates rather than counting frames over the interval.
	/// </summary>
	float accum   = 0; // FPS accumulated over the interval
	int   frames  = 0; // Frames drawn over the interval
	float timeleft;    // Left time for current interval
	
	public float FPS;
	
	protected void CalcFPS()
	{
		// Interval ended - update GUI text and start new interval
		timeleft -= Time.deltaTime;
		// Scaled by timeScale, so a paused or slowed game reports a lower rate.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		// Only updates once per updateInterval, so the label changes twice a second by default.
		if (timeleft <= 0.0)
		{
			// display two fractional digits (f2 format)
			float fFPS = accum/frames;
			string sFPS = string.Format("{0:F2} FPS", fFPS);
			FPS = fFPS;
			if (m_labelFPS)
			{
				m_labelFPS.text = sFPS;
				// Under 10 shows red, 10 to under 30 yellow, 30 and over green.
				if(fFPS < 10)
					m_labelFPS.Color = Color.red;
				else 
				{
					if(fFPS < 30)
						m_labelFPS.Color = Color.yellow;
					else
						m_labelFPS.Color = Color.green;
				}
			}
			
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
	
	
	//** EVENT ****************************************************************
	public void OnClickMission(MissionDataView pMissionDataView)
    {
        Debug.Log("Mission: " + pMissionDataView.GetStageNumber());
    }
}
