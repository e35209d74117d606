// Stand-in for the Unity engine (UnityEngine WWW, WWWForm, Ping; UnityEngine.Networking): plain implementation for running the game's scripts here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Real HTTP through one shared HttpClient using the system proxy (env http_proxy); file:// read from disk.
	// GET for new WWW(url); POST when there is a form or post data.
	public class WWW
	{
		static HttpClient client;
		static readonly object clientLock = new object();

		static HttpClient Client
		{
			get
			{
				lock (clientLock)
					return client ??= new HttpClient(new HttpClientHandler { UseProxy = true, Proxy = new EnvironmentProxy() });
			}
		}

		// The system proxy setting (http_proxy / https_proxy), read at each request so that a process
		// may point it at another local server later.
		sealed class EnvironmentProxy : IWebProxy
		{
			public ICredentials Credentials { get; set; }

			static string Env(string name) => Environment.GetEnvironmentVariable(name) ?? Environment.GetEnvironmentVariable(name.ToUpperInvariant());

			public Uri GetProxy(Uri destination)
			{
				string p = Env(destination.Scheme == "https" ? "https_proxy" : "http_proxy");
				if (string.IsNullOrEmpty(p))
					return null;
				return new Uri(p.Contains("://") ? p : "http://" + p);
			}

			public bool IsBypassed(Uri host) => GetProxy(host) == null;
		}

		volatile bool done;
		byte[] responseBytes = new byte[0];
		string errorText;

		public string url { get; }

		public WWW(string url)
		{
			this.url = url;
			Begin(null, null);
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Begin(form.data, form.headers);
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Begin(postData, headers);
		}

		public bool isDone => done;
		public byte[] bytes => done ? responseBytes : new byte[0];
		public string text => done ? Encoding.UTF8.GetString(responseBytes) : "";
		public string error => done ? errorText : null;

		void Begin(byte[] postData, Dictionary<string, string> headers)
		{
			Interlocked.Increment(ref Engine.networkPending);
			Task.Run(async () =>
			{
				try
				{
					await Fetch(postData, headers);
				}
				catch (Exception e)
				{
					errorText = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
				}
				finally
				{
					done = true;
					Interlocked.Decrement(ref Engine.networkPending);
				}
			});
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile)
			{
				responseBytes = await File.ReadAllBytesAsync(uri.LocalPath);
				return;
			}
			using HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
			if (postData != null)
				req.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						if (req.Content != null)
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
						req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			using HttpResponseMessage resp = await Client.SendAsync(req);
			responseBytes = await resp.Content.ReadAsByteArrayAsync();
			if (!resp.IsSuccessStatusCode)
				errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
		}
	}

	// Url-encoded fields, or multipart/form-data once binary data is added. data and headers describe the same body.
	public class WWWForm
	{
		readonly List<(string name, byte[] value, string fileName, string mimeType)> parts = new List<(string, byte[], string, string)>();
		bool multipart;
		readonly string boundary = "----UnityWWWFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 24);

		public WWWForm() { }

		public void AddField(string fieldName, string value) => parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));

		public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			multipart = true;
			parts.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			{ "Content-Type", multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" }
		};

		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				if (!multipart)
				{
					var sb = new StringBuilder();
					foreach (var p in parts)
					{
						if (sb.Length > 0)
							sb.Append('&');
						sb.Append(WebUtility.UrlEncode(p.name)).Append('=').Append(WebUtility.UrlEncode(Encoding.UTF8.GetString(p.value)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				void Write(string s)
				{
					byte[] b = Encoding.UTF8.GetBytes(s);
					ms.Write(b, 0, b.Length);
				}
				foreach (var p in parts)
				{
					Write("--" + boundary + "\r\n");
					if (p.fileName == null)
					{
						Write("Content-Type: text/plain; charset=\"utf-8\"\r\n");
						Write("Content-Disposition: form-data; name=\"" + p.name + "\"\r\n\r\n");
					}
					else
					{
						Write("Content-Type: " + p.mimeType + "\r\n");
						Write("Content-Disposition: form-data; name=\"" + p.name + "\"; filename=\"" + p.fileName + "\"\r\n\r\n");
					}
					ms.Write(p.value, 0, p.value.Length);
					Write("\r\n");
				}
				Write("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	// A real reachability check: isDone once a successful reply came; time is the round trip in ms (-1 before); DestroyPing
	// has no native ping to free here.
	public sealed class Ping
	{
		volatile bool done;
		int roundTrip = -1;

		public string ip { get; }

		public Ping(string address)
		{
			ip = address;
			Interlocked.Increment(ref Engine.networkPending);
			Task.Run(async () =>
			{
				try
				{
					using var p = new System.Net.NetworkInformation.Ping();
					var reply = await p.SendPingAsync(address, 4000);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
					{
						roundTrip = (int)reply.RoundtripTime;
						done = true;
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					Interlocked.Decrement(ref Engine.networkPending);
				}
			});
		}

		public bool isDone => done;
		public int time => done ? roundTrip : -1;
		public void DestroyPing() { }
	}
}

namespace UnityEngine.Networking
{
	// The game's files only name this namespace in `using`.
	internal static class NetworkingNamespace { }
}
