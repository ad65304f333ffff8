// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// written from the game's calls. Plain state; the messages and the frame loop live in UnityStandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public class Object
	{
		private static int s_iNextId;
		private readonly int m_iId = ++s_iNextId;
		internal string m_sName = "";
		internal bool m_bDestroyed;

		/// <summary>A component's name is its game object's name.</summary>
		public string name
		{
			get => this is Component c && c.m_pGameObject != null ? c.m_pGameObject.m_sName : m_sName;
			set { if (this is Component c && c.m_pGameObject != null) c.m_pGameObject.m_sName = value; else m_sName = value; }
		}

		public int GetInstanceID() => m_iId;

		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object p ? this == p : o == null && m_bDestroyed;
		public override int GetHashCode() => m_iId;

		private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_bDestroyed;

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		/// <summary>Destroys the object at the end of the frame (after <paramref name="t"/> seconds).</summary>
		public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject pObject = target as GameObject ?? (target as Component)?.gameObject;
			if (pObject != null) pObject.transform.root.gameObject.m_bPersistent = true;
		}

		public static Object FindObjectOfType(Type type) => Engine.FindObjects(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T)).Cast<T>().ToArray();

		/// <summary>Clones a game object's hierarchy (or a component's object, returning the clone's component).</summary>
		public static Object Instantiate(Object original) => Engine.Clone(original);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_vComponents = new List<Component>();
		internal bool m_bActiveSelf = true;
		internal bool m_bAsset;
		internal bool m_bPersistent;
		internal bool m_bDying;
		/// <summary>A placeholder's blank child for a reference (or a copy of one): it carries any component asked of it.</summary>
		internal bool m_bBlank;
		private readonly Transform m_pTransform;

		public GameObject(string name) : this(name, false) { }

		/// <summary>An asset (prefab) object is outside the scene: no messages, never found.</summary>
		internal GameObject(string name, bool bAsset)
		{
			m_sName = name;
			m_bAsset = bAsset;
			m_pTransform = new Transform();
			m_pTransform.m_pGameObject = this;
			m_vComponents.Add(m_pTransform);
			Engine.Register(this);
		}

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform => m_pTransform;
		public GameObject gameObject => this;
		public bool activeSelf => m_bActiveSelf;
		public bool activeInHierarchy => !m_bAsset && !m_bDestroyed && ActiveInTree;

		/// <summary>Active by its own and its parents' flags (what a search over children sees, assets included).</summary>
		internal bool ActiveInTree => m_bActiveSelf && (m_pTransform.m_pParent == null || m_pTransform.m_pParent.m_pGameObject.ActiveInTree);

		public void SetActive(bool value)
		{
			if (m_bActiveSelf == value) return;
			bool bWas = activeInHierarchy;
			m_bActiveSelf = value;
			if (bWas != activeInHierarchy) Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public Component GetComponent(Type type) => m_vComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_bDestroyed)
			?? (m_bBlank && !m_bDestroyed ? Engine.Complete(this, type) : null);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => m_vComponents.Where(c => c is T && !c.m_bDestroyed).Cast<T>().ToArray();

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var vResult = new List<Component>();
			Collect(this, type, includeInactive, vResult);
			return vResult.ToArray();
		}

		private static void Collect(GameObject pObject, Type type, bool bIncludeInactive, List<Component> vResult)
		{
			if (!bIncludeInactive && !pObject.ActiveInTree) return;
			vResult.AddRange(pObject.m_vComponents.Where(c => type.IsInstanceOfType(c) && !c.m_bDestroyed));
			foreach (Transform pChild in pObject.m_pTransform.m_vChildren.ToArray()) Collect(pChild.m_pGameObject, type, bIncludeInactive, vResult);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_pTransform; t != null; t = t.m_pParent)
			{
				Component c = t.m_pGameObject.GetComponent(typeof(T));
				if (c != null && t.m_pGameObject.ActiveInTree) return (T)(object)c;
			}
			return default;
		}

		/// <summary>Calls the named method on every behaviour of this object and its active children.</summary>
		public void BroadcastMessage(string methodName)
		{
			foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>()) Engine.Call(b, methodName);
		}

		/// <summary>Finds an active object by name, or by a path "root/child/..." from a root object.</summary>
		public static GameObject Find(string name)
		{
			string[] vPath = name.TrimStart('/').Split('/', 2);
			return Engine.SceneObjects()
				.Select(o => vPath.Length == 1 ? (o.m_sName == name ? o : null)
					: o.transform.m_pParent == null && o.m_sName == vPath[0] ? o.transform.Find(vPath[1])?.gameObject : null)
				.FirstOrDefault(o => o != null && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject m_pGameObject;

		public GameObject gameObject => m_pGameObject;
		public Transform transform => m_pGameObject?.transform;
		public string tag => m_pGameObject.tag;

		public Component GetComponent(Type type) => m_pGameObject.GetComponent(type);
		public T GetComponent<T>() => m_pGameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_pGameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_pGameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_pGameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_pGameObject.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => m_pGameObject.GetComponentInParent<T>();
		public void BroadcastMessage(string methodName) => m_pGameObject.BroadcastMessage(methodName);
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		public bool enabled
		{
			get => m_bEnabled;
			set
			{
				if (m_bEnabled == value) return;
				m_bEnabled = value;
				if (this is MonoBehaviour b) Engine.Refresh(b);
			}
		}
	}

	/// <summary>
	/// Base of the game's scripts. The engine messages (Awake, Start, Update, ...) are not declared here:
	/// the engine finds them by name on the script's own type.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken, m_bLive, m_bStarted;

		/// <summary>Runs the routine to its first yield at once, then on later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

		/// <summary>Starts the coroutine method of this name (any access, no parameters).</summary>
		public Coroutine StartCoroutine(string methodName) =>
			Engine.StartCoroutine(this, Engine.Call(this, methodName) as IEnumerator, methodName);

		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_pRoutine == routine);
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
		public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_sMethod == methodName);
		public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
		public void CancelInvoke() => Engine.CancelInvokes(this, null);
		public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
		public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
	}
}
