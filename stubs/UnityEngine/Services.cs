// Stand-in for the Unity engine's static services (Application, Time, Debug, PlayerPrefs, Screen,
// SystemInfo, Input, GUI, Handheld, ...) and its platform plug-in seams, written from the game's calls.
// The host is a Linux player: the keys are those the host holds, OnGUI's drawing is recorded (not drawn) and a
// button answers the host's click, no Android or notification service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public enum SystemLanguage
	{
		English = 10
	}

	public enum ScreenOrientation
	{
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4
	}

	public enum AndroidActivityIndicatorStyle
	{
		DontShow = -1,
		Large = 0,
		InversedLarge = 1,
		Small = 2,
		InversedSmall = 3
	}

	public enum KeyCode
	{
		None = 0,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3,
		D = 100,
		F = 102,
		J = 106,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306
	}

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(Engine.PersistentDataPath);
				return Engine.PersistentDataPath;
			}
		}

		/// <summary>Raised for every Debug message (exceptions carry their stack trace).</summary>
		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string sCondition, string sStackTrace, LogType eType) => logMessageReceived?.Invoke(sCondition, sStackTrace, eType);

		/// <summary>Nothing is drawn on this player, so no screenshot file is written.</summary>
		public static void CaptureScreenshot(string filename) { }

		/// <summary>Unloads the scene's objects at the end of the frame and runs the set-up registered for <paramref name="name"/>.</summary>
		public static void LoadLevel(string name) => Engine.RequestLevel(name);

		/// <summary>No browser here: the address is logged.</summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		/// <summary>Asks the host to stop (see <see cref="Engine.QuitRequested"/>).</summary>
		public static void Quit() => Engine.QuitRequested = true;
	}

	public static class Time
	{
		internal static float s_fTime, s_fDeltaTime, s_fRealtime;
		internal static int s_iFrameCount;

		public static float time => s_fTime;
		public static float deltaTime => s_fDeltaTime;
		public static float realtimeSinceStartup => s_fRealtime;
		public static int frameCount => s_iFrameCount;
		public static float timeScale { get; set; } = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.WriteLog(LogType.Log, message);
		public static void Log(object message, Object context) => Engine.WriteLog(LogType.Log, message);
		public static void LogWarning(object message) => Engine.WriteLog(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => Engine.WriteLog(LogType.Warning, message);
		public static void LogError(object message) => Engine.WriteLog(LogType.Error, message);
		public static void LogError(object message, Object context) => Engine.WriteLog(LogType.Error, message);
		public static void LogException(Exception exception) => Engine.WriteLog(LogType.Exception, exception);
	}

	/// <summary>Key/value store kept in a file under persistentDataPath (read on first use, written on each change).</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string[]> s_vValues;

		private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		private static Dictionary<string, string[]> Values
		{
			get
			{
				if (s_vValues == null)
				{
					s_vValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string[]>();
				}
				return s_vValues;
			}
		}

		internal static void Forget() => s_vValues = null;

		private static void Set(string key, string type, string value)
		{
			Values[key] = new[] { type, value };
			Save();
		}

		private static string Get(string key, string type) => Values.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;

		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key)) Save();
		}

		public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, "string", value ?? "");

		public static int GetInt(string key, int defaultValue = 0) => Get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, "float") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;
	}

	public static class Screen
	{
		public static int width => 1280;
		public static int height => 720;
		public static ScreenOrientation orientation => ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Linux Player";
		public static string operatingSystem => RuntimeInformation.OSDescription;

		/// <summary>A stable identifier for this machine, user and data folder (each folder is a device of its own).</summary>
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName + "/" + Engine.PersistentDataPath))).ToLowerInvariant();
	}

	/// <summary>Layers by name: Unity's built-in ones; the project's own layer settings are not here (-1).</summary>
	public static class LayerMask
	{
		private static readonly string[] s_vBuiltIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string sName) => string.IsNullOrEmpty(sName) ? -1 : Array.IndexOf(s_vBuiltIn, sName);
	}

	/// <summary>The keys the host holds (<see cref="DebugScreen.SetKey"/>); a key is down in the first frame it is held.</summary>
	public static class Input
	{
		public static bool anyKey => DebugScreen.s_vKeys.Count > 0;
		public static bool GetKey(KeyCode key) => DebugScreen.s_vKeys.ContainsKey(key);
		public static bool GetKeyDown(KeyCode key) => DebugScreen.s_vKeys.TryGetValue(key, out int iFrame) && iFrame == Time.frameCount;
	}

	/// <summary>Immediate-mode GUI of the debug components: what is drawn is recorded (<see cref="DebugScreen.Drawn"/>), a button
	/// is pressed in the frame after the host clicks it.</summary>
	public static class GUI
	{
		public static void Box(Rect position, string text) => DebugScreen.Draw("box", text);
		public static bool Button(Rect position, string text) => DebugScreen.Draw("button", text);
		public static void Label(Rect position, string text) => DebugScreen.Draw("label", text);
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static bool Button(string text, params GUILayoutOption[] options) => DebugScreen.Draw("button", text);
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
	}

	/// <summary>Mobile activity indicator: none on this player.</summary>
	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	/// <summary>Local notifications plug-in: not available on this player, calls do nothing.</summary>
	public static class NotificationServices
	{
		public static void CancelAllLocalNotifications() { }
		public static void CancelNotification(int id) { }
		public static void ScheduleNotification(int id, long delay, string title, string message, bool sound, bool vibrate, bool lights) { }
	}

	/// <summary>Android Java bridge: there is no Java side on this player, calls do nothing.</summary>
	public class AndroidJavaClass
	{
		public AndroidJavaClass(string className) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
	}
}

