// Stand-in for the Unity engine: WWW (real HTTP via HttpClient, file:// reads) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>The request runs on a task; isDone tells when it ended (the result is logged, source "www", when first seen done).</summary>
	public class WWW : IDisposable
	{
		/// <summary>A URL starting with urlRewriteFrom gets urlRewriteTo in place of that prefix.</summary>
		public static string urlRewriteFrom, urlRewriteTo;
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task task;
		byte[] result;
		string failure;
		bool reported;
		public readonly string url;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			if (!string.IsNullOrEmpty(urlRewriteFrom) && url.StartsWith(urlRewriteFrom)) url = urlRewriteTo + url.Substring(urlRewriteFrom.Length);
			this.url = url;
			HostLog.Write("www", (form == null ? "GET " : "POST ") + url);
			task = Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("file://")) { result = File.ReadAllBytes(url.Substring(7)); return; }
					using HttpResponseMessage r = form == null ? await http.GetAsync(url) : await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					result = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { failure = e.Message; }
			});
		}

		public bool isDone
		{
			get
			{
				if (!task.IsCompleted) return false;
				if (!reported) { reported = true; HostLog.Write("www", url + (failure != null ? " error: " + failure : " done, " + (result?.Length ?? 0) + " bytes")); }
				return true;
			}
		}
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone && result != null ? result : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public AudioClip GetAudioClip() { return GetAudioClip(true); }
		public AudioClip GetAudioClip(bool threeD) { return new AudioClip { source = this, name = "" }; }
		/// <summary>
		/// Does nothing, so a running request carries on; Unity's Dispose aborts it.
		/// </summary>
		public void Dispose() { }
	}
}
