// Stand-in for UnityEngine.Networking.UnityWebRequest / DownloadHandler (Unity's web module): a real HTTP GET through System.Net.Http.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
	}

	public class UnityWebRequest {
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public string url { get; private set; }
		public DownloadHandler downloadHandler { get; private set; }
		public bool isNetworkError { get; private set; }
		public string error { get; private set; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri, downloadHandler = new DownloadHandler() }; }

		// The returned operation is done when the answer (or the failure) is in.
		public AsyncOperation Send() {
			var op = new AsyncOperation();
			Task.Run(async () => {
				try {
					HttpResponseMessage r = await http.GetAsync(url);
					downloadHandler.data = await r.Content.ReadAsByteArrayAsync();
				} catch (Exception e) {
					isNetworkError = true;
					error = e.GetBaseException().Message;
				}
				Thread.MemoryBarrier();
				op.isDone = true;
			});
			return op;
		}
	}
}
