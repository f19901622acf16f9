/*
 * Declares a read-only view of a Socket.IO message: its type, raw and encoded text, event name,
 * optional acknowledgement id and decoded JSON payload. Only Endpoint is settable.
 */
using System;

namespace SocketIOClient.Messages
{
    /// <summary>
    /// Interface representing a Socket.IO message
    /// </summary>
    public interface IMessage
    {
        SocketIOMessageTypes MessageType { get; }
        string RawMessage { get; }
        string Event { get; }
        int? AckId { get; }
        string Endpoint { get; set; }
        string MessageText { get; }
        JsonEncodedEventMessage Json { get; }

        [Obsolete(".JsonEncodedMessage has been deprecated. Please use .Json instead.")]
        JsonEncodedEventMessage JsonEncodedMessage { get; }
        String Encoded { get; }
    }
}
