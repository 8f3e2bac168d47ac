// Stand-in for the NativeWebSocket library: a WebSocket client over .NET's ClientWebSocket. Its
// events run where the async code continues, on the engine's frame loop.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace NativeWebSocket {
	public class WebSocket {
		readonly Uri uri;
		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly SemaphoreSlim sending = new SemaphoreSlim(1, 1);
		public event Action OnOpen;
		/// <summary>
		/// Every message, text or binary, arrives as its bytes.
		/// </summary>
		public event Action<byte[]> OnMessage;
		public event Action<string> OnError;
		public event Action<int> OnClose;

		public WebSocket(string url) {
			uri = new Uri(url);
		}

		public async Task Connect() {
			try {
				await socket.ConnectAsync(uri, CancellationToken.None);
				OnOpen?.Invoke();
				byte[] buffer = new byte[8192];
				MemoryStream message = new MemoryStream();
				while (socket.State == WebSocketState.Open) {
					WebSocketReceiveResult r = await socket.ReceiveAsync(buffer, CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close) {
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
						break;
					}
					message.Write(buffer, 0, r.Count);
					if (r.EndOfMessage) {
						byte[] data = message.ToArray();
						message.SetLength(0);
						// A failing handler is printed, as an exception in a script is, and the
						// connection stays.
						try {
							OnMessage?.Invoke(data);
						} catch (Exception e) {
							Debug.LogError(e.ToString());
						}
					}
				}
			} catch (Exception e) {
				OnError?.Invoke(e.Message);
			}
			OnClose?.Invoke((int)(socket.CloseStatus ?? WebSocketCloseStatus.Empty));
		}

		/// <summary>
		/// Sends a binary message, one at a time.
		/// </summary>
		public async Task Send(byte[] bytes) {
			await sending.WaitAsync();
			try {
				await socket.SendAsync(bytes, WebSocketMessageType.Binary, true, CancellationToken.None);
			} finally {
				sending.Release();
			}
		}

		public async Task Close() {
			try {
				await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			} catch (Exception e) {
				OnError?.Invoke(e.Message);
			}
		}
	}
}
