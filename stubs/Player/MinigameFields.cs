// The host's part (not a Unity API): what the minigame prefabs hold beyond their placeholders, as their scene data would:
// the players' bodies and colliders, the fields' floors, the hurdles, the jumps' triggers and the spear, at the places that
// the controllers, the players, MinigameField and MinigameSettings.xml imply. Units are metres, y is up.
using UnityEngine;
using UnityStandIn;

namespace PlayerHost
{
	public static partial class Host
	{
		/// <summary>An athlete's collider: 0.5 m wide, 1.8 m tall, standing on its object's position.</summary>
		private static readonly Vector2 ATHLETE = new Vector2(0.5f, 1.8f);

		#region Minigame fields
		/// <summary>Registers the minigame prefabs' bodies, colliders and triggers.</summary>
		private static void RegisterMinigameFields()
		{
			// The track is where the hurdles stand (HurdlesMinigameController.m_fHurdleYOffset); the runner starts at x = 0,
			// from where LoadData moves the finish line Distance ahead.
			Engine.RegisterPrefab("Prefabs/Minigames/MG_Race", p => RaceField(p.GetComponent<RaceMinigameController>(), -3.66f));
			Engine.RegisterPrefab("Prefabs/Minigames/MG_Hurdle", p =>
			{
				var pController = p.GetComponent<HurdlesMinigameController>();
				RaceField(pController, Get<float>(pController, "m_fHurdleYOffset"));
				Object.DestroyImmediate(Get<GameObject>(pController, "m_pHurdlePrefab"));
				Set(pController, "m_pHurdlePrefab", Resources.Load<GameObject>("Prefabs/Minigames/Hurdle"));
			});
			// A hurdle's bar is a trigger on a child, as RacePlayer knocks the hit collider's parent flat. It stands 0.1 m
			// high, as the runner's hop (RacePlayer.m_fJumpSpeed 100, for one 0.02 s step: 2 m/s) rises 0.2 m.
			Engine.RegisterPrefab("Prefabs/Minigames/Hurdle", typeof(Transform));
			Engine.RegisterPrefab("Prefabs/Minigames/Hurdle", p => Box(Engine.AddChild<BoxCollider2D>(p, "Bar"), new Vector2(0.1f, 0.1f), true));

			// The long jump lands in the sand pit, from the take-off line on, past the longest jump that the strongest
			// take-off (JumpPlayer.MAX_LONG_STRENGTH 570: 11.4 m/s) reaches.
			Engine.RegisterPrefab("Prefabs/Minigames/MG_LongJump", p => JumpField(p.GetComponent<LongJumpMinigameController>(), "MG_LongJump", 0, 20f, 0.05f));
			// The high jump's bar stands 2.5 m past the take-off line, where the strongest take-off (MAX_HIGH_STRENGTH 400:
			// 8 m/s) at 62 degrees (where the angle's penalty starts) peaks: vx * vy / g = 2.7 m after it; the height is
			// read as the athlete crosses the bar's plane.
			Engine.RegisterPrefab("Prefabs/Minigames/MG_HighJump", p => JumpField(p.GetComponent<HighJumpMinigameController>(), "MG_HighJump", 2.5f, 0.05f, 10f));

			Engine.RegisterPrefab("Prefabs/Minigames/MG_JavelinThrow", p => JavelinField(p.GetComponent<JavelinMinigameController>()));
		}

		/// <summary>The race's and hurdles' field: the floor's top at fTrack, the runner on it at x = 0 with its body.</summary>
		private static void RaceField(RaceMinigameController pController, float fTrack)
		{
			Floor(Get<MinigameField>(pController, "m_pField"), fTrack, false);
			var pPlayer = Get<RacePlayer>(pController, "m_pPlayer");
			Body(pPlayer, "m_bRigidbody2d", ATHLETE);
			pPlayer.transform.position = new Vector3(0, fTrack, 0);
		}

