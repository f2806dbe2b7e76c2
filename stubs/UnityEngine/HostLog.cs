// Stand-in for the Unity engine: the single log every stand-in reports through.
namespace UnityEngine { public static class HostLog { public static System.Action<string> Sink = System.Console.WriteLine; public static void Write(string source, string text) { Sink("[" + source + "] " + text); } } }
