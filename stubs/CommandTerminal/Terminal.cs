// Stand-in for the CommandTerminal asset: the in-game console. Terminal.Log prints to standard
// output; RunCommand finds the [RegisterCommand] method of a typed line by reflection, checks its
// argument count and calls it with the line's words as CommandArg values. No window is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace CommandTerminal
{
    /// <summary>
    /// Commands are found once, on first use, by scanning the static methods of every loaded
    /// assembly, keyed by the attribute's name or else the method's name without regard to case, so
    /// a later duplicate replaces an earlier one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RegisterCommandAttribute : Attribute
    {
        public string Name { get; set; }
        public string Help { get; set; }
        public int MinArgCount { get; set; } = 0;
        public int MaxArgCount { get; set; } = -1;
        public RegisterCommandAttribute() { }
        public RegisterCommandAttribute(string name) { Name = name; }
    }

    public struct CommandArg
    {
        public string String { get; set; }
        public int Int => int.TryParse(String, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : Wrong<int>("int");
        public float Float => float.TryParse(String, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : Wrong<float>("float");
        public bool Bool
        {
            get
            {
                if (String == "1" || string.Equals(String, "true", StringComparison.OrdinalIgnoreCase)) return true;
                if (String == "0" || string.Equals(String, "false", StringComparison.OrdinalIgnoreCase)) return false;
                return Wrong<bool>("bool");
            }
        }
        T Wrong<T>(string expected)
        {
            Terminal.IssuedError = "Incorrect type for " + String + ", expected <" + expected + ">";
            return default;
        }
        public override string ToString() => String;
    }

    public class Terminal : MonoBehaviour
    {
        public static string IssuedError;
        public bool IsClosed { get; set; } = true;

        public static void Log(string format, params object[] message) => Console.WriteLine(message.Length == 0 ? format : string.Format(format, message));

        static Dictionary<string, (MethodInfo method, RegisterCommandAttribute info)> s_Commands;
        static Dictionary<string, (MethodInfo method, RegisterCommandAttribute info)> Commands
        {
            get
            {
                if (s_Commands != null) return s_Commands;
                s_Commands = new Dictionary<string, (MethodInfo, RegisterCommandAttribute)>(StringComparer.OrdinalIgnoreCase);
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in types)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            // Attributes of other hosts' assemblies (e.g. a test runner's) may not load here.
                            RegisterCommandAttribute attr;
                            try { attr = m.GetCustomAttribute<RegisterCommandAttribute>(); } catch (TypeLoadException) { continue; }
                            if (attr != null) s_Commands[attr.Name ?? m.Name] = (m, attr);
                        }
                }
                return s_Commands;
            }
        }

        /// <summary>Runs one typed line; false when it names no command.</summary>
        public static bool RunCommand(string line)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !Commands.TryGetValue(words[0], out var cmd)) return false;
            CommandArg[] args = words.Skip(1).Select(w => new CommandArg { String = w }).ToArray();
            if (args.Length < cmd.info.MinArgCount || (cmd.info.MaxArgCount >= 0 && args.Length > cmd.info.MaxArgCount))
            {
                Log("Command " + words[0] + " expects " + cmd.info.MinArgCount + " to " + cmd.info.MaxArgCount + " arguments");
                return true;
            }
            IssuedError = null;
            try { cmd.method.Invoke(null, new object[] { args }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            if (IssuedError != null) Log(IssuedError);
            return true;
        }
    }
}
