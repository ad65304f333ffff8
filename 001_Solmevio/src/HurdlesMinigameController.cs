/*
 * Extends the race controller with a row of hurdles and a jump button. Initialize places
 * m_iHurdles copies of the prefab evenly from the x offset. Playing starts a self-repeating
 * acceleration that continues until the finish line is crossed. Button 1 jumps only when the
 * player is not already jumping, and each hurdle collision forces the speed bar down.
 */
using UnityEngine;


public class HurdlesMinigameController : RaceMinigameController
{
	[SerializeField, Header("Hurdles"), Space] protected GameObject     m_pHurdles;
	[SerializeField] protected GameObject   m_pHurdlePrefab;
	[SerializeField] protected float m_fHurdleXOffset   = 13.72f;
	[SerializeField] protected float m_fHurdleYOffset   =  -3.66f;
	[SerializeField] protected float m_fHurdleZOffset   =     -0.2f;
	[SerializeField] protected float m_fHurdleMaxDistance = 82.26f;
	[SerializeField] protected int   m_iHurdles = 8;
	


	/////-----------------------
	//
	//		PROTOTYPE
	//
	//-----------------------/

	/////-/
	//
	// Initialize
	//--
	protected override void Initialize()
	{
		// Base class

		base.Initialize();

		// mg
		MGName = "MG_Hurdle";

		// hurdles
		if (m_pHurdles != null && m_pHurdlePrefab != null)
		{
			// Example with the defaults: (82.26 − 13.72) / 8 = 8.5675, so the hurdles sit at x
			// 13.72, 22.29 and so on up to about 73.69, one spacing short of the max distance.
			float distance = (m_fHurdleMaxDistance - m_fHurdleXOffset) / m_iHurdles;
			for (int i = 0; i < m_iHurdles; i++)
			{
				GameObject pHurdle = GameObject.Instantiate(m_pHurdlePrefab);
				// X and y are world values, while z is offset from the hurdles parent.
				pHurdle.transform.position = new Vector3(m_fHurdleXOffset + i * distance, m_fHurdleYOffset, m_pHurdles.transform.position.z + m_fHurdleZOffset);
				pHurdle.transform.SetParent(m_pHurdles.transform);
			}
		}

		// window
		m_pWindow.SetButton1Callback(PlayerJump);
		m_pWindow.SetupHurdles();



	}
	//---/


	/////-/
	//
	// Entering
	//--
	protected override void OnEnterPlayingState()
	{
		base.OnEnterPlayingState();


		m_pPlayer.OnPlayerCollisionHurdle = PlayerCollidesWithHurdle;
		Invoke("AcceleratePlayer", 0.0f);
	}
	protected override void OnUpdatePlayingState()
	{
		// Base class to update
		base.OnUpdatePlayingState();
	}

	public override void AcceleratePlayer()
	{
		base.AcceleratePlayer();
		if(!m_bPlayerCrossedFinishLine)
		{
			// Re-schedules itself every 0.2 seconds, so the player keeps accelerating without
			// input until m_bPlayerCrossedFinishLine is true. Invoke finds the method by name, so
			// renaming it stops the chain.
			Invoke("AcceleratePlayer", 0.2f);
		}
	}

	public void PlayerJump()
	{
		if(!m_pPlayer.isJumping())
		{
			m_pPlayer.Jump();
		}
	}

	protected void PlayerCollidesWithHurdle()
	{
		m_pSpeedBar.ForceDecrease();
	}

	
}
