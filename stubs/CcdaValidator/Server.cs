/*
 * Stand-in for the online C-CDA reference validator: a small HTTP server on 127.0.0.1 that takes
 * POST .../referenceccdaservice/ with the document as the multipart part "ccdaFile", runs a few
 * checks of its own on it and answers {"ccdaValidationResults":[{"type","description","xPath"}]}.
 * Run: mono CcdaValidator.exe [port]  (prints the address to put in the ReferenceValidatorAPI
 * appSettings key); tests start it in-process with new Server().Start(0).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace CcdaValidator
{
	/// <summary>
	/// Answers HTTP POSTs whose path ends in referenceccdaservice on a loopback port. Start picks a
	/// free port when given 0, opens the listener and runs Serve on a background thread. For each
	/// request, Serve has ReadPart take the ccdaFile part from the multipart body, Check test it,
	/// and ToJson and Escape write the results. A wrong method or path gets 404, a missing part
	/// 400, and any exception 500 with its message.
	/// </summary>
	public class Server
	{
		private const string Cda = "urn:hl7-org:v3";
		private HttpListener _listener;

		public int Port { get; private set; }
		public string Address => "http://127.0.0.1:" + Port;

		public static void Main(string[] args)
		{
			var server = new Server();
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 8443);
			Console.WriteLine("C-CDA validator stand-in listening on " + server.Address + "/referenceccdaservice/ (Enter stops)");
			Console.ReadLine();
			server.Stop();
		}

		/// <summary>Port 0 picks a free one.</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			_listener = new HttpListener();
			_listener.Prefixes.Add(Address + "/");
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }

				int status = 200;
				string body;
				try
				{
					if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.TrimEnd('/').EndsWith("/referenceccdaservice"))
					{
						status = 404;
						body = "{\"error\":\"not found\"}";
					}
					else
					{
						byte[] upload = ReadPart(context.Request, "ccdaFile");
						body = upload == null ? null : ToJson(Check(Encoding.UTF8.GetString(upload)));
						if (body == null)
						{
							status = 400;
							body = "{\"error\":\"no ccdaFile part\"}";
						}
					}
				}
				catch (Exception ex)
				{
					status = 500;
					body = "{\"error\":\"" + Escape(ex.Message) + "\"}";
				}

				byte[] reply = Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = reply.Length;
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
			}
		}

		/// <summary>The bytes of the named part of a multipart/form-data body, or null.</summary>
		private static byte[] ReadPart(HttpListenerRequest request, string name)
		{
			string type = request.ContentType ?? "";
			int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (at < 0)
				return null;
			string boundary = "--" + type.Substring(at + 9).Trim('"', ' ');

			byte[] body;
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}
			// Latin-1 maps each byte to one char, so indexes in the text are indexes in the bytes.
			string text = Encoding.GetEncoding("ISO-8859-1").GetString(body);
			foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
			{
				int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (headerEnd < 0 || part.Substring(0, headerEnd).IndexOf("name=\"" + name + "\"", StringComparison.Ordinal) < 0)
					continue;
				string content = part.Substring(headerEnd + 4);
				if (content.EndsWith("\r\n"))
					content = content.Substring(0, content.Length - 2);
				return Encoding.GetEncoding("ISO-8859-1").GetBytes(content);
			}
			return null;
		}

		/// <summary>The stand-in's own checks: header parts and each section's title and text.</summary>
		public static List<string[]> Check(string xml)
		{
			// Only these four header checks and two per-section checks run here, while the
			// reference validator tests a document against its full set of C-CDA conformance
			// rules, so passing here does not mean passing there.
			var results = new List<string[]>();
			var doc = new XmlDocument();
			try
			{
				doc.LoadXml(xml);
			}
			catch (XmlException ex)
			{
				results.Add(new[] { "C-CDA MDHT Conformance Error", "Document is not well-formed XML: " + ex.Message, "/" });
				return results;
			}
			var ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("cda", Cda);

			const string root = "/ClinicalDocument";
			Action<bool, string, string, string> require = (ok, level, text, path) =>
			{
				if (!ok)
					results.Add(new[] { "C-CDA MDHT Conformance " + level, "Consol " + text, path });
			};
			XmlNode cd = doc.SelectSingleNode("/cda:ClinicalDocument", ns);
			if (cd == null)
			{
				results.Add(new[] { "C-CDA MDHT Conformance Error", "Consol The root element SHALL be ClinicalDocument in urn:hl7-org:v3", "/" });
				return results;
			}
			require(cd.SelectSingleNode("cda:templateId[@root='2.16.840.1.113883.10.20.22.1.1']", ns) != null, "Error",
				"US Realm Header SHALL contain templateId 2.16.840.1.113883.10.20.22.1.1", root);
			require(cd.SelectSingleNode("cda:recordTarget/cda:patientRole", ns) != null, "Error", "SHALL contain at least one recordTarget", root);
			require(cd.SelectSingleNode("cda:author", ns) != null, "Error", "SHALL contain at least one author", root);
			require(cd.SelectSingleNode("cda:custodian", ns) != null, "Error", "SHALL contain exactly one custodian", root);
			require(cd.SelectSingleNode("cda:title", ns) != null, "Warning", "SHOULD contain a title", root);

			var sections = cd.SelectNodes("cda:component/cda:structuredBody/cda:component/cda:section", ns);
			for (int i = 0; i < sections.Count; i++)
			{
				string path = root + "/component[1]/structuredBody[1]/component[" + (i + 1) + "]/section[1]";
				require(sections[i].SelectSingleNode("cda:text", ns) != null, "Error", "Section SHALL contain exactly one text", path);
				require(sections[i].SelectSingleNode("cda:templateId", ns) != null, "Warning", "Section SHOULD contain a templateId", path);
			}
			return results;
		}

		private static string ToJson(List<string[]> results)
		{
			return "{\"ccdaValidationResults\":[" + string.Join(",", results.Select(r =>
				"{\"type\":\"" + Escape(r[0]) + "\",\"description\":\"" + Escape(r[1]) + "\",\"xPath\":\"" + Escape(r[2]) + "\"}")) + "]}";
		}

		private static string Escape(string s)
		{
			var sb = new StringBuilder();
			foreach (char c in s)
			{
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
