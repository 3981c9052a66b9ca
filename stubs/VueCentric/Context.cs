/*
 * Stand-in for the EHR host's context COM types (CSS_Patient, CSS_Encounter, CSS_Site, CSS_User,
 * CIA_VIM): the interfaces as the code calls them, and plain classes holding the current patient,
 * encounter, site and user that the host session (CIA_CSS.CSS_SessionClass) hands out through
 * FindServiceByProgID.
 */
using System;
using System.Runtime.InteropServices;

namespace CSS_Patient
{
	public interface ICSS_Patient
	{
		double Handle { get; }
		string Name { get; }
		string Sex { get; }
		DateTime DOB { get; }
	}

	/// <summary>The current patient; Handle 0 means no patient is selected.</summary>
	[ProgId("CSS_Patient.Patient")]
	public class PatientClass : ICSS_Patient
	{
		public virtual double Handle { get; set; }
		public virtual string Name { get; set; } = "";
		public virtual string Sex { get; set; } = "";
		public virtual DateTime DOB { get; set; }
	}
}

namespace CSS_Encounter
{
	[Flags]
	public enum TxOptionFlags
	{
		None = 0,
		VisitID = 1
	}

	public interface ICSS_Encounter
	{
		string VisitID { get; }
		bool Locked { get; }
		bool Prepare(TxOptionFlags Flags);
		double Provider { get; }
		string ProviderName { get; }
	}

	/// <summary>The current encounter (visit); an empty VisitID means no visit is selected.</summary>
	[ProgId("CSS_Encounter.Encounter")]
	public class EncounterClass : ICSS_Encounter
	{
		public virtual string VisitID { get; set; } = "";
		public virtual bool Locked { get; set; }
		public virtual double Provider { get; set; }
		public virtual string ProviderName { get; set; } = "";

		/// <summary>Readies the encounter for the asked parts: a visit is ready when one is selected.</summary>
		public virtual bool Prepare(TxOptionFlags Flags)
		{
			return (Flags & TxOptionFlags.VisitID) == 0 || !string.IsNullOrEmpty(this.VisitID);
		}
	}
}

namespace CSS_Site
{
	public interface ICSS_Site
	{
		double Handle { get; }
		string LongName { get; }
	}

	[ProgId("CSS_Site.Site")]
	public class SiteClass : ICSS_Site
	{
		public virtual double Handle { get; set; }
		public virtual string LongName { get; set; } = "";
	}
}

namespace CSS_User
{
	public interface ICSS_User
	{
		double Handle { get; }
		string ESig { get; }
	}

	[ProgId("CSS_User.User")]
	public class UserClass : ICSS_User
	{
		public virtual double Handle { get; set; }
		public virtual string ESig { get; set; } = "";
	}
}

namespace CIA_VIM
{
	/// <summary>The host's visual integration manager; the code only passes it on.</summary>
	public interface IVIM
	{
	}

	[ProgId("CIA_VIM.VIM")]
	public class VIMClass : IVIM
	{
	}
}
