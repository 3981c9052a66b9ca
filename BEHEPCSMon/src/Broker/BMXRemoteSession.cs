/*
 * Wraps one BMXNet socket broker as a remote session to an RPMS server. The connection details are
 * read from the service proxy's tenant when the session is built. GetServerTime,
 * CallRemoteProcedure and the subscribe and unsubscribe calls each go through OpenConnection
 * first. OpenConnection reopens the broker when it is not connected or its polling has failed, so
 * callers never open it themselves. RPC arguments are joined into one caret-delimited string.
 * Subscribing attaches a handler to the broker's event services and turns event polling on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using BEHEPCSMon.Config;
using IndianHealthService.BMXNet;

#pragma warning disable CS0168
namespace BEHEPCSMon.Broker
{
    public class BMXRemoteSession : IRemoteSession
    {
        private readonly string server;
        private readonly int port;
        private readonly string @namespace;
        private readonly string accessCode;
        private readonly string verifyCode;
        private readonly int timeout;
        private const string ServerTimeRpcName = "BEHOEP7 UTC";

        IndianHealthService.BMXNet.BMXNetBroker broker;

        public BMXRemoteSession(IServiceProxy serviceProxy)
        {
            var tenant = serviceProxy.Tenant;

            server = tenant.Ip;
            port = tenant.Port;
            @namespace = tenant.Namespace;
            accessCode = tenant.AccessCode;
            verifyCode = tenant.VerifyCode;
            // The same value is passed as both timeout arguments to broker.Open.
            timeout = 100_000;

            broker = BMXNetBroker.CreateSocketBroker();
        }

        private void OpenConnection()
        {
            // The broker is reopened when it is disconnected or its primary session reports a
            // polling failure; a connected, healthy broker is left alone.
            if (!broker.IsConnected || PollingFailed)
                broker.Open(server, port, @namespace, accessCode, verifyCode, timeout, timeout);
        }

        public DateTime GetServerTime()
        {
            var stopWatch = new Stopwatch();
            OpenConnection();
            // The UTC RPC is sent with an empty argument, and the reply goes to DateTime.Parse,
            // which throws FormatException on text it cannot parse.
            string response = broker.PrimaryRemoteSession.TransmitRPC(ServerTimeRpcName, string.Empty);
            var result = DateTime.Parse(response);
            stopWatch.Stop();
            result -= stopWatch.Elapsed;
            return result;
        }

        public string CallRemoteProcedure(string rpcName, params object[] parameters)
        {
            OpenConnection();
            var sb = new StringBuilder();
            // With no parameters the argument string stays empty. Otherwise each item is followed
            // by a caret and the last caret is removed, so ("A", 2) becomes "A^2". A null item
            // appends nothing and leaves an empty field.
            if (parameters.Length > 0)
            {
                foreach (var item in parameters)
                {
                    sb.Append(item).Append("^");
                }
                sb.Remove(sb.Length - 1, 1);
            }
            return broker.PrimaryRemoteSession.TransmitRPC(rpcName, sb.ToString());
        }

        public void Dispose()
        {
            // Event polling is switched off before closing only when a primary session exists;
            // Close is called in either case.
            if (broker?.PrimaryRemoteSession != null)
            {
                broker.PrimaryRemoteSession.EventServices.IsEventPollingEnabled = false;
            }
            broker.Close();
        }

        public bool SubscribeToEvent(string eventName, EventHandler<RemoteEventArgs> handler)
        {
            OpenConnection();

            var remoteEventServices = broker.PrimaryRemoteSession.EventServices;
            // Subscribe returning zero counts as success. Only then are the handler attached and
            // polling enabled, so a failed subscription leaves no handler registered.
            var result = remoteEventServices.Subscribe(eventName) == 0;
            if (result)
            {
                remoteEventServices.RpmsEvent += handler;
                remoteEventServices.IsEventPollingEnabled = true;
            }
            return result;
        }

        public bool UnsubscribeFromEvent(string eventName, EventHandler<RemoteEventArgs> currentHandler)
        {
            OpenConnection();

            var remoteEventServices = broker.PrimaryRemoteSession.EventServices;
            var result = remoteEventServices.Unsubscribe(eventName) == 0;

            // The handler is detached whatever Unsubscribe returned; a null handler skips this
            // step.
            if (currentHandler != null)
                remoteEventServices.RpmsEvent -= currentHandler;

            return result;
        }

        /// <summary>
        /// Unlike the subscribe calls, this does not call OpenConnection, so it acts on whatever
        /// primary session the broker currently holds.
        /// </summary>
        public void SetEventPollingState(bool state)
        {
            broker.PrimaryRemoteSession.EventServices.IsEventPollingEnabled = state;
        }

        /// <summary>
        /// False when there is no broker or no primary session; OpenConnection reads this to decide
        /// whether to reopen.
        /// </summary>
        public bool PollingFailed => broker?.PrimaryRemoteSession?.PollingFailed ?? false;
    }
}
