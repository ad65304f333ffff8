// Stand-in for the Unity engine's yield instructions, resource loading and web requests (WWW, WWWForm),
// written from the game's calls. WWW makes real HTTP requests, to this machine only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine
{
	/// <summary>Something a coroutine can wait on; the engine resumes it once Ready (WaitForSeconds: on Time.time).</summary>
	public class YieldInstruction
	{
		internal virtual bool Ready => true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_pOwner;
		internal System.Collections.IEnumerator m_pRoutine;
		internal string m_sMethod;
		internal object m_pWait;
		internal int m_iYieldFrame;
		internal float m_fResumeAt;
		internal bool m_bDone;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	/// <summary>Resumes after the frame's LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Done on the frame after it was started.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal int m_iDoneFrame = Time.frameCount + 1;

		public bool isDone => Time.frameCount >= m_iDoneFrame;

		internal override bool Ready => isDone;
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_pAsset;

		public Object asset => m_pAsset;
	}

	/// <summary>
	/// Loads from the folder Engine.ResourcesPath: "Dir/Name" is a file Dir/Name.* (a TextAsset); a path whose
	/// last part names a component type (or a load typed as a component) is a blank placeholder prefab;
	/// textures, fonts, materials and clips are blank placeholders.
	/// </summary>
	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type systemTypeInstance) => Engine.LoadResource(path, systemTypeInstance);
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static ResourceRequest LoadAsync<T>(string path) where T : Object =>
			new ResourceRequest { m_pAsset = Load(path, typeof(T)) };
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_vFields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string sField, byte[] vData, string sFileName)> m_vFiles = new List<(string, byte[], string)>();

		public void AddField(string fieldName, string value) => m_vFields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) => m_vFiles.Add((fieldName, contents, fileName));

		internal HttpContent ToContent()
		{
			if (m_vFiles.Count == 0) return new FormUrlEncodedContent(m_vFields);
			var pContent = new MultipartFormDataContent();
			foreach (var p in m_vFields) pContent.Add(new StringContent(p.Value), p.Key);
			foreach (var f in m_vFiles) pContent.Add(new ByteArrayContent(f.vData), f.sField, f.sFileName);
			return pContent;
		}
	}

	/// <summary>
	/// An HTTP GET (or a POST of a form) to 127.0.0.1/localhost; any other host ends at once with error set.
	/// The request runs in the background; isDone turns true on a later frame, when the engine steps.
	/// </summary>
	public class WWW : YieldInstruction
	{
		private static readonly HttpClient s_pClient = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

		internal Task m_pTask;
		internal int m_iStartFrame = Time.frameCount;
		internal bool m_bDone;
		private byte[] m_vBytes = Array.Empty<byte>();

		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public bool isDone => m_bDone;
		public byte[] bytes => m_vBytes;
		public string text => Encoding.UTF8.GetString(m_vBytes);

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri pUri) || !pUri.IsLoopback)
			{
				error = "Cannot connect to destination host";
				m_bDone = true;
				return;
			}
			m_pTask = Task.Run(() => Send(pUri, form));
			Engine.Track(this);
		}

		private async Task Send(Uri pUri, WWWForm pForm)
		{
			try
			{
				using HttpResponseMessage pResponse = pForm == null
					? await s_pClient.GetAsync(pUri).ConfigureAwait(false)
					: await s_pClient.PostAsync(pUri, pForm.ToContent()).ConfigureAwait(false);
				m_vBytes = await pResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders["STATUS"] = "HTTP/1.1 " + (int)pResponse.StatusCode + " " + pResponse.ReasonPhrase;
				foreach (var h in pResponse.Headers.Concat(pResponse.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				if (!pResponse.IsSuccessStatusCode) error = (int)pResponse.StatusCode + " " + pResponse.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e is TaskCanceledException ? "Request timeout" : e.Message;
			}
		}

		/// <summary>A texture from the downloaded image bytes.</summary>
		public Texture2D texture
		{
			get
			{
				var pTexture = new Texture2D(2, 2);
				LoadImageIntoTexture(pTexture);
				return pTexture;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(m_vBytes);

		internal override bool Ready => m_bDone;
	}
}