		/// <summary>A jump's field: the run-up (MinigameSettings' Distance) ends at the take-off line x = 0, from which
		/// JumpPlayer.GetJumpDistance measures, on the floor's top y = 0, above which GetJumpHeight measures. The jump trigger
		/// (where the runner stops for the angle) lies in the half metre before the line, the foul line on it; the measure
		/// trigger starts fMeasureX past it.</summary>
		private static void JumpField(BaseMinigameController pController, string sName, float fMeasureX, float fWidth, float fHeight)
		{
			Floor(Get<MinigameField>(pController, "m_pField"), 0, false);
			// The high jump's athlete jumps as one (JumpPlayer.m_bHighJump).
			var pPlayer = Set(Get<JumpPlayer>(pController, "m_pPlayer"), "m_bHighJump", pController is HighJumpMinigameController);
			Body(pPlayer, "m_pRigidbody2d", ATHLETE);
			pPlayer.transform.position = new Vector3(-GameDataReaderUtility.GetMinigameData(sName).GetDistance(), 0, 0);
			Trigger(pController, Get<BoxCollider2D>(pPlayer, "m_pJumpTrigger"), -0.5f, 0.5f, 3f);
			Trigger(pController, Get<BoxCollider2D>(pPlayer, "m_pFoulLineTrigger"), 0, 0.05f, 3f);
			Trigger(pController, Get<BoxCollider2D>(pPlayer, "m_pMeasureTrigger"), fMeasureX, fWidth, fHeight);
		}

		/// <summary>The javelin's field: the thrower runs JavelinPlayer.m_fRunDistance up to the throwing line x = 0, from which
		/// JavelinObject.GetCurrentDistance measures, holding the spear (kinematic until Launch detaches it) at 1.8 m, where the
		/// spear leaves from (Launch starts it at the thrower's position). Its animator, which sends the throw's event, is on
		/// its own object (OnEnterStartState looks it up there). The floor is a trigger: any trigger stops the spear.</summary>
		private static void JavelinField(JavelinMinigameController pController)
		{
			Floor(Get<MinigameField>(pController, "m_pField"), 0, true);
			var pPlayer = Get<JavelinPlayer>(pController, "m_pPlayer");
			pPlayer.transform.position = new Vector3(-pPlayer.GetRunDistance(), 1.8f, 0);
			Object.DestroyImmediate(Get<Animator>(pPlayer, "m_pAnimator").gameObject);
			Set(pPlayer, "m_pAnimator", pPlayer.gameObject.AddComponent<Animator>());
			var pSpear = Get<JavelinObject>(pController, "m_pSpear");
			pSpear.transform.SetParent(pPlayer.transform, false);
			Body(pSpear, "m_pRigidbody2d", new Vector2(2.6f, 0.1f)).isKinematic = true;
		}

		/// <summary>The field's floor (MinigameField.m_pFloor), its top at fTop, a kilometre long.</summary>
		private static void Floor(MinigameField pField, float fTop, bool bTrigger)
		{
			Renderer pFloor = Get<Renderer>(pField, "m_pFloor");
			pFloor.transform.position = new Vector3(0, fTop - 10, 0);
			Box(pFloor.gameObject.AddComponent<BoxCollider2D>(), new Vector2(1000, 10), bTrigger);
		}

		/// <summary>pOwner's body (its field sField) on its own object instead of the placeholder's blank child, with a collider.</summary>
		private static Rigidbody2D Body<T>(T pOwner, string sField, Vector2 vSize) where T : Component
		{
			Object.DestroyImmediate(Get<Rigidbody2D>(pOwner, sField).gameObject);
			Box(pOwner.gameObject.AddComponent<BoxCollider2D>(), vSize, false);
			var pBody = pOwner.gameObject.AddComponent<Rigidbody2D>();
			Set(pOwner, sField, pBody);
			return pBody;
		}

		/// <summary>A trigger of the field (under the prefab's root) from x = fLeft, fWidth wide, fHeight high from the floor.</summary>
		private static void Trigger(Component pRoot, BoxCollider2D pBox, float fLeft, float fWidth, float fHeight)
		{
			pBox.transform.SetParent(pRoot.transform, false);
			pBox.transform.localPosition = new Vector3(fLeft + fWidth / 2, 0, 0);
			Box(pBox, new Vector2(fWidth, fHeight), true);
		}

		/// <summary>Sizes a box collider that stands on its object's position.</summary>
		private static BoxCollider2D Box(BoxCollider2D pBox, Vector2 vSize, bool bTrigger)
		{
			pBox.size = vSize;
			pBox.offset = new Vector2(0, vSize.y / 2);
			pBox.isTrigger = bTrigger;
			return pBox;
		}
		#endregion
	}
}
