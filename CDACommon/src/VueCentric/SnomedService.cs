/*
 * Gives the rest of the program one static entry point to the clinical terminology lookup service,
 * however that service was loaded. On first use, the SnomedSvc property asks the session for the
 * service. It wraps the result either in ClrWrapper, which calls the managed type directly, or in
 * ComWrapper, which reaches a COM object through late binding. Both wrappers implement the private
 * ISnoMedSvc interface, so the public methods need not know which one is in use. Every public
 * method goes through GetSvc, which throws when no service was found.
 */
using System;
using BEHSNMDSvc;
using static FENLEVEL.VC.Common.VueCentric.Context;

namespace CDACommon.VueCentric {
  public static class SnomedService {
    private interface ISnoMedSvc {
      string Execute();
      string Execute(string ValueToSearch);
      string ExecuteICD9toSNMD(string ValueToSearch, string Defaults, string Selected);
      string ExecuteLaterality(string ValueToSearch, bool EnableLaterality = false);
      string ExecuteSubList(string Defaults, string Selected);
      string ExecuteSubList(string Defaults, string Selected, string ValueToSearch);
    }

    class ClrWrapper : ISnoMedSvc {
      SNMDSVC _svc;
      public ClrWrapper(SNMDSVC svc) {
        _svc = svc;
      }
      public string Execute() { return _svc.Execute(); }
      public string Execute(string ValueToSearch) { return _svc.Execute(ValueToSearch); }
      public string ExecuteICD9toSNMD(string ValueToSearch, string Defaults, string Selected) { return _svc.ExecuteICD9toSNMD(ValueToSearch, Defaults, Selected); }
      public string ExecuteLaterality(string ValueToSearch, bool EnableLaterality = false) { return _svc.ExecuteLaterality(ValueToSearch, EnableLaterality); }
      public string ExecuteSubList(string Defaults, string Selected) { return _svc.ExecuteSubList(Defaults, Selected); }
      public string ExecuteSubList(string Defaults, string Selected, string ValueToSearch) { return _svc.ExecuteSubList(Defaults, Selected, ValueToSearch); }
    }

    class ComWrapper : ISnoMedSvc {
      private dynamic _svc;
      public ComWrapper(object svc) { _svc = svc; }
      public string Execute() { return _svc.Execute(); }
      /// <summary>
      /// COM cannot overload method names, so interop exposes the one-argument overload under the
      /// name Execute_2. The same applies to ExecuteSubList_2 below.
      /// </summary>
      public string Execute(string ValueToSearch) { return _svc.Execute_2(ValueToSearch); }
      public string ExecuteICD9toSNMD(string ValueToSearch, string Defaults, string Selected) { return _svc.ExecuteICD9toSNMD(ValueToSearch, Defaults, Selected); }
      public string ExecuteLaterality(string ValueToSearch, bool EnableLaterality = false) { return _svc.ExecuteLaterality(ValueToSearch, EnableLaterality); }
      public string ExecuteSubList(string Defaults, string Selected) { return _svc.ExecuteSubList(Defaults, Selected); }
      public string ExecuteSubList(string Defaults, string Selected, string ValueToSearch) { return _svc.ExecuteSubList_2(Defaults, Selected, ValueToSearch); }
    }

    /// <summary>
    /// Cached wrapper shared by all callers. It stays null until a service is found, so a failed
    /// lookup is tried again on every access.
    /// </summary>
    private static ISnoMedSvc _snomedSvc;

    static ISnoMedSvc SnomedSvc {
      get {
        if (_snomedSvc == null) {
          object foundSvc = Session.FindServiceByProgID("BEHSNMDSVC.SNMDSVC");
          // The as cast succeeds only when the session returned the managed SNMDSVC type. Any
          // other non-null object is treated as a COM component.
          SNMDSVC snomedSvc = foundSvc as SNMDSVC;

          if (snomedSvc != null) {
            _snomedSvc = new ClrWrapper(snomedSvc);
          }
          else if (foundSvc != null) {
            _snomedSvc = new ComWrapper(foundSvc);
          }
        }
        return _snomedSvc;
      }
    }

    /// <summary>
    /// Puts the missing-service check in one place, so each public method fails with the same
    /// InvalidOperationException instead of a NullReferenceException.
    /// </summary>
    static ISnoMedSvc GetSvc() {
      var svc = SnomedSvc;
      if (svc == null) {
        throw new InvalidOperationException("SNOMED Service is not running.");
      }
      return svc;
    }

    /// <summary>
    /// Reading this property runs the same lazy lookup, so it can create and cache the wrapper as a
    /// side effect.
    /// </summary>
    public static bool IsAvailable { get { return SnomedSvc != null; } }
    public static string Execute() {
      return GetSvc().Execute();
    }
    public static string Execute(string ValueToSearch) {
      return GetSvc().Execute(ValueToSearch);
    }
    public static string ExecuteICD9toSNMD(string ValueToSearch, string Defaults, string Selected) {
      return GetSvc().ExecuteICD9toSNMD(ValueToSearch, Defaults, Selected); 
    }
    public static string ExecuteLaterality(string ValueToSearch, bool EnableLaterality = false) {
      return GetSvc().ExecuteLaterality(ValueToSearch, EnableLaterality);
    }
    public static string ExecuteSubList(string Defaults, string Selected) {
      return GetSvc().ExecuteSubList(Defaults, Selected);
    }
    public static string ExecuteSubList(string Defaults, string Selected, string ValueToSearch) {
      return GetSvc().ExecuteSubList(Defaults, Selected, ValueToSearch);
    }
  }
}
