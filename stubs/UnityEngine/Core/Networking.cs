// Stand-in for the Unity engine (UnityEngine): UnityWebRequest (UnityEngine.Networking) handing on to HttpClient
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		public string text => m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data);
		public byte[] data => m_Data;
		public bool isDone { get; internal set; }
		public void Dispose() { }
	}
	public sealed class DownloadHandlerBuffer : DownloadHandler { }
	public class UploadHandler : IDisposable { public void Dispose() { } }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		internal override bool Finished => webRequest.Poll();
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

		static readonly HttpClient client = new HttpClient();
		internal static readonly List<Task> pending = new List<Task>();
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		Task<(long code, byte[] body, string error, bool networkError)> task;
		UnityWebRequestAsyncOperation op;

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
		public UploadHandler uploadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public Result result { get; private set; } = Result.InProgress;
		public bool isNetworkError => result == Result.ConnectionError;
		public bool isHttpError => result == Result.ProtocolError;
		public float downloadProgress => isDone ? 1f : 0f;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET);
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (op != null) return op;
			op = new UnityWebRequestAsyncOperation { webRequest = this };
			string u = url, m = method;
			int t = timeout;
			task = Task.Run(async () =>
			{
				try
				{
					// Only method and URL are sent; uploadHandler data is never attached as a
					// request body, unlike Unity.
					using (var req = new HttpRequestMessage(new HttpMethod(m), u))
					using (var cts = new System.Threading.CancellationTokenSource(t > 0 ? TimeSpan.FromSeconds(t) : TimeSpan.FromSeconds(100)))
					using (var resp = await client.SendAsync(req, cts.Token))
					{
						var body = await resp.Content.ReadAsByteArrayAsync();
						long code = (long)resp.StatusCode;
						return (code, body, code >= 400 ? "HTTP/1.1 " + code + " " + resp.ReasonPhrase : null, false);
					}
				}
				catch (Exception e) { return (0L, (byte[])null, e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host", true); }
			});
			lock (pending) pending.Add(task);
			return op;
		}

		// observed by the frame loop (main thread): copies the finished response into the request
		internal bool Poll()
		{
			if (isDone) return true;
			if (task == null || !task.IsCompleted) return false;
			lock (pending) pending.Remove(task);
			var (code, body, err, networkError) = task.Result;
			responseCode = code;
			error = err;
			if (downloadHandler != null) { downloadHandler.m_Data = body ?? new byte[0]; downloadHandler.isDone = true; }
			result = networkError ? Result.ConnectionError : code >= 400 ? Result.ProtocolError : Result.Success;
			isDone = true;
			return true;
		}

		/// <summary>
		/// Does nothing in this stub: the background request keeps running and its result is still
		/// applied when polled, unlike Unity, where Abort stops the request.
		/// </summary>
		public void Abort() { }
		/// <summary>
		/// The header is discarded here and never sent, unlike Unity, which adds it to the outgoing
		/// request.
		/// </summary>
		public void SetRequestHeader(string name, string value) { }
		/// <summary>
		/// Always null in this stub, unlike Unity, which returns the named response header.
		/// </summary>
		public string GetResponseHeader(string name) => null;
		public void Dispose() { }
	}
}
