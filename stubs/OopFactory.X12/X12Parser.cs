/*
 * Stand-in for the OopFactory.X12 parser (not served here): a small real X12 parser.
 * ParseMultiple splits X12 text into interchanges, taking the element, component and segment
 * delimiters from each ISA segment. Interchange.Serialize writes one as XML: Interchange with ISA,
 * FunctionGroup (GS, Transaction..., GE) and IEA; a Transaction (attribute ControlNumber) holds ST,
 * BHT and the HierarchicalLoop elements, nested by the HL parent id (HL02), each holding its HL and
 * the Loop that an NM1 starts; EB/EQ start a nested Loop in it, and LS..LE one more. A segment is
 * an element named by its id with children SegIdNN (a composite: SegIdNNMM); empty elements before
 * the last one are written empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace OopFactory.X12.Parsing.Model
{
	/// <summary>One ISA..IEA envelope, held as the XML that Serialize writes.</summary>
	public class Interchange
	{
		internal Interchange(XElement root)
		{
			this.Root = root;
		}

		internal XElement Root { get; }

		public string Serialize()
		{
			var text = new StringBuilder();
			var settings = new XmlWriterSettings { OmitXmlDeclaration = true, CheckCharacters = false, Indent = true };
			using (var writer = XmlWriter.Create(text, settings))
				this.Root.WriteTo(writer);
			return text.ToString();
		}
	}
}

namespace OopFactory.X12.Parsing
{
	using OopFactory.X12.Parsing.Model;

	public class X12Parser
	{
		// HL03 level code: the letter of its loops and the party the level stands for (270/271).
		private static readonly Dictionary<string, string[]> Levels = new Dictionary<string, string[]>
		{
			{ "20", new[] { "A", "Information Source" } },
			{ "21", new[] { "B", "Information Receiver" } },
			{ "22", new[] { "C", "Subscriber" } },
			{ "23", new[] { "D", "Dependent" } },
		};

		public List<Interchange> ParseMultiple(string x12)
		{
			var interchanges = new List<Interchange>();
			int pos = x12.IndexOf("ISA", StringComparison.Ordinal);
			while (pos >= 0)
			{
				// ISA has 16 elements: the character after the 16th separator is the component
				// separator, the one after it ends the segment.
				char elementSeparator = x12[pos + 3];
				int sep = pos;
				for (int i = 0; i < 16 && sep >= 0; i++)
					sep = x12.IndexOf(elementSeparator, sep + 1);
				if (sep < 0 || sep + 2 >= x12.Length)
					throw new ArgumentException("The ISA segment is incomplete.");
				char segmentEnd = x12[sep + 2];
				var builder = new Builder(elementSeparator, x12[sep + 1]);
				int end = pos;
				while (end >= 0 && end < x12.Length)
				{
					int next = x12.IndexOf(segmentEnd, end);
					string segment = (next < 0 ? x12.Substring(end) : x12.Substring(end, next - end)).Trim();
					end = next < 0 ? -1 : next + 1;
					if (segment.Length > 0 && builder.Add(segment))
						break;
				}
				interchanges.Add(new Interchange(builder.Root));
				pos = end < 0 ? -1 : x12.IndexOf("ISA", end, StringComparison.Ordinal);
			}
			return interchanges;
		}

		/// <summary>Places each segment of one interchange in the XML tree.</summary>
		private class Builder
		{
			private readonly char element, component;
			private readonly Dictionary<string, XElement> hls = new Dictionary<string, XElement>();
			private XElement group, transaction, hl, loop, benefit, entity;
			private string[] level;

			public Builder(char element, char component)
			{
				this.element = element;
				this.component = component;
			}

			public XElement Root { get; } = new XElement("Interchange");

			/// <summary>Adds one segment; true once the interchange has ended (IEA).</summary>
			public bool Add(string text)
			{
				var fields = text.Split(this.element);
				string id = fields[0];
				var segment = new XElement(id, fields.Skip(1).Select((value, i) => this.Element(id, i + 1, value)));
				string Field(int n) => n < fields.Length ? fields[n] : "";
				switch (id)
				{
					case "ISA":
						this.Root.Add(segment);
						break;
					case "GS":
						this.group = new XElement("FunctionGroup", segment);
						this.Root.Add(this.group);
						break;
					case "ST":
						this.transaction = new XElement("Transaction", new XAttribute("ControlNumber", Field(2)), segment);
						(this.group ?? this.Root).Add(this.transaction);
						this.hls.Clear();
						this.hl = this.loop = this.benefit = this.entity = null;
						break;
					case "HL":
						this.level = Levels.TryGetValue(Field(3), out var known) ? known : new[] { "", "Level " + Field(3) };
						this.hl = new XElement("HierarchicalLoop",
							new XAttribute("LoopId", "2000" + this.level[0]),
							new XAttribute("LoopName", this.level[1] + " Level"),
							new XAttribute("Id", Field(1)),
							new XAttribute("ParentId", Field(2)),
							segment);
						(this.hls.TryGetValue(Field(2), out var parent) ? parent : this.transaction).Add(this.hl);
						this.hls[Field(1)] = this.hl;
						this.loop = this.benefit = this.entity = null;
						break;
					case "SE":
						this.transaction.Add(segment);
						this.hl = this.loop = this.benefit = this.entity = null;
						break;
					case "GE":
						this.group.Add(segment);
						break;
					case "IEA":
						this.Root.Add(segment);
						return true;
					default:
						if (this.hl == null)
							(this.transaction ?? this.group ?? this.Root).Add(segment);
						else if (id == "NM1" && this.entity == null)
						{
							this.loop = this.Loop("2100", "Name", segment);
							this.hl.Add(this.loop);
							this.benefit = null;
						}
						else if ((id == "EB" || id == "EQ") && this.loop != null)
						{
							this.benefit = this.Loop("2110", "Eligibility or Benefit", segment);
							this.loop.Add(this.benefit);
							this.entity = null;
						}
						else if (id == "LS" && this.benefit != null)
						{
							this.benefit.Add(segment);
							this.entity = this.Loop("2120", "Benefit Related Entity", null);
							this.benefit.Add(this.entity);
						}
						else if (id == "LE")
						{
							this.entity = null;
							(this.benefit ?? this.loop ?? this.hl).Add(segment);
						}
						else
							(this.entity ?? this.benefit ?? this.loop ?? this.hl).Add(segment);
						break;
				}
				return false;
			}

			private XElement Loop(string id, string kind, XElement first)
			{
				return new XElement("Loop", new XAttribute("LoopId", id + this.level[0]), new XAttribute("Name", this.level[1] + " " + kind), first);
			}

			private XElement Element(string segmentId, int n, string value)
			{
				string name = segmentId + n.ToString("00");
				if (segmentId == "ISA" || value.IndexOf(this.component) < 0)
					return new XElement(name, value);
				return new XElement(name, value.Split(this.component).Select((part, i) => new XElement(name + (i + 1).ToString("00"), part)));
			}
		}
	}
}
