// The engine stand-in's own part (not a Unity API): the host sets it up and steps its frames. It keeps the
// scene's objects, sends the engine messages (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable,
// OnDestroy) by reflection, runs coroutines and Invoke timers, clones hierarchies, loads resources and
// placeholder prefabs, and swaps scenes. Exceptions thrown by a script are logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	public static class Engine
	{
		#region Host settings

		/// <summary>Folder that Resources.Load reads (default: "Resources" beside the program).</summary>
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Folder behind Application.persistentDataPath (default: "PersistentData" beside the program).</summary>
		public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		/// <summary>Seconds of game time per frame (before Time.timeScale); 1/Application.targetFrameRate while a script sets one,
		/// as the player then runs at that rate.</summary>
		public static float FrameTime { get => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : s_fFrameTime; set => s_fFrameTime = value; }
		private static float s_fFrameTime = 1f / 30f;

		/// <summary>Where Debug writes (null: the console's standard output).</summary>
		public static TextWriter LogWriter { get; set; }

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>Registers the set-up that Application.LoadLevel(<paramref name="sScene"/>) runs after unloading the scene.</summary>
		public static void RegisterScene(string sScene, Action pSetUp) => s_vScenes[sScene] = pSetUp;

		/// <summary>Places a component on a new object in the scene as scene data holds it: its serialized references filled with
		/// blank children as a placeholder's, then <paramref name="dSet"/> sets its serialized values before it wakes.</summary>
		public static Component Place(string sType, Action<Component> dSet)
		{
			Type type = ComponentType(sType) ?? throw new ArgumentException("no component " + sType);
			var pObject = new GameObject(sType);
			pObject.SetActive(false);
			Component c = AddComponent(pObject, type, true, true);
			dSet(c);
			pObject.SetActive(true);
			return c;
		}

		/// <summary>Registers the component that the prefab at Resources path <paramref name="sPath"/> carries, where its name names none.</summary>
		public static void RegisterPrefab(string sPath, Type pComponent) => s_vPrefabs[sPath] = pComponent;

		/// <summary>Registers what the prefab at Resources path <paramref name="sPath"/> holds beyond its placeholder (prefab data that
		/// no code makes, e.g. the items of a serialized array): <paramref name="dBuild"/> gets the placeholder once it is made.</summary>
		public static void RegisterPrefab(string sPath, Action<GameObject> dBuild) => s_vPrefabBuilds[sPath] = dBuild;

		/// <summary>For a prefab build: a blank child of <paramref name="pParent"/> named <paramref name="sName"/> carrying a T filled as a
		/// placeholder's (an asset when the parent is one).</summary>
		public static T AddChild<T>(GameObject pParent, string sName) where T : Component
		{
			var pChild = new GameObject(sName, pParent.m_bAsset) { m_bBlank = true };
			pChild.transform.SetParent(pParent.transform, false);
			return (T)AddComponent(pChild, typeof(T), true, true);
		}

		#endregion

		#region State

		private static readonly List<GameObject> s_vObjects = new List<GameObject>();
		private static readonly List<Coroutine> s_vCoroutines = new List<Coroutine>();
		private static readonly List<Timer> s_vInvokes = new List<Timer>();
		private static readonly List<(Object pObject, float fAt)> s_vDestroyQueue = new List<(Object, float)>();
		private static readonly List<WWW> s_vRequests = new List<WWW>();
		private static readonly Dictionary<string, Action> s_vScenes = new Dictionary<string, Action>();
		private static readonly Dictionary<string, Type> s_vPrefabs = new Dictionary<string, Type>();
		private static readonly Dictionary<string, Action<GameObject>> s_vPrefabBuilds = new Dictionary<string, Action<GameObject>>();
		private static readonly Dictionary<(string, Type), Object> s_vAssets = new Dictionary<(string, Type), Object>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> s_vMethods = new Dictionary<(Type, string, int), MethodInfo>();
		private static string s_sPendingLevel;
		private static bool s_bInFrame;

		private sealed class Timer
		{
			public MonoBehaviour m_pOwner;
			public string m_sMethod;
			public float m_fAt, m_fRepeat;
			public int m_iFrame;
		}

		#endregion

		#region Frame loop

		/// <summary>Runs one frame: Start, Update, Invoke timers, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destroys, level load.</summary>
		public static void Step()
		{
			s_bInFrame = true;
			Time.s_iFrameCount++;
			Time.s_fDeltaTime = FrameTime * Time.timeScale;
			Time.s_fTime += Time.s_fDeltaTime;
			Time.s_fRealtime += FrameTime;
			foreach (WWW www in s_vRequests.Where(r => r.m_iStartFrame < Time.frameCount).ToArray())
			{
				www.m_pTask.Wait();
				www.m_bDone = true;
				s_vRequests.Remove(www);
			}

			MonoBehaviour[] vBehaviours = Behaviours();
			foreach (MonoBehaviour b in vBehaviours)
			{
				if (!b.m_bLive || b.m_bStarted) continue;
				b.m_bStarted = true;
				if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e, "Start");
			}
			Simulation.Step(); // the 2D physics and animation events, as the engine's fixed step before Update
			foreach (MonoBehaviour b in vBehaviours)
			{
				if (b.m_bLive && b.m_bStarted) Call(b, "Update");
			}
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour b in vBehaviours)
			{
				if (b.m_bLive && b.m_bStarted) Call(b, "LateUpdate");
			}
			DebugScreen.OnGUI(vBehaviours.Where(b => b.m_bLive && b.m_bStarted));
			RunCoroutines(true);

			RunDestroys();
			s_bInFrame = false;
			if (s_sPendingLevel != null) LoadLevel();
		}

		/// <summary>Sends an application message (OnApplicationPause(bool), OnApplicationQuit) to every awake script of the
		/// scene, as the player does when the app goes to the background, comes back or closes.</summary>
		public static void SendApplicationMessage(string sName, params object[] vArgs)
		{
			foreach (MonoBehaviour b in Behaviours().Where(b => b.m_bAwoken && !b.m_bDestroyed && b.gameObject.activeInHierarchy))
			{
				Call(b, sName, vArgs);
			}
		}

		/// <summary>Moves the real-time clock on by <paramref name="fSeconds"/> without frames (the app in the background).</summary>
		public static void PassRealtime(float fSeconds) => Time.s_fRealtime += fSeconds;

		/// <summary>Runs as many frames as <paramref name="fSeconds"/> of game time take (at least one).</summary>
		public static void Run(float fSeconds)
		{
			int iFrames = Math.Max(1, (int)Math.Ceiling(fSeconds / FrameTime - 1e-4));
			for (int i = 0; i < iFrames; i++) Step();
		}

		/// <summary>Destroys every object and clears the runtime state (time, coroutines, timers, cached assets,
		/// registered scenes and prefabs, the PlayerPrefs cache). The folders and the frame time stay.</summary>
		public static void Reset()
		{
			foreach (GameObject pObject in Roots()) DestroyObject(pObject);
			s_vObjects.Clear();
			s_vCoroutines.Clear();
			s_vInvokes.Clear();
			s_vDestroyQueue.Clear();
			s_vRequests.Clear();
			s_vScenes.Clear();
			s_vPrefabs.Clear();
			s_vPrefabBuilds.Clear();
			s_vAssets.Clear();
			s_sPendingLevel = null;
			QuitRequested = false;
			Time.s_fTime = Time.s_fDeltaTime = Time.s_fRealtime = 0;
			Time.s_iFrameCount = 0;
			Time.timeScale = 1f;
			Application.targetFrameRate = -1;
			DebugScreen.Reset();
			PlayerPrefs.Forget();
		}

		/// <summary>Writes a Debug message ("Warning: ", "Error: ", "Exception: " before the others) and raises Application.logMessageReceived.</summary>
		internal static void WriteLog(LogType eType, object pMessage)
		{
			string sText = pMessage is Exception e ? e.GetType().Name + ": " + e.Message : pMessage?.ToString() ?? "Null";
			string sStack = (pMessage as Exception)?.StackTrace ?? "";
			(LogWriter ?? Console.Out).WriteLine((eType == LogType.Log ? "" : eType + ": ") + sText + (sStack.Length > 0 ? "\n" + sStack : ""));
			Application.RaiseLog(sText, sStack, eType);
		}

		private static MonoBehaviour[] Behaviours() => s_vObjects.ToArray().SelectMany(o => o.m_vComponents.ToArray()).OfType<MonoBehaviour>().ToArray();

		private static GameObject[] Roots() => s_vObjects.Where(o => o.transform.m_pParent == null).ToArray();

		internal static void Register(GameObject pObject)
		{
			if (!pObject.m_bAsset) s_vObjects.Add(pObject);
		}

		internal static GameObject[] SceneObjects() => s_vObjects.ToArray();

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject pObject in SceneObjects().Where(o => o.activeInHierarchy))
			{
				if (type.IsInstanceOfType(pObject)) yield return pObject;
				foreach (Component c in pObject.m_vComponents.Where(c => type.IsInstanceOfType(c) && !c.m_bDestroyed)) yield return c;
			}
		}

		#endregion

		#region Messages

		private static MethodInfo FindMethod(Type type, string sName, Type[] vParameters)
		{
			if (s_vMethods.TryGetValue((type, sName, vParameters.Length), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethod(sName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, vParameters, null);
			}
			return s_vMethods[(type, sName, vParameters.Length)] = m;
		}

		/// <summary>Calls the script's method of that name (any access) taking these arguments; an exception is logged.</summary>
		internal static object Call(MonoBehaviour b, string sName, params object[] vArgs)
		{
			MethodInfo m = FindMethod(b.GetType(), sName, vArgs.Length == 0 ? Type.EmptyTypes : vArgs.Select(a => a.GetType()).ToArray());
			if (m == null) return null;
			try
			{
				return m.Invoke(b, vArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Brings a behaviour's state in line with its object: Awake once active, OnEnable/OnDisable as it goes live or not.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.m_bDestroyed || b.m_pGameObject == null) return;
			if (b.m_pGameObject.activeInHierarchy && !b.m_bAwoken)
			{
				b.m_bAwoken = true;
				Call(b, "Awake");
			}
			bool bLive = b.m_bEnabled && !b.m_bDestroyed && b.m_pGameObject.activeInHierarchy;
			if (bLive == b.m_bLive) return;
			b.m_bLive = bLive;
			Call(b, bLive ? "OnEnable" : "OnDisable");
		}

		internal static void RefreshTree(GameObject pObject)
		{
			foreach (MonoBehaviour b in pObject.m_vComponents.ToArray().OfType<MonoBehaviour>()) Refresh(b);
			foreach (Transform t in pObject.transform.m_vChildren.ToArray()) RefreshTree(t.gameObject);
		}

		internal static Component AddComponent(GameObject pObject, Type type, bool bDefaults = true, bool bBlank = false)
		{
			if (type == typeof(Transform)) return pObject.transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component that can be added");
				return null;
			}
			foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
			{
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
				{
					if (t != null && pObject.GetComponent(t) == null) AddComponent(pObject, t);
				}
			}
			Component c = Attach(pObject, type);
			// As the engine's serializer does: null serialized strings, arrays, lists and plain classes get their empty values.
			if (bBlank) Fill(c, pObject, 0);
			else if (bDefaults && c is MonoBehaviour) Fill(c, null, 0, false);
			if (c is MonoBehaviour b) Refresh(b);
			return c;
		}

		/// <summary>What a blank placeholder object answers when asked for a component it lacks: a concrete component, filled as a
		/// placeholder's (the stand-in can't know the real object's make-up, e.g. a pool's item prefab: it has what the code asks of it).</summary>
		internal static Component Complete(GameObject pObject, Type type) =>
			typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) ? AddComponent(pObject, type, true, true) : null;

		private static Component Attach(GameObject pObject, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_pGameObject = pObject;
			pObject.m_vComponents.Add(c);
			return c;
		}

		#endregion

		#region Coroutines and timers

		internal static Coroutine StartCoroutine(MonoBehaviour pOwner, IEnumerator pRoutine, string sMethod)
		{
			if (pRoutine == null) return null;
			if (!pOwner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + pOwner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_pOwner = pOwner, m_pRoutine = pRoutine, m_sMethod = sMethod };
			s_vCoroutines.Add(co);
			Advance(co);
			return co;
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits on (a yielded IEnumerator runs as a child coroutine).</summary>
		private static void Advance(Coroutine co)
		{
			object pWait;
			try
			{
				if (!co.m_pRoutine.MoveNext())
				{
					co.m_bDone = true;
					return;
				}
				pWait = co.m_pRoutine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				co.m_bDone = true;
				return;
			}
			if (pWait is IEnumerator pChild) pWait = StartCoroutine(co.m_pOwner, pChild, null);
			if (pWait is Coroutine c && c.m_bDone) pWait = null;
			if (pWait is WaitForSeconds w) co.m_fResumeAt = Time.time + w.m_fSeconds;
			co.m_pWait = pWait;
			co.m_iYieldFrame = Time.frameCount;
		}

		private static bool IsReady(Coroutine co, bool bEndOfFrame)
		{
			if (co.m_pWait is WaitForEndOfFrame) return bEndOfFrame;
			if (co.m_pWait is Coroutine c) return c.m_bDone;
			if (bEndOfFrame || co.m_iYieldFrame >= Time.frameCount) return false;
			if (co.m_pWait is WaitForSeconds) return Time.time >= co.m_fResumeAt;
			return !(co.m_pWait is YieldInstruction y) || y.Ready;
		}

		/// <summary>Resumes the coroutines whose wait is over; passes again while some end, so that a coroutine
		/// waiting on one that just ended resumes in the same frame.</summary>
		private static void RunCoroutines(bool bEndOfFrame)
		{
			bool bEnded = true;
			while (bEnded)
			{
				bEnded = false;
				foreach (Coroutine co in s_vCoroutines.ToArray())
				{
					if (co.m_bDone) continue;
					if (co.m_pOwner == null || !co.m_pOwner.gameObject.activeInHierarchy) co.m_bDone = true;
					else if (IsReady(co, bEndOfFrame)) Advance(co);
					bEnded |= co.m_bDone;
				}
				s_vCoroutines.RemoveAll(co => co.m_bDone);
			}
		}

		internal static void StopCoroutines(MonoBehaviour pOwner, Func<Coroutine, bool> pWhich)
		{
			foreach (Coroutine co in s_vCoroutines.Where(c => c.m_pOwner == pOwner && pWhich(c))) co.m_bDone = true;
		}

		internal static void AddInvoke(MonoBehaviour pOwner, string sMethod, float fTime, float fRepeat) =>
			s_vInvokes.Add(new Timer { m_pOwner = pOwner, m_sMethod = sMethod, m_fAt = Time.time + fTime, m_fRepeat = fRepeat, m_iFrame = Time.frameCount });

		internal static void CancelInvokes(MonoBehaviour pOwner, string sMethod) =>
			s_vInvokes.RemoveAll(t => t.m_pOwner == pOwner && (sMethod == null || t.m_sMethod == sMethod));

		internal static bool IsInvoking(MonoBehaviour pOwner, string sMethod) =>
			s_vInvokes.Any(t => t.m_pOwner == pOwner && (sMethod == null || t.m_sMethod == sMethod));

		private static void RunInvokes()
		{
			foreach (Timer t in s_vInvokes.ToArray())
			{
				if (t.m_pOwner == null) s_vInvokes.Remove(t);
				if (t.m_pOwner == null || t.m_fAt > Time.time || t.m_iFrame >= Time.frameCount) continue;
				if (t.m_fRepeat > 0) t.m_fAt += t.m_fRepeat;
				else s_vInvokes.Remove(t);
				Call(t.m_pOwner, t.m_sMethod);
			}
		}

		internal static void Track(WWW www) => s_vRequests.Add(www);

		#endregion

		#region Destroy and scenes

		internal static void QueueDestroy(Object pObject, float fDelay)
		{
			if (pObject != null) s_vDestroyQueue.Add((pObject, Time.time + fDelay));
		}

		/// <summary>Destroys the objects whose Destroy is due (at the end of a frame, and before a level loads).</summary>
		private static void RunDestroys()
		{
			foreach (var d in s_vDestroyQueue.Where(d => d.fAt <= Time.time).ToArray())
			{
				s_vDestroyQueue.Remove(d);
				DestroyNow(d.pObject);
			}
		}

		internal static void DestroyNow(Object pObject)
		{
			if (pObject == null) return;
			switch (pObject)
			{
				case GameObject o:
					DestroyObject(o);
					break;
				case Transform:
					Debug.LogError("Can't destroy Transform component of '" + pObject.name + "'");
					break;
				case Component c:
					DestroyComponent(c);
					c.m_pGameObject?.m_vComponents.Remove(c);
					break;
				default:
					pObject.m_bDestroyed = true;
					break;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.m_bLive)
				{
					b.m_bLive = false;
					Call(b, "OnDisable");
				}
				if (b.m_bAwoken) Call(b, "OnDestroy");
				CancelInvokes(b, null);
				StopCoroutines(b, co => true);
			}
			c.m_bDestroyed = true;
		}

		private static void DestroyObject(GameObject pObject)
		{
			if (pObject.m_bDying) return;
			pObject.m_bDying = true;
			foreach (Component c in pObject.m_vComponents.ToArray().Where(c => !(c is Transform))) DestroyComponent(c);
			foreach (Transform t in pObject.transform.m_vChildren.ToArray()) DestroyObject(t.gameObject);
			pObject.transform.m_pParent?.m_vChildren.Remove(pObject.transform);
			pObject.transform.m_pParent = null;
			s_vObjects.Remove(pObject);
			pObject.transform.m_bDestroyed = true;
			pObject.m_bDestroyed = true;
		}

		internal static void RequestLevel(string sName)
		{
			s_sPendingLevel = sName;
			if (!s_bInFrame) LoadLevel();
		}

		/// <summary>Destroys the scene's objects except those kept by DontDestroyOnLoad, then runs the scene's set-up.</summary>
		private static void LoadLevel()
		{
			string sName = s_sPendingLevel;
			s_sPendingLevel = null;
			if (!s_vScenes.TryGetValue(sName, out Action pSetUp))
			{
				Debug.LogError("Level '" + sName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			RunDestroys();
			foreach (GameObject pObject in Roots().Where(o => !o.m_bPersistent)) DestroyObject(pObject);
			try
			{
				pSetUp();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		#endregion

		#region Instantiate

		/// <summary>A copy of the object's hierarchy with its components' serialized fields; references inside the
		/// hierarchy point to the copies. The copy is in the scene and gets Awake/OnEnable.</summary>
		internal static Object Clone(Object pOriginal)
		{
			if (pOriginal is Component c) return ((GameObject)Clone(c.gameObject)).m_vComponents[c.gameObject.m_vComponents.IndexOf(c)];
			if (!(pOriginal is GameObject pSource)) return pOriginal;
			var vMap = new Dictionary<Object, Object>();
			GameObject pCopy = CopyTree(pSource, null, vMap);
			pCopy.name = pSource.name + "(Clone)";
			foreach (var p in vMap.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
			{
				CopyFields(p.Key, p.Value, vMap);
				if (p.Key is Behaviour b) ((Behaviour)p.Value).m_bEnabled = b.m_bEnabled;
			}
			RefreshTree(pCopy);
			return pCopy;
		}

		private static GameObject CopyTree(GameObject pSource, Transform pParent, Dictionary<Object, Object> vMap)
		{
			var pCopy = new GameObject(pSource.name) { tag = pSource.tag, layer = pSource.layer };
			pCopy.m_bActiveSelf = pSource.m_bActiveSelf;
			pCopy.m_bBlank = pSource.m_bBlank;
			Transform t = pCopy.transform, s = pSource.transform;
			t.m_pParent = pParent;
			pParent?.m_vChildren.Add(t);
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			vMap[pSource] = pCopy;
			vMap[s] = t;
			foreach (Component c in pSource.m_vComponents.Where(c => !(c is Transform) && !c.m_bDestroyed)) vMap[c] = Attach(pCopy, c.GetType());
			foreach (Transform pChild in s.m_vChildren) CopyTree(pChild.gameObject, t, vMap);
			return pCopy;
		}

		private static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";

		/// <summary>The fields the engine would serialize: public or [SerializeField], not static, readonly or [NonSerialized],
		/// up to the engine's base classes (all fields of the engine's own components).</summary>
		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !IsSerializable(f.FieldType)) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || IsEngineType(t)) yield return f;
				}
			}
		}

		private static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
			return IsEngineType(t) || (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true);
		}

		private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		private static void CopyFields(object pFrom, object pTo, Dictionary<Object, Object> vMap)
		{
			foreach (FieldInfo f in SerializedFields(pFrom.GetType())) f.SetValue(pTo, CopyValue(f.GetValue(pFrom), vMap));
		}

		private static object CopyValue(object v, Dictionary<Object, Object> vMap)
		{
			switch (v)
			{
				case null:
					return null;
				case Object o:
					return vMap.TryGetValue(o, out Object pCopy) ? pCopy : o;
				case Array a:
					var pArray = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) pArray.SetValue(CopyValue(a.GetValue(i), vMap), i);
					return pArray;
				case IList l when IsList(v.GetType()):
					var pList = (IList)Activator.CreateInstance(v.GetType());
					foreach (object e in l) pList.Add(CopyValue(e, vMap));
					return pList;
				case string:
					return v;
			}
			if (v.GetType().IsValueType) return v;
			object pNew = NewInstance(v.GetType());
			CopyFields(v, pNew, vMap);
			return pNew;
		}

		/// <summary>A new object of a serializable class, through its parameterless constructor when it has one.</summary>
		private static object NewInstance(Type type)
		{
			object pNew = RuntimeHelpers.GetUninitializedObject(type);
			type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(pNew, null);
			return pNew;
		}

		#endregion

		#region Resources

		internal static Object LoadResource(string sPath, Type type)
		{
			if (s_vAssets.TryGetValue((sPath, type), out Object pAsset) && pAsset != null) return pAsset;
			return s_vAssets[(sPath, type)] = LoadNew(sPath, type);
		}

		private static Object LoadNew(string sPath, Type type)
		{
			string sDir = Path.Combine(ResourcesPath, Path.GetDirectoryName(sPath) ?? "");
			string sName = Path.GetFileName(sPath);
			string sFile = Directory.Exists(sDir)
				? Directory.GetFiles(sDir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), sName, StringComparison.OrdinalIgnoreCase))
				: null;
			if (sFile != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(sName, File.ReadAllBytes(sFile));

			Type pComponent = typeof(Component).IsAssignableFrom(type) ? type
				: type.IsAssignableFrom(typeof(GameObject)) ? (s_vPrefabs.TryGetValue(sPath, out Type pRegistered) ? pRegistered : ComponentType(sName)) : null;
			if (pComponent != null && !pComponent.IsAbstract)
			{
				GameObject pPrefab = Placeholder(sName, pComponent);
				if (s_vPrefabBuilds.TryGetValue(sPath, out Action<GameObject> dBuild)) dBuild(pPrefab);
				return type.IsInstanceOfType(pPrefab) ? pPrefab : pPrefab.GetComponent(type);
			}

			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				var pTexture = new Texture2D(2, 2) { name = sName };
				if (sFile != null) pTexture.LoadImage(File.ReadAllBytes(sFile));
				return pTexture;
			}
			return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) ? Blank(type, sName) : null;
		}

		private static Type ComponentType(string sName)
		{
			Type[] vTypes = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.Where(t => t.Name == sName && typeof(Component).IsAssignableFrom(t)).ToArray();
			return vTypes.FirstOrDefault(t => t.Namespace == null) ?? vTypes.FirstOrDefault();
		}

		/// <summary>A blank asset of an art type (texture, font, material, clip, ...), or null when it can't be made.</summary>
		private static Object Blank(Type type, string sName)
		{
			if (type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type == typeof(TextAsset)) return null;
			if (type == typeof(Texture)) type = typeof(Texture2D);
			try
			{
				var pObject = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
				pObject.name = sName;
				return pObject;
			}
			catch (MissingMethodException)
			{
				return null;
			}
		}

		/// <summary>A prefab asset (outside the scene) carrying the component and those it requires; its serialized
		/// references are filled with blank children carrying the referenced component, and theirs in turn (two levels deep).</summary>
		private static GameObject Placeholder(string sName, Type type)
		{
			var pPrefab = new GameObject(sName, true);
			AddComponent(pPrefab, type, false);
			foreach (Component c in pPrefab.m_vComponents.ToArray().Where(c => !(c is Transform))) Fill(c, pPrefab, 0);
			return pPrefab;
		}

		/// <summary>Gives null serialized fields what an empty prefab has: "" strings, empty arrays and lists, blank
		/// serializable objects and art; with a holder object, blank children for component and game object references.</summary>
		private static void Fill(object pTarget, GameObject pHolder, int iDepth, bool bArt = true)
		{
			if (iDepth > 5) return;
			foreach (FieldInfo f in SerializedFields(pTarget.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(pTarget) != null || t.IsValueType || f.IsDefined(typeof(HideInInspector)) || IsEngineType(pTarget.GetType())) continue;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (IsList(t)) v = Activator.CreateInstance(t);
				else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					if (pHolder == null || t.IsAbstract) continue;
					var pChild = new GameObject(f.Name, pHolder.m_bAsset) { m_bBlank = true };
					pChild.transform.SetParent(pHolder.transform, false);
					v = t == typeof(GameObject) ? pChild : AddComponent(pChild, t);
					foreach (Component c in pChild.m_vComponents.ToArray().Where(c => !(c is Transform))) Fill(c, iDepth == 0 ? pChild : null, iDepth + 1);
				}
				else if (typeof(Object).IsAssignableFrom(t))
				{
					if (!bArt) continue;
					v = Blank(t, f.Name);
				}
				else
				{
					v = NewInstance(t);
					Fill(v, null, iDepth + 1, bArt);
				}
				f.SetValue(pTarget, v);
			}
		}

		#endregion
	}
}
