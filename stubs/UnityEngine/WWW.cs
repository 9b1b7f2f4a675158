// Part of the stand-in for the Unity engine: WWW and WWWForm, Unity's old web request classes.
// Requests are real HTTP through an HttpClient with the default handler, one a request, so the
// standard http_proxy / https_proxy / no_proxy settings (HttpClient.DefaultProxy) apply.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// A web request that starts when it is made and runs in the background; a coroutine that
	/// yields it resumes once <see cref="isDone"/> is true. Without post data it is a GET, with
	/// post data (or a form) a POST.
	/// </summary>
	public class WWW
	{
		private volatile bool done;
		private byte[] body = new byte[0];
		private string failure;
		private Dictionary<string, string> headers =
			new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>GET the url.</summary>
		public WWW(string url) : this(url, null, null) { }

		/// <summary>
		/// POST the bytes to the url with these request headers (Content-Type among them); with
		/// no bytes it is a GET with these headers, as in Unity.
		/// </summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			HttpRequestMessage request;
			try
			{
				request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(header.Key);
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
						else
							request.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
			}
			catch (Exception e)
			{
				// A malformed url fails the request, as a failed download would.
				failure = e.Message;
				done = true;
				return;
			}
			_ = Run(request);
		}

		public string url { get; private set; }

		/// <summary>True once the request has finished, whether it succeeded or failed.</summary>
		public bool isDone { get { return done; } }

		/// <summary>The response body (also on an error status); empty until done.</summary>
		public byte[] bytes { get { return done ? body : new byte[0]; } }

		/// <summary>The response body as UTF-8 text (also on an error status); "" until done.</summary>
		public string text { get { return done ? DecodeText(body) : ""; } }

		/// <summary>
		/// Null while running and on success; else the status line ("404 Not Found") or the reason
		/// the request failed.
		/// </summary>
		public string error { get { return done ? failure : null; } }

		/// <summary>
		/// The response headers, with "STATUS" holding the status line ("HTTP/1.1 200 OK");
		/// empty until done and when no response came.
		/// </summary>
		public Dictionary<string, string> responseHeaders { get { return headers; } }

		private async Task Run(HttpRequestMessage request)
		{
			try
			{
				using (request)
				using (HttpClient client = new HttpClient())
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					byte[] content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var header in response.Headers.Concat(response.Content.Headers))
						received[header.Key] = string.Join(", ", header.Value);
					string reason = response.ReasonPhrase ?? "";
					int code = (int)response.StatusCode;
					received["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor
						+ " " + code + " " + reason;
					body = content;
					headers = received;
					failure = response.IsSuccessStatusCode ? null : (code + " " + reason).TrimEnd();
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
				if (string.IsNullOrEmpty(failure))
					failure = e.GetType().Name;
			}
			finally
			{
				done = true;
			}
		}

		private static string DecodeText(byte[] data)
		{
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}
	}

	/// <summary>
	/// Form fields for a POST: <see cref="data"/> holds them url-encoded and <see cref="headers"/>
	/// the Content-Type that goes with them.
	/// </summary>
	public class WWWForm
	{
		private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public byte[] data
		{
			get
			{
				string encoded = string.Join("&", fields.Select(
					f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
				return Encoding.UTF8.GetBytes(encoded);
			}
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> {
					{ "Content-Type", "application/x-www-form-urlencoded" }
				};
			}
		}
	}
}
