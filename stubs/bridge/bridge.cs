// Stand-in for the outside programming app that drives the simulated robots: a WebSocket server on
// ws://127.0.0.1:18080, where gateway connects. Each line typed is sent: "NAME: hex bytes" as a
// command frame (255, the name's length, the name in UTF-16, the bytes), any other line as text.
// Each message received is printed: a command reply as "NAME: hex bytes", anything else as text.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public class bridge {
	static readonly Regex command = new Regex(@"^([^:]+):((\s*[0-9A-Fa-f]{2})+)\s*$");
	readonly HttpListener listener = new HttpListener();
	WebSocket client;
	public event Action<string> received;

	static void Main() {
		bridge b = new bridge();
		b.received += Console.WriteLine;
		b.start();
		Console.WriteLine("Listening on ws://127.0.0.1:18080; each line typed is sent.");
		for (string line; (line = Console.ReadLine()) != null;) {
			if (line.Trim().Length > 0)
				b.send(line.Trim());
		}
		Thread.Sleep(Timeout.Infinite);
	}

	public void start() {
		listener.Prefixes.Add("http://127.0.0.1:18080/");
		listener.Start();
		Task.Run(accept);
	}
	public void stop() {
		listener.Close();
		client?.Abort();
	}

	async Task accept() {
		while (listener.IsListening) {
			try {
				HttpListenerContext ctx = await listener.GetContextAsync();
				if (!ctx.Request.IsWebSocketRequest) {
					ctx.Response.StatusCode = 400;
					ctx.Response.Close();
					continue;
				}
				WebSocket ws = (await ctx.AcceptWebSocketAsync(null)).WebSocket;
				client = ws;
				_ = Task.Run(() => receive(ws));
			} catch (Exception) when (!listener.IsListening) {
				return;
			}
		}
	}

	async Task receive(WebSocket ws) {
		byte[] buffer = new byte[8192];
		MemoryStream message = new MemoryStream();
		try {
			while (ws.State == WebSocketState.Open) {
				WebSocketReceiveResult r = await ws.ReceiveAsync(buffer, CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close)
					break;
				message.Write(buffer, 0, r.Count);
				if (r.EndOfMessage) {
					received?.Invoke(decode(message.ToArray()));
					message.SetLength(0);
				}
			}
		} catch (WebSocketException) {
		}
	}

	public void send(string line) {
		WebSocket ws = client;
		if (ws == null || ws.State != WebSocketState.Open) {
			Console.WriteLine("(no simulator connected)");
			return;
		}
		Match m = command.Match(line);
		if (!m.Success) {
			ws.SendAsync(Encoding.UTF8.GetBytes(line), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			return;
		}
		string name = m.Groups[1].Value.Trim();
		byte[] payload = Regex.Matches(m.Groups[2].Value, "[0-9A-Fa-f]{2}").Select(h => Convert.ToByte(h.Value, 16)).ToArray();
		byte[] frame = new byte[] { 255, (byte)name.Length }.Concat(Encoding.Unicode.GetBytes(name)).Concat(payload).ToArray();
		ws.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
	}

	static string decode(byte[] data) {
		if (data.Length > 2 && data[0] == 255 && data.Length >= 2 + data[1] * 2) {
			string name = Encoding.Unicode.GetString(data, 2, data[1] * 2);
			return name + ": " + string.Join(" ", data.Skip(2 + data[1] * 2).Select(b => b.ToString("x2")));
		}
		return Encoding.UTF8.GetString(data);
	}
}
