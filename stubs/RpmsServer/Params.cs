/*
 * Stand-in for the RPMS parameter RPCs (CIAVMRPC GETPAR, SETPAR, GETPARLI, GETPARWP): a parameter
 * store kept in the "param" records of the data (name, entity, instance, value). An entity is a
 * level code ("SYS", "DIV", "PKG", ...) or a level with its item ("USR.`42"); "USR" alone means
 * the signed-on user. Reading at "ALL" takes the first level that holds the parameter: the user,
 * then the division, the system and the package. The instance defaults to 1. A word-processing
 * value keeps its lines in one field.
 */
using System;
using System.Linq;

namespace RpmsServer
{
    public partial class Server
    {
        private static string ParamArg(string[] p, int i, string deflt) => p.Length > i && p[i] != "" ? p[i] : deflt;

        private string[] ParamEntities(Connection c, string entity)
        {
            var user = "USR.`" + c.Duz;
            if (entity.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                return new[] { user, "DIV", "SYS", "PKG" };
            return new[] { entity.Equals("USR", StringComparison.OrdinalIgnoreCase) ? user : entity.ToUpperInvariant() };
        }

        private string[] ParamValues(Connection c, string name, string entity)
        {
            foreach (var e in ParamEntities(c, entity))
            {
                var rows = Data.Rows("param").Where(r => r[0] == name && r[1] == e).ToArray();
                if (rows.Length > 0)
                    return rows.Select(r => r[2] + "^" + r[3]).ToArray();
            }
            return new string[0];
        }

        /// <summary>name, entity (ALL), instance (1) -> value, or "" when not set.</summary>
        [Rpc("CIAVMRPC GETPAR")]
        private string GetPar(Connection c, string[] p)
        {
            var instance = ParamArg(p, 2, "1") + "^";
            var value = ParamValues(c, p[0], ParamArg(p, 1, "ALL")).FirstOrDefault(v => v.StartsWith(instance, StringComparison.OrdinalIgnoreCase));
            return value?.Substring(instance.Length) ?? "";
        }

        /// <summary>name, value, entity (USR), instance (1): stores the value; "1".</summary>
        [Rpc("CIAVMRPC SETPAR")]
        private string SetPar(Connection c, string[] p)
        {
            var entity = ParamEntities(c, ParamArg(p, 2, "USR"))[0];
            var instance = ParamArg(p, 3, "1");
            Data.Remove("param", r => r[0] == p[0] && r[1] == entity && r[2] == instance);
            Data.Add("param", p[0], entity, instance, ParamArg(p, 1, ""));
            return "1";
        }

        /// <summary>name, entity (ALL) -> one line "instance^value" for each instance.</summary>
        [Rpc("CIAVMRPC GETPARLI")]
        private string GetParList(Connection c, string[] p) => string.Join("\n", ParamValues(c, p[0], ParamArg(p, 1, "ALL")));

        /// <summary>name, entity (ALL), instance (1) -> the lines of a word-processing value.</summary>
        [Rpc("CIAVMRPC GETPARWP")]
        private string GetParWp(Connection c, string[] p) => GetPar(c, p);
    }
}
