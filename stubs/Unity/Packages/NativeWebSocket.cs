// Stand-in for the NativeWebSocket package: a WebSocket client on System.Net.WebSockets.ClientWebSocket with the
// members the socket games call. Connect, Close and their events run where the caller awaits (the main thread);
// received messages wait in a queue until the script's Update calls DispatchMessageQueue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NativeWebSocket
{
    public enum WebSocketState { Connecting, Open, Closing, Closed }

    /// <summary>
    /// Only two codes are named here, while NativeWebSocket's enum names the other standard close
    /// codes; any other status still arrives cast to this type, as the 1005 of an empty close
    /// status does.
    /// </summary>
    public enum WebSocketCloseCode { Normal = 1000, Abnormal = 1006 }

    public class WebSocket
    {
        readonly Uri uri;
        readonly ClientWebSocket socket = new ClientWebSocket();
        readonly List<byte[]> queue = new List<byte[]>();

        public event Action OnOpen;
        public event Action<byte[]> OnMessage;
        public event Action<string> OnError;
        public event Action<WebSocketCloseCode> OnClose;

        public WebSocket(string url, Dictionary<string, string> headers = null)
        {
            uri = new Uri(url);
            if (headers != null)
                foreach (var h in headers) socket.Options.SetRequestHeader(h.Key, h.Value);
        }

        public WebSocketState State => socket.State switch
        {
            System.Net.WebSockets.WebSocketState.Connecting => WebSocketState.Connecting,
            System.Net.WebSockets.WebSocketState.Open => WebSocketState.Open,
            System.Net.WebSockets.WebSocketState.CloseSent or System.Net.WebSockets.WebSocketState.CloseReceived => WebSocketState.Closing,
            _ => WebSocketState.Closed,
        };

        /// <summary>Connects, then receives until the socket closes; only then does the task complete.</summary>
        public async Task Connect()
        {
            try
            {
                await socket.ConnectAsync(uri, CancellationToken.None);
                OnOpen?.Invoke();
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (socket.State == System.Net.WebSockets.WebSocketState.Open)
                {
                    var r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == System.Net.WebSockets.WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    lock (queue) queue.Add(message.ToArray());
                    message.SetLength(0);
                }
                OnClose?.Invoke((WebSocketCloseCode)(int)(socket.CloseStatus ?? WebSocketCloseStatus.Empty));
            }
            catch (Exception e)
            {
                OnError?.Invoke(e.Message);
                OnClose?.Invoke(WebSocketCloseCode.Abnormal);
            }
        }

        public Task SendText(string message) =>
            socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);

        public async Task Close(WebSocketCloseCode code = WebSocketCloseCode.Normal)
        {
            if (State == WebSocketState.Open)
                await socket.CloseAsync((WebSocketCloseStatus)(int)code, "", CancellationToken.None);
        }

        /// <summary>Hands the messages received so far to OnMessage, on the calling (main) thread.</summary>
        public void DispatchMessageQueue()
        {
            byte[][] messages;
            lock (queue) { messages = queue.ToArray(); queue.Clear(); }
            foreach (var m in messages) OnMessage?.Invoke(m);
        }
    }
}
