// Stand-in for Unity's web requests (UnityEngine.Networking): http(s) through HttpClient and
// file:// from disk, on a background task, with the progress running 0..1.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public byte[] data { get; internal set; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation {
	}

	public class UnityWebRequest {
		/// <summary>
		/// Unity's Result also has DataProcessingError, which this stub never gives.
		/// </summary>
		public enum Result { InProgress, Success, ConnectionError, ProtocolError }
		static readonly HttpClient client = new HttpClient();
		string url;
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public Result result { get; private set; }
		public string error { get; private set; }

		public static UnityWebRequest Get(string url) => new UnityWebRequest { url = url };

		public UnityWebRequestAsyncOperation SendWebRequest() {
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
			// The result, the data and isDone are set from a pool thread at any moment in a frame,
			// whereas Unity changes them on the main thread between frames.
			Task.Run(async () => {
				try {
					Uri uri = new Uri(url);
					if (uri.IsFile) {
						downloadHandler.data = File.ReadAllBytes(uri.LocalPath);
					} else {
						using HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead);
						if (!response.IsSuccessStatusCode) {
							result = Result.ProtocolError;
							error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
							return;
						}
						long total = response.Content.Headers.ContentLength ?? 0;
						using Stream body = await response.Content.ReadAsStreamAsync();
						MemoryStream got = new MemoryStream();
						byte[] buffer = new byte[8192];
						for (int n; (n = await body.ReadAsync(buffer)) > 0;) {
							got.Write(buffer, 0, n);
							if (total > 0)
								op.progress = (float)got.Length / total;
						}
						downloadHandler.data = got.ToArray();
					}
					result = Result.Success;
				} catch (Exception e) {
					result = Result.ConnectionError;
					error = e.Message;
				} finally {
					op.progress = 1;
					op.isDone = true;
				}
			});
			return op;
		}
	}
}
