// The engine stand-in's own part (not a Unity API): the smallest 2D physics and animation events that the minigames'
// code needs, stepped by Engine.Step once a frame before Update (as the engine's fixed step). A non-kinematic Rigidbody2D
// gains gravity (gravityScale) and moves its transform by its velocity; coming down on a solid collider (not a trigger,
// without a body) it rests on top of it. When a body's collider starts or stops touching another collider,
// OnTriggerEnter2D/OnTriggerExit2D (one of them a trigger) or OnCollisionEnter2D/Stay2D/Exit2D go to the components of
// both objects. Colliders are axis-aligned boxes (rotation is not taken into account). Nothing else is simulated.
// No clip data exists: ANIMATION_EVENTS below names which animator state (a bool set true) sends which event after how
// many seconds of its clip.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	internal static class Simulation
	{
		/// <summary>The animation events the code waits for: the bool that plays the clip, the method called on the
		/// animator's object, and the clip's second (at speed 1) where it is.</summary>
		private static readonly (string sState, string sEvent, float fAt)[] ANIMATION_EVENTS =
		{
			// JavelinPlayer: the spear leaves the hand half a second into the throw.
			("throwing", "OnThrowAnimationEvent", 0.5f),
		};

		private static readonly Vector2 GRAVITY = new Vector2(0, -9.81f);
		private static HashSet<(Collider2D, Collider2D)> s_vContacts = new HashSet<(Collider2D, Collider2D)>();

		internal static void Step()
		{
			float fTime = Time.deltaTime;
			foreach (Animator a in Engine.FindObjects(typeof(Animator)).Cast<Animator>().ToArray())
			{
				foreach (var e in ANIMATION_EVENTS)
				{
					if (!a.GetBool(e.sState))
					{
						a.m_vClipTimes.Remove(e.sState);
						continue;
					}
					float fPlayed = a.m_vClipTimes.TryGetValue(e.sState, out float f) ? f : 0;
					a.m_vClipTimes[e.sState] = fPlayed + fTime * a.speed;
					if (fPlayed < e.fAt && a.m_vClipTimes[e.sState] >= e.fAt) Send(a.gameObject, e.sEvent, null);
				}
			}

			Collider2D[] vColliders = Engine.FindObjects(typeof(BoxCollider2D)).Cast<Collider2D>().Where(c => c.enabled).ToArray();
			foreach (Rigidbody2D b in Engine.FindObjects(typeof(Rigidbody2D)).Cast<Rigidbody2D>().Where(b => !b.isKinematic).ToArray())
			{
				Vector2 vFrom = b.velocity;
				b.velocity += GRAVITY * (b.gravityScale * fTime);
				b.transform.position += (Vector3)((vFrom + b.velocity) * (fTime / 2));
				foreach (Collider2D c in vColliders.Where(c => Body(c) == b))
				{
					foreach (Collider2D s in vColliders.Where(s => !s.isTrigger && Body(s) == null && b.velocity.y <= 0 && Touch(c, s, 0)))
					{
						b.transform.position += new Vector3(0, Box(s).vMax.y - Box(c).vMin.y, 0);
						b.velocity = new Vector2(b.velocity.x, 0);
					}
				}
			}

			// Touching (overlapping, or resting on top within a millimetre) pairs of a moving body's collider and a collider
			// without a body or of another moving body; a kinematic body's colliders touch nothing.
			var vContacts = new HashSet<(Collider2D, Collider2D)>();
			Collider2D[] vMoving = vColliders.Where(c => Body(c) != null && !Body(c).isKinematic).ToArray();
			foreach (Collider2D c in vMoving)
			{
				foreach (Collider2D o in vColliders.Where(o => Body(o) == null || (vMoving.Contains(o) && Body(o) != Body(c) && o.GetInstanceID() > c.GetInstanceID())))
				{
					if (Touch(c, o, 0.001f)) vContacts.Add((c, o));
				}
			}
			foreach (var p in s_vContacts.Where(p => !vContacts.Contains(p))) Message(p, "Exit2D");
			foreach (var p in vContacts) Message(p, s_vContacts.Contains(p) ? "Stay2D" : "Enter2D");
			s_vContacts = vContacts;
		}

		/// <summary>The body of the collider: on its object or a parent's (without asking a blank object for one).</summary>
		private static Rigidbody2D Body(Collider2D c)
		{
			for (Transform t = c.transform; t != null; t = t.m_pParent)
			{
				Rigidbody2D b = t.gameObject.m_vComponents.OfType<Rigidbody2D>().FirstOrDefault(b => !b.m_bDestroyed);
				if (b != null) return b;
			}
			return null;
		}

		private static (Vector2 vMin, Vector2 vMax) Box(Collider2D c)
		{
			Vector2 vCentre = c.transform.TransformPoint(c.offset), vSize = ((BoxCollider2D)c).size;
			Vector3 vScale = c.transform.lossyScale;
			var vHalf = new Vector2(Math.Abs(vSize.x * vScale.x), Math.Abs(vSize.y * vScale.y)) / 2;
			return (vCentre - vHalf, vCentre + vHalf);
		}

		private static bool Touch(Collider2D a, Collider2D b, float fSlack)
		{
			var (vMinA, vMaxA) = Box(a);
			var (vMinB, vMaxB) = Box(b);
			return vMinA.x < vMaxB.x + fSlack && vMinB.x < vMaxA.x + fSlack && vMinA.y < vMaxB.y + fSlack && vMinB.y < vMaxA.y + fSlack;
		}

		/// <summary>OnTrigger... when one of the pair is a trigger, else OnCollision... (Stay only there), to both objects.</summary>
		private static void Message((Collider2D a, Collider2D b) p, string sPhase)
		{
			bool bTrigger = p.a.isTrigger || p.b.isTrigger;
			if (bTrigger && sPhase == "Stay2D") return;
			string sName = (bTrigger ? "OnTrigger" : "OnCollision") + sPhase;
			if (p.a != null) Send(p.a.gameObject, sName, bTrigger ? p.b : new Collision2D());
			if (p.b != null) Send(p.b.gameObject, sName, bTrigger ? p.a : new Collision2D());
		}

		/// <summary>Calls the method of that name (any access; taking the argument when there is one) on the object's behaviours.</summary>
		private static void Send(GameObject pObject, string sName, object pArgument)
		{
			foreach (MonoBehaviour b in pObject.m_vComponents.OfType<MonoBehaviour>().Where(b => !b.m_bDestroyed).ToArray())
			{
				Engine.Call(b, sName, pArgument == null ? Array.Empty<object>() : new[] { pArgument });
			}
		}
	}
}
