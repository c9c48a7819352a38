namespace Valvilio.BaseApiClient.Abstractions
{
    using System;

    /// <summary>
    /// A container for parameters used for constructing a WebSocket Client
    /// that can connect to a WebSocket hosted somewhere on a network.
    /// </summary>
    public interface IWebSocketClient
    {
        /// <summary>
        /// Gets or sets a URI that defines the network address of the WebSocket.
        /// </summary>
        Uri BaseUri { get; set; }

        /// <summary>
        /// Configure the <see cref="IWebSocketClient"/> with the given instance of an <see cref="IClientWebSocketWrapper"/>.
        /// </summary>
        /// <param name="clientWebSocketWrapper">An instance of <see cref="IClientWebSocketWrapper"/>.</param>
        void Initialize(IClientWebSocketWrapper clientWebSocketWrapper);
    }
}
