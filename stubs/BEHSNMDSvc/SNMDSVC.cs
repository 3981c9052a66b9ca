/*
 * Stand-in for the host's SNOMED CT lookup service (BEHSNMDSvc.SNMDSVC), found through the host
 * session's FindServiceByProgID("BEHSNMDSVC.SNMDSVC") once registered with the session. The real
 * service shows a pick dialog; this one looks terms up in a small list of its own, with no user.
 *
 * Every method answers the matching terms as "conceptId^term^icd9" entries joined by '|' ("" when
 * nothing matches). Defaults is a '^'-separated list of concept IDs forming the list to pick from
 * (empty: every term); when Selected names one of the matches, only that one is answered.
 * With laterality enabled a lateral term gets a fourth piece "Left;Right;Bilateral".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BEHSNMDSvc
{
	[ProgId("BEHSNMDSVC.SNMDSVC")]
	public class SNMDSVC
	{
		private class Term
		{
			public string ConceptId, Text, Icd9;
			public bool Lateral;
		}

		private static readonly Term[] Terms =
		{
			new Term { ConceptId = "38341003", Text = "Hypertensive disorder", Icd9 = "401.9" },
			new Term { ConceptId = "44054006", Text = "Diabetes mellitus type 2", Icd9 = "250.00" },
			new Term { ConceptId = "195967001", Text = "Asthma", Icd9 = "493.90" },
			new Term { ConceptId = "35489007", Text = "Depressive disorder", Icd9 = "311" },
			new Term { ConceptId = "13645005", Text = "Chronic obstructive lung disease", Icd9 = "496" },
			new Term { ConceptId = "396275006", Text = "Osteoarthritis", Icd9 = "715.90", Lateral = true },
			new Term { ConceptId = "57676002", Text = "Joint pain", Icd9 = "719.40", Lateral = true },
			new Term { ConceptId = "68566005", Text = "Urinary tract infectious disease", Icd9 = "599.0" },
			new Term { ConceptId = "22298006", Text = "Myocardial infarction", Icd9 = "410.90" },
			new Term { ConceptId = "49436004", Text = "Atrial fibrillation", Icd9 = "427.31" },
		};

		public string Execute()
		{
			return Format(Terms, false);
		}

		public string Execute(string ValueToSearch)
		{
			return Format(Search(Terms, ValueToSearch), false);
		}

		public string ExecuteICD9toSNMD(string ValueToSearch, string Defaults, string Selected)
		{
			var mapped = Terms.Where(t => t.Icd9 == (ValueToSearch ?? "").Trim()).Concat(FromDefaults(Defaults, false)).Distinct();
			return Format(Pick(mapped, Selected), false);
		}

		public string ExecuteLaterality(string ValueToSearch, bool EnableLaterality = false)
		{
			return Format(Search(Terms, ValueToSearch), EnableLaterality);
		}

		public string ExecuteSubList(string Defaults, string Selected)
		{
			return Format(Pick(FromDefaults(Defaults, true), Selected), false);
		}

		public string ExecuteSubList(string Defaults, string Selected, string ValueToSearch)
		{
			return Format(Pick(Search(FromDefaults(Defaults, true), ValueToSearch), Selected), false);
		}

		/// <summary>Terms whose text holds the search text (any case) or whose concept ID is it.</summary>
		private static IEnumerable<Term> Search(IEnumerable<Term> terms, string value)
		{
			value = (value ?? "").Trim();
			return terms.Where(t => t.ConceptId == value || t.Text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
		}

		private static IEnumerable<Term> FromDefaults(string defaults, bool allWhenEmpty)
		{
			var ids = (defaults ?? "").Split(new[] { '^' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
			if (ids.Count == 0)
				return allWhenEmpty ? Terms : Enumerable.Empty<Term>();
			return Terms.Where(t => ids.Contains(t.ConceptId));
		}

		private static IEnumerable<Term> Pick(IEnumerable<Term> terms, string selected)
		{
			var list = terms.ToList();
			var chosen = list.Where(t => t.ConceptId == (selected ?? "").Trim()).ToList();
			return chosen.Count > 0 ? chosen : list;
		}

		private static string Format(IEnumerable<Term> terms, bool laterality)
		{
			return string.Join("|", terms.Select(t => t.ConceptId + "^" + t.Text + "^" + t.Icd9 + (laterality && t.Lateral ? "^Left;Right;Bilateral" : "")));
		}
	}
}
