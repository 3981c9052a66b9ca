/*
 * Reads and writes server-side configuration parameters through remote procedure calls. Each call
 * passes the parameter name and a three-letter level code saying where the value applies (user,
 * role, location and so on). The enum-based methods turn an XParEntity into that code through
 * ToCode, while the string-based methods take the code as given. Reads default to ALL and writes
 * default to USR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENLEVEL.VC.Common.VueCentric;

namespace CDACommon.VueCentric {
  public enum XParEntity {
    User,
    Role,
    Service,
    Location,
    Division,
    System,
    Package,
    All
  }

  public static class XParEntityExtensions {
    /// <summary>
    /// Role maps to CLS rather than to a code spelled from its name. Any value outside the declared
    /// members, such as (XParEntity)42, falls to the default branch and throws.
    /// </summary>
    public static string ToCode(this XParEntity me) {
      switch (me) {
        case XParEntity.User: return "USR";
        case XParEntity.Role: return "CLS";
        case XParEntity.Service: return "SRV";
        case XParEntity.Location: return "LOC";
        case XParEntity.Division: return "DIV";
        case XParEntity.System: return "SYS";
        case XParEntity.Package: return "PKG";
        case XParEntity.All: return "ALL";
        default: throw new NotImplementedException(string.Format("Unrecognized {0} member: {1}", "XParEntity", me));
      }
    }
  }

  public static class XParRepository {
    private const string RPC_GET = "CIAVMRPC GETPAR";
    private const string RPC_SET = "CIAVMRPC SETPAR";
    private const string RPC_GETLIST = "CIAVMRPC GETPARLI";
    private const string RPC_GETWP = "CIAVMRPC GETPARWP";

    public static string GetPar(string parName, XParEntity parLevel = XParEntity.All) {
      return RpcClient.CallString(RPC_GET, parName, parLevel.ToCode());
    }

    /// <summary>
    /// Returns at once, and the result string arrives later through callback from RpcClient's
    /// background call.
    /// </summary>
    public static void GetPar(string parName, Action<string> callback, XParEntity parLevel = XParEntity.All) {
      RpcClient.BackgroundCallString(RPC_GET, callback, parName, parLevel.ToCode());
    }

    public static string SetPar(string parName, string value, XParEntity parLevel = XParEntity.User) {
      return RpcClient.CallString(RPC_SET, parName, value, parLevel.ToCode());
    }

    public static string GetString(string parName, string parLevel = "ALL") {
      return RpcClient.CallString(RPC_GET, parName, parLevel);
    }

    public static IList<string> GetList(string parName, string parLevel = "ALL") {
      return RpcClient.CallList(RPC_GETLIST, parName, parLevel);
    }

    /// <summary>
    /// Unlike SetPar, this discards the reply string the server returns.
    /// </summary>
    public static void SetString(string parName, string parValue, string parLevel = "USR") {
      RpcClient.CallString(RPC_SET, parName, parValue, parLevel);
    }

    public static IList<string> GetWordProcessing(string paramName, string parLevel = "ALL", string location = "") {
      return RpcClient.CallList(RPC_GETWP, paramName, parLevel, 1);
    }

  }
}
