/*
 * The host session stand-in's line to the RPMS stand-in server (stubs/RpmsServer), in that
 * server's wire format: one request a line, fields joined by TAB, '\' TAB LF CR escaped; the
 * reply is OK or ERR and its fields. The address and sign-on codes come from the environment
 * variables RPMS_SERVER ("127.0.0.1:port") and RPMS_SIGNON ("namespace;access code;verify code"),
 * or from the application settings of the same names.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace CIA_CSS
{
	internal class Broker : IDisposable
	{
		private readonly TcpClient _client;
		private readonly StreamReader _reader;
		private readonly StreamWriter _writer;

		public Broker(string host, int port)
		{
			_client = new TcpClient(host, port);
			var stream = _client.GetStream();
			_reader = new StreamReader(stream, new UTF8Encoding(false));
			_writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
		}

		/// <summary>The setting from the environment, else from the application settings; null when neither has it.</summary>
		public static string Setting(string name)
		{
			return Environment.GetEnvironmentVariable(name) ?? ConfigurationManager.AppSettings[name];
		}

		/// <summary>Sends one request; returns the reply's fields after OK, throws the server's message on ERR.</summary>
		public string[] Send(params string[] fields)
		{
			lock (this)
			{
				_writer.WriteLine(string.Join("\t", fields.Select(f => (f ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"))));
				var line = _reader.ReadLine() ?? throw new IOException("The server closed the connection.");
				var reply = line.Split('\t').Select(_unescape).ToArray();
				if (reply[0] != "OK")
					throw new InvalidOperationException(reply.Length > 1 ? reply[1] : "The server refused the request.");
				return reply.Skip(1).ToArray();
			}
		}

		private static string _unescape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				var c = s[i] == '\\' && i + 1 < s.Length ? s[++i] : '\0';
				sb.Append(c == '\0' ? s[i] : c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public void Dispose()
		{
			try
			{
				lock (this)
					_writer.WriteLine("BYE");
			}
			catch (IOException) { }
			_client.Close();
		}
	}
}
