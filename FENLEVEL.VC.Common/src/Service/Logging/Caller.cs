/*
 * Captures one stack frame as the assembly, declaring type and method that a log entry is credited
 * to, plus an optional name. Current takes the frame of the method that calls it. MyCaller skips
 * one more frame, so a logging helper can credit whoever called the helper.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace FENLEVEL.VC.Common.Service.Logging
{
    public class Caller
    {
        public Assembly Assembly;
        public Type Type;
        public MethodBase Method;
        public string Name;

        public Caller(StackFrame sf, string name = null)
        {
            Method = sf.GetMethod();
            Type = Method.DeclaringType;
            Assembly = Type.Assembly;
            Name = name;
        }

        public static Caller Current(string name = null)
        {
            return new Caller(new StackFrame(1), name);
        }

        public static Caller MyCaller(string name = null)
        {
            return new Caller(new StackFrame(2), name);
        }

        public override string ToString()
        {
            // Produces text such as "[MyApp]:MyApp.Forms.Main.Load", built from the assembly's
            // short name, the type's full name and the method name.
            return $"[{Assembly.GetName().Name}]:{Type}.{Method.Name}";
        }

        /// <summary>
        /// Lets a Caller stand where a string is expected; LogRequest relies on this to default
        /// Title to the caller text.
        /// </summary>
        public static implicit operator string(Caller caller)
        {
            return caller.ToString();
        }
    }
}
