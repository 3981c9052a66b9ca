/*
 * Stand-in for the RPMS server (not to be had here): one console server on 127.0.0.1 for every
 * client stand-in of this code base (stubs/BMXNet, and the host session in stubs/VueCentric).
 * Usage: RpmsServer <port> <data file> [--ntp]. Port 0 takes a free port; the port in use is printed;
 * --ntp also starts the NTP responder (Ntp.cs).
 *
 * Wire format (UTF-8, one message per line): fields joined by TAB and ended by LF; in a field '\'
 * is written "\\", TAB "\t", LF "\n" and CR "\r" (the broker client's Escape/Unescape, shared).
 * Requests and their replies:
 *   SIGNON ns access verify -> OK duz       (checked against the "user" rows; a wrong code: ERR message)
 *   RPC name param...       -> OK result    (an unknown RPC, a call before sign-on or a failure: ERR message)
 *   SUB name / UNSUB name   -> OK 0
 *   POLL                    -> OK [name details]...  (the events raised for this connection since the last poll)
 *   BYE                     -> OK, then the connection closes
 * RPCs are the methods marked [Rpc("NAME")] in the partial class files beside this one; console
 * commands (a line typed on the server's console) are the methods marked [Command("word")].
 * The data lives in one plain file (see Data.cs); what an RPC changes is written back to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using IndianHealthService.BMXNet;

namespace RpmsServer
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public CommandAttribute(string word) { Word = word; }
        public string Word { get; }
    }

    /// <summary>One client connection: its signed-on user, its event subscriptions and pending events.</summary>
    public class Connection
    {
        public string Duz { get; internal set; }
        internal readonly HashSet<string> Subscriptions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<string> PendingEvents = new List<string>();
    }

    public partial class Server
    {
        private readonly Dictionary<string, MethodInfo> rpcs = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Connection> connections = new List<Connection>();
        private TcpListener listener;

        public Server(string dataFile)
        {
            Data = new Data(dataFile);
            foreach (var method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var rpc = method.GetCustomAttribute<RpcAttribute>();
                if (rpc != null)
                    rpcs[rpc.Name] = method;
                var command = method.GetCustomAttribute<CommandAttribute>();
                if (command != null)
                    commands[command.Word] = method;
            }
        }

        public Data Data { get; }

        /// <summary>Written to for what the server does; Console by default.</summary>
        public TextWriter Log { get; set; } = Console.Out;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: RpmsServer <port> <data file>");
                Environment.Exit(2);
            }
            var server = new Server(args[1]);
            server.Start(int.Parse(args[0]));
            Console.WriteLine($"RPMS stand-in listening on 127.0.0.1:{server.Port} with data {Path.GetFullPath(args[1])}");
            if (args.Contains("--ntp"))
                NtpResponder.TryStart(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
                Console.WriteLine(server.RunCommand(line));
        }

        /// <summary>Starts listening on 127.0.0.1 (port 0: a free one) and serves each client on its own thread.</summary>
        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    catch (ObjectDisposedException) { return; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        /// <summary>Runs one console command line and returns what it prints.</summary>
        public string RunCommand(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            if (!commands.TryGetValue(words[0], out var method))
                return "Unknown command. Commands: " + string.Join(", ", commands.Keys);
            try
            {
                return (string)method.Invoke(this, new object[] { words.Skip(1).ToArray() });
            }
            catch (TargetInvocationException e)
            {
                return "Error: " + e.InnerException.Message;
            }
        }

        /// <summary>Queues an event for every connection subscribed to its name.</summary>
        public void RaiseEvent(string name, string details)
        {
            lock (connections)
            {
                foreach (var connection in connections.Where(c => c.Subscriptions.Contains(name)))
                    connection.PendingEvents.AddRange(new[] { name, details });
            }
            Log.WriteLine($"Event {name} raised");
        }

        /// <summary>Runs an RPC as the given connection would; used by the network loop and by tests.</summary>
        public string CallRpc(Connection connection, string name, params string[] parameters)
        {
            if (connection.Duz == null)
                throw new InvalidOperationException("Not signed on.");
            if (!rpcs.TryGetValue(name, out var method))
                throw new InvalidOperationException($"Remote procedure '{name}' doesn't exist on the server.");
            try
            {
                lock (Data)
                    return (string)method.Invoke(this, new object[] { connection, parameters });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private void Serve(TcpClient client)
        {
            var connection = new Connection();
            lock (connections)
                connections.Add(connection);
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, new UTF8Encoding(false));
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var fields = line.Split('\t').Select(BMXNetBroker.Unescape).ToArray();
                        string[] reply;
                        try
                        {
                            reply = Handle(connection, fields);
                        }
                        catch (Exception e)
                        {
                            reply = new[] { "ERR", e.Message };
                        }
                        writer.WriteLine(string.Join("\t", reply.Select(BMXNetBroker.Escape)));
                        if (fields[0] == "BYE")
                            break;
                    }
                }
            }
            catch (IOException) { }
            finally
            {
                lock (connections)
                    connections.Remove(connection);
            }
        }

        private string[] Handle(Connection connection, string[] fields)
        {
            switch (fields[0])
            {
                case "SIGNON":
                    var user = Data.Rows("user").FirstOrDefault(u => u[0] == fields[1] && u[1] == fields[2] && u[2] == fields[3]);
                    if (user == null)
                    {
                        Log.WriteLine($"Sign-on refused for namespace {fields[1]}");
                        return new[] { "ERR", "Not a valid ACCESS CODE/VERIFY CODE pair." };
                    }
                    connection.Duz = user[3];
                    Log.WriteLine($"Signed on {user[4]} (DUZ {user[3]})");
                    return new[] { "OK", user[3] };
                case "RPC":
                    var result = CallRpc(connection, fields[1], fields.Skip(2).ToArray());
                    Log.WriteLine($"RPC {fields[1]}");
                    return new[] { "OK", result ?? "" };
                case "SUB":
                case "UNSUB":
                    lock (connections)
                    {
                        if (fields[0] == "SUB")
                            connection.Subscriptions.Add(fields[1]);
                        else
                            connection.Subscriptions.Remove(fields[1]);
                    }
                    return new[] { "OK", "0" };
                case "POLL":
                    lock (connections)
                    {
                        var events = new[] { "OK" }.Concat(connection.PendingEvents).ToArray();
                        connection.PendingEvents.Clear();
                        return events;
                    }
                case "BYE":
                    return new[] { "OK" };
                default:
                    return new[] { "ERR", $"Unknown request {fields[0]}" };
            }
        }
    }
}
