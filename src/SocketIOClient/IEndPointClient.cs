using System;
using SocketIOClient.Messages;

namespace SocketIOClient
{
    /// <summary>
    /// In socket.io, an endpoint is an individual route a client can connect to.
    /// 
    /// When calling socket.On(eventName, callback) you're binding to the default endpoint '/'.
    /// 
    /// You can bind to multiple endpoints on the same server without creating a new connection.
    /// This way you can shift the responsibility of things like events and ids to each part of your
    /// application without polluting other parts. This is separation of concerns.
    /// </summary>
    /// <remarks>
    /// See https://github.com/LearnBoost/socket.io/wiki/Rooms for more info.
    /// </remarks>
    public interface IEndPointClient
    {
        void On(string eventName, Action<IMessage> action);
        void Emit(string eventName, dynamic payload, Action<dynamic> callBack);
        void Send(IMessage msg);
    }
}
