// Stand-in for the NativeWebSocket package. The scripts in the build so far only name its namespace; its
// WebSocket class (on ClientWebSocket) comes with the first websocket game brought into the build.
namespace NativeWebSocket
{
    public enum WebSocketState { Connecting, Open, Closing, Closed }
}
