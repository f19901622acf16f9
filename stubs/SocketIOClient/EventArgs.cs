// Stand-in for the socket.io 0.9 client's event arguments, which NuGet here does not serve.
using System;
using SocketIOClient.Messages;

namespace SocketIOClient
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string message)
            : this(message, null)
        {
        }

        public ErrorEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(IMessage msg)
        {
            Message = msg;
        }

        public IMessage Message { get; private set; }
    }
}
