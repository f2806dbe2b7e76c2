// Stand-in for the Unity engine: the Android bridge, with a stand-in of the game's native activity and its ad SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>A Java object that answers plainly: toString gives its class name (java/util/Locale: "en_US"), other calls give default values.</summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className.Replace('/', '.'); }
		public void Call(string methodName, params object[] args) { Answer(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Answer(methodName, args) is T t ? t : default; }
		internal virtual object Answer(string method, object[] args) { return method == "toString" ? (className == "java.util.Locale" ? "en_US" : className) : null; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
		public T GetStatic<T>(string fieldName) { return Static(fieldName) is T t ? t : default; }
		public T CallStatic<T>(string methodName, params object[] args) { return Static(methodName) is T t ? t : default; }
		public void CallStatic(string methodName, params object[] args) { Static(methodName); }
		object Static(string member)
		{
			if (className == "com.unity3d.player.UnityPlayer" && member == "currentActivity") return NativeActivity.instance;
			if (className == "java.util.Locale" && member == "getDefault") return new AndroidJavaObject("java.util.Locale");
			return null;
		}
	}

	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
	}

	/// <summary>
	/// The game's activity: keeps the listener from setListener, logs every receiveUnityMessage command (source "ad"),
	/// and answers a rewarded video ({"cmd": ACT_CMD_VIDEO}) on the next frame by calling the listener's sendToUnity with
	/// {"cmd": ACT_CMD_VIDEO_CAL, "flag": "0"}. The command numbers are those of the game's ACTION_CMD_TYPE enum.
	/// </summary>
	sealed class NativeActivity : AndroidJavaObject
	{
		internal static readonly NativeActivity instance = new NativeActivity();
		AndroidJavaProxy listener;
		NativeActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

		internal override object Answer(string method, object[] args)
		{
			if (method == "setListener") { listener = args[0] as AndroidJavaProxy; return null; }
			if (method != "receiveUnityMessage") { HostLog.Write("ad", method); return base.Answer(method, args); }
			string json = (string)args[0];
			Type commands = listener?.GetType().Assembly.GetTypes().FirstOrDefault(t => t.IsEnum && t.Name == "ACTION_CMD_TYPE");
			Dictionary<string, string> message = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
			string cmd = message != null && message.TryGetValue("cmd", out string c) ? c : null;
			string cmdName = commands != null && int.TryParse(cmd, out int n) ? Enum.GetName(commands, n) : null;
			HostLog.Write("ad", (cmdName ?? "command") + " " + json);
			if (cmdName == "ACT_CMD_VIDEO")
			{
				string answer = JsonConvert.SerializeObject(new Dictionary<string, string> { { "cmd", ((int)Enum.Parse(commands, "ACT_CMD_VIDEO_CAL")).ToString() }, { "flag", "0" } });
				AndroidJavaProxy target = listener;
				EngineLoop.Later(() => { HostLog.Write("ad", "rewarded video watched: sendToUnity " + answer); target.GetType().GetMethod("sendToUnity").Invoke(target, new object[] { answer }); });
			}
			return null;
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }
}
