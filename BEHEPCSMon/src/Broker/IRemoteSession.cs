/*
 * Contract for a disposable connection to a remote RPMS server. It runs named procedures with
 * positional arguments, reads server time, subscribes to remote events and controls or checks
 * event polling.
 */
using System;
using BEHEPCSMon.Config;

namespace BEHEPCSMon.Broker
{
    public interface IRemoteSession : IDisposable
    {
        DateTime GetServerTime();
        string CallRemoteProcedure(string rpcName, params object[] parameters);        
        bool UnsubscribeFromEvent(string eventName, EventHandler<IndianHealthService.BMXNet.RemoteEventArgs> currentHandler);
        bool SubscribeToEvent(string eventName, EventHandler<IndianHealthService.BMXNet.RemoteEventArgs> handler);
        bool PollingFailed { get; }
        void SetEventPollingState(bool state);
    }
}