namespace UnityStandIn
{
	using UnityEngine;

	/// <summary>The host's side of OnGUI and the keyboard (not a Unity API): what the scripts' OnGUI drew in the last frame, a
	/// click on a drawn button, and the keys held.</summary>
	public static class DebugScreen
	{
		internal static readonly Dictionary<KeyCode, int> s_vKeys = new Dictionary<KeyCode, int>();
		private static List<(MonoBehaviour, string, string)> s_vDrawn = new List<(MonoBehaviour, string, string)>(), s_vDrawing;
		private static MonoBehaviour s_pOwner;
		private static string s_sClick;

		/// <summary>What OnGUI drew in the last frame, in order: the drawing script, the kind (button, label, box) and the text.</summary>
		public static IReadOnlyList<(MonoBehaviour pOwner, string sKind, string sText)> Drawn => s_vDrawn;

		/// <summary>Clicks the first button showing sText in the next frame's OnGUI (it returns true there once).</summary>
		public static void Click(string sText) => s_sClick = sText;

		/// <summary>Holds a key down (from the next frame) or lets it go.</summary>
		public static void SetKey(KeyCode eKey, bool bDown)
		{
			if (!bDown) s_vKeys.Remove(eKey);
			else if (!s_vKeys.ContainsKey(eKey)) s_vKeys[eKey] = Time.frameCount + 1;
		}

		/// <summary>The frame's OnGUI pass: each live script's OnGUI; a click not answered in it is dropped.</summary>
		internal static void OnGUI(IEnumerable<MonoBehaviour> vBehaviours)
		{
			s_vDrawing = new List<(MonoBehaviour, string, string)>();
			foreach (MonoBehaviour b in vBehaviours)
			{
				s_pOwner = b;
				Engine.Call(b, "OnGUI");
			}
			s_vDrawn = s_vDrawing;
			s_vDrawing = null;
			s_pOwner = null;
			s_sClick = null;
		}

		internal static bool Draw(string sKind, string sText)
		{
			s_vDrawing?.Add((s_pOwner, sKind, sText));
			if (s_vDrawing == null || sKind != "button" || sText != s_sClick) return false;
			s_sClick = null;
			return true;
		}

		internal static void Reset()
		{
			s_vKeys.Clear();
			s_vDrawn.Clear();
			s_sClick = null;
		}
	}
}

namespace UnityEngine.CrashLog
{
	/// <summary>Cloud crash reporting plug-in: not available here, nothing is reported.</summary>
	public static class CrashReporting
	{
		public static void Init(string upid, string appVersion, string userId) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Engine social API achievement (the type is only named by the game).</summary>
	public interface IAchievement
	{
	}
}

// Only make the lines `using UnityEngine.UI;` and `using UnityEngine.VR;` compile: the code
// imports these namespaces but uses nothing from them.
namespace UnityEngine.UI { internal static class ImportOnly { } }
namespace UnityEngine.VR { internal static class ImportOnly { } }
