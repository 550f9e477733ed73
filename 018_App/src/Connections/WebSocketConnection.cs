/*
 * Adapts one ClientWebSocket to the IWebSocketChannel interface by forwarding each call unchanged
 * to that socket. The public methods and the explicit interface members both end at the same
 * socket, so code holding the class and code holding the interface share one connection and its
 * state.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace Connections
{
    /// <summary>
    /// Wrapper for websocket which wrap it's native method for easier usage: the ClientWebSocket
    /// implementation of the message connection's channel (IWebSocketChannel).
    /// </summary>
    public class WebSocketConnection : IWebSocketChannel
    {
        /// <summary>
        /// Created with the instance and never replaced; a ClientWebSocket can connect only once,
        /// so reconnecting after a close or failure needs a new WebSocketConnection.
        /// </summary>
        private readonly ClientWebSocket webSocket = new ClientWebSocket();

        public WebSocketState ConnectionState => webSocket.State;

        public Task CloseSocketAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken) => webSocket.CloseAsync(closeStatus, statusDescription, cancellationToken);
        public Task ConnectSocketAsync(Uri uri, CancellationToken cancellationToken) => webSocket.ConnectAsync(uri, cancellationToken);
        /// <summary>
        /// The result's Count and EndOfMessage tell how much of the buffer was filled; a message
        /// longer than the buffer arrives over several calls.
        /// </summary>
        public Task<WebSocketReceiveResult> ReceiveMessageAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken) => webSocket.ReceiveAsync(buffer, cancellationToken);
        public Task SendMessageAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken) => webSocket.SendAsync(buffer, messageType, endOfMessage, cancellationToken);

        // IWebSocketChannel under its own names.
        WebSocketState IWebSocketChannel.State => ConnectionState;
        /// <summary>
        /// Reached only through an IWebSocketChannel reference; it delegates to the public method
        /// so both paths behave alike.
        /// </summary>
        Task IWebSocketChannel.SendAsync(ArraySegment<byte> buffer, WebSocketMessageType messageType, bool endOfMessage, CancellationToken cancellationToken) => SendMessageAsync(buffer, messageType, endOfMessage, cancellationToken);
        Task IWebSocketChannel.ConnectAsync(Uri uri, CancellationToken cancellationToken) => ConnectSocketAsync(uri, cancellationToken);
        Task<WebSocketReceiveResult> IWebSocketChannel.ReceiveAsync(ArraySegment<byte> buffer, CancellationToken cancellationToken) => ReceiveMessageAsync(buffer, cancellationToken);
        Task IWebSocketChannel.CloseAsync(WebSocketCloseStatus closeStatus, string statusDescription, CancellationToken cancellationToken) => CloseSocketAsync(closeStatus, statusDescription, cancellationToken);
    }
}
