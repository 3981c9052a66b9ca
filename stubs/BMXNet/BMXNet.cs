/*
 * Stand-in for the RPMS broker client library (IndianHealthService.BMXNet), which is not served:
 * only the members the code calls, as a TCP client of the RPMS stand-in server (stubs/RpmsServer).
 *
 * Wire format (shared with stubs/RpmsServer, UTF-8, one message per line):
 *   A message is fields joined by TAB and ended by LF. In a field, '\' is written "\\", TAB "\t",
 *   LF "\n" and CR "\r", so any text (the RPMS delimiters ^ \x1C \x1D \x1E included) passes unchanged.
 *   Requests, answered by one reply line each:
 *     SIGNON ns access verify      -> OK duz             (a wrong code: ERR message)
 *     RPC name param...            -> OK result          (an unknown RPC or failure: ERR message)
 *     SUB eventName / UNSUB name   -> OK 0               (0 is success, as EventServices returns)
 *     POLL                         -> OK [name details]...  (events raised since the last poll)
 *     BYE                          -> OK, then the server closes the connection
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// The host session stand-in (stubs/VueCentric) sends its RPCs with several parameters through Send.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VueCentric")]
// The RPMS stand-in server reads and writes the same wire format with Escape/Unescape.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RpmsServer")]

namespace IndianHealthService.BMXNet
{
    public class BMXNetException : Exception
    {
        public BMXNetException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class RemoteEventArgs : EventArgs
    {
        public string EventType { get; set; }
        public string Details { get; set; }
    }

    public class BMXNetBroker
    {
        private TcpClient client;
        private StreamReader reader;
        private StreamWriter writer;
        private readonly object sync = new object();

        public static BMXNetBroker CreateSocketBroker() => new BMXNetBroker();

        public bool IsConnected => client != null && client.Connected;

        public RemoteSession PrimaryRemoteSession { get; private set; }

        public string DUZ { get; private set; }

        public void Open(string server, int port, string @namespace, string accessCode, string verifyCode, int sendTimeout, int receiveTimeout)
        {
            Close();
            try
            {
                client = new TcpClient { SendTimeout = sendTimeout, ReceiveTimeout = receiveTimeout };
                client.Connect(server, port);
            }
            catch (SocketException e)
            {
                client = null;
                throw new BMXNetException($"Unable to connect to {server}:{port}. {e.Message}", e);
            }
            var stream = client.GetStream();
            reader = new StreamReader(stream, new UTF8Encoding(false));
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
            try
            {
                DUZ = Send("SIGNON", @namespace, accessCode, verifyCode)[0];
            }
            catch
            {
                Close();
                throw;
            }
            PrimaryRemoteSession = new RemoteSession(this);
        }

        public void Close()
        {
            if (PrimaryRemoteSession != null)
                PrimaryRemoteSession.EventServices.IsEventPollingEnabled = false;
            lock (sync)
            {
                if (client == null)
                    return;
                try
                {
                    if (client.Connected)
                        writer.WriteLine("BYE");
                }
                catch (IOException) { }
                client.Close();
                client = null;
            }
        }

        /// <summary>Sends one request and returns the reply's fields after OK; ERR raises BMXNetException.</summary>
        internal string[] Send(params string[] fields)
        {
            lock (sync)
            {
                if (client == null)
                    throw new BMXNetException("The broker is not connected.");
                string line;
                try
                {
                    writer.WriteLine(string.Join("\t", fields.Select(f => Escape(f ?? ""))));
                    line = reader.ReadLine();
                }
                catch (IOException e)
                {
                    throw new BMXNetException("The connection to the server was lost. " + e.Message, e.InnerException as SocketException ?? (Exception)e);
                }
                if (line == null)
                    throw new BMXNetException("The server closed the connection.");
                var reply = line.Split('\t').Select(Unescape).ToArray();
                if (reply[0] != "OK")
                    throw new BMXNetException(reply.Length > 1 ? reply[1] : "The server refused the request.");
                return reply.Skip(1).ToArray();
            }
        }

        internal static string Escape(string s) =>
            s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        internal static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public class RemoteSession
    {
        private readonly BMXNetBroker broker;

        internal RemoteSession(BMXNetBroker broker)
        {
            this.broker = broker;
            EventServices = new RemoteEventService(this);
        }

        public RemoteEventService EventServices { get; }

        /// <summary>True once an event poll has failed (the connection broke); the owner reconnects.</summary>
        public bool PollingFailed { get; internal set; }

        public string TransmitRPC(string rpcName, string parameterText) =>
            broker.Send("RPC", rpcName, parameterText)[0];

        internal string[] Send(params string[] fields) => broker.Send(fields);
    }

    public class RemoteEventService
    {
        private const int PollIntervalMs = 500;
        private readonly RemoteSession session;
        private Timer pollTimer;

        internal RemoteEventService(RemoteSession session)
        {
            this.session = session;
        }

        public event EventHandler<RemoteEventArgs> RpmsEvent;

        public int Subscribe(string eventName) => int.Parse(session.Send("SUB", eventName)[0]);

        public int Unsubscribe(string eventName) => int.Parse(session.Send("UNSUB", eventName)[0]);

        public bool IsEventPollingEnabled
        {
            get => pollTimer != null;
            set
            {
                if (value && pollTimer == null)
                    pollTimer = new Timer(_ => Poll(), null, PollIntervalMs, PollIntervalMs);
                else if (!value && pollTimer != null)
                {
                    pollTimer.Dispose();
                    pollTimer = null;
                }
            }
        }

        private void Poll()
        {
            string[] events;
            try
            {
                events = session.Send("POLL");
            }
            catch (BMXNetException)
            {
                session.PollingFailed = true;
                IsEventPollingEnabled = false;
                return;
            }
            for (int i = 0; i + 1 < events.Length; i += 2)
                RpmsEvent?.Invoke(session, new RemoteEventArgs { EventType = events[i], Details = events[i + 1] });
        }
    }
}
