using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;
using DrasaRa.Api.Resources;

namespace DrasaRa.Api {

	/**
	 * Called with the resources of a response once a request has ended.
	 */
	public delegate void ResponseCallback(ResponseData data);

	/**
	 * The WebSession class is the client of the WELVEVEL web service. It sends
	 * the requests through WWW in coroutines, reads the answers into resources
	 * and hands them to the success or the failure callback. It keeps the user
	 * that signed in.
	 */
	public class WebSession : MonoBehaviour {

		/*
		 * API paths, below the service url
		 */

		public const string PATH_AUTHENTICATE = "/users/authenticate";
		public const string PATH_CURRENT_USER = "/users/current";

		/*
		 * Request headers
		 */

		public const string HEADER_ACCEPT = "Accept";
		public const string HEADER_AUTHORIZATION = "Authorization";
		public const string HEADER_CONTENT_TYPE = "Content-Type";
		public const string HEADER_VERSION = "X-Api-Version";
		public const string MEDIA_TYPE_API = "application/vnd.api+json";
		public const string MEDIA_TYPE_FILE = "application/octet-stream";

		/*
		 * Some keys that are in the HTTP response
		 */

		public const string KEY_DETAIL = "detail";
		public const string KEY_ERRORS = "errors";
		public const string KEY_STATUS = "STATUS";

		/**
		 * The body given to a request that failed without an error list of its
		 * own, so that it is read as an error resource.
		 */
		protected const string FAILED_REQUEST_JSON =
			"{\"errors\":[{\"title\":\"The request failed.\"}]}";

		/*
		 * Instance variables
		 */

		protected string url;
		protected UserResource user;
		protected string version;

		/**
		 * Sets the url of the web service, to which the API paths are added.
		 */
		public void SetUrl(string url) {
			this.url = url;
		}

		/**
		 * Sets the API version, sent with every request.
		 */
		public void SetVersion(string version) {
			this.version = version;
		}

		/**
		 * Returns the user that signed in, or null before a sign-in succeeded.
		 */
		public UserResource GetUser() {
			return user;
		}

		/**
		 * Signs in the user of the web player: no credentials are passed, the
		 * service answers with the user of the current session.
		 */
		public void AuthenticateUser(ResponseCallback success, ResponseCallback failure) {
			WWW request = new WWW(url + PATH_CURRENT_USER, null, CreateHeaders(null));
			StartCoroutine(SendAuthentication(request, success, failure));
		}

		/**
		 * Signs in a user with a name, the SHA-256 hash of the password and the
		 * id of the game.
		 */
		public void AuthenticateUser(string username, string passwordHash, string gameId,
				ResponseCallback success, ResponseCallback failure) {
			WWWForm form = new WWWForm();
			form.AddField("username", username);
			form.AddField("password", passwordHash);
			form.AddField("gameId", gameId);
			WWW request = new WWW(url + PATH_AUTHENTICATE, form.data, CreateHeaders(form.headers));
			StartCoroutine(SendAuthentication(request, success, failure));
		}

		/**
		 * Posts the bytes of a file to the path below the service url.
		 */
		public void PostFileResourceTo(string path, byte[] data, ResponseCallback success,
				ResponseCallback failure) {
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers[HEADER_CONTENT_TYPE] = MEDIA_TYPE_FILE;
			WWW request = new WWW(url + path, data, CreateHeaders(headers));
			StartCoroutine(SendRequest(request, success, failure));
		}

		/**
		 * Prints a message of the web session.
		 */
		public static void Log(string message) {
			Debug.Log(message);
		}

		/**
		 * Returns the SHA-256 hash of the UTF-8 bytes of the text, in lowercase
		 * hexadecimal.
		 */
		public static string HashSha256(string text) {
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
			return Convert.ToHexStringLower(hash);
		}

		/**
		 * Returns the headers every request carries, added to the given ones.
		 */
		protected Dictionary<string, string> CreateHeaders(Dictionary<string, string> headers) {
			if( headers == null ) {
				headers = new Dictionary<string, string>();
			}
			headers[HEADER_ACCEPT] = MEDIA_TYPE_API;
			if( !string.IsNullOrEmpty(version) ) {
				headers[HEADER_VERSION] = version;
			}
			if( user != null && !string.IsNullOrEmpty(user.GetToken()) ) {
				headers[HEADER_AUTHORIZATION] = "Bearer " + user.GetToken();
			}
			return headers;
		}

		/**
		 * Waits for a sign-in and keeps the user when it succeeded.
		 */
		protected IEnumerator SendAuthentication(WWW request, ResponseCallback success,
				ResponseCallback failure) {
			yield return request;
			ResponseData data = ReadResponse(request);
			UserResource signedIn = null;
			if( !data.HasErrors() ) {
				signedIn = data[Resource.MEDIA_TYPE_USER] as UserResource;
			}
			if( signedIn == null ) {
				// An answer without a user is no sign-in.
				failure(data);
			}
			else {
				user = signedIn;
				success(data);
			}
		}

		/**
		 * Waits for a request and calls the callback that fits its answer.
		 */
		protected IEnumerator SendRequest(WWW request, ResponseCallback success,
				ResponseCallback failure) {
			yield return request;
			ResponseData data = ReadResponse(request);
			(data.HasErrors() ? failure : success)(data);
		}

		/**
		 * Reads the answer of a finished request into its resources. A request
		 * that failed always gives an error resource.
		 */
		protected ResponseData ReadResponse(WWW request) {
			bool failed = !string.IsNullOrEmpty(request.error);
			JSONNode json = ParseJson(request.text);
			if( failed && json[KEY_ERRORS].AsArray.Count == 0 ) {
				json = JSONNode.Parse(FAILED_REQUEST_JSON);
			}
			return Resource.Create(request, json, CreateStatus(request, json));
		}

		/**
		 * Parses the body of an answer; a body that is not JSON gives an empty
		 * object.
		 */
		protected JSONNode ParseJson(string text) {
			if( !string.IsNullOrEmpty(text) ) {
				try {
					return JSONNode.Parse(text);
				}
				catch( Exception ) {
					// Not JSON: read as an answer without resources.
				}
			}
			return JSONNode.Parse("{}");
		}

		/**
		 * Builds the status from the status line ("HTTP/1.1 200 OK") and the
		 * detail text of the answer, which is a top-level detail or that of
		 * the first error.
		 */
		protected Status CreateStatus(WWW request, JSONNode json) {
			int code = 0;
			string message = request.error ?? "";
			string statusLine;
			if( request.responseHeaders.TryGetValue(KEY_STATUS, out statusLine) ) {
				string[] parts = statusLine.Split(new char[] { ' ' }, 3);
				if( parts.Length > 1 ) {
					int.TryParse(parts[1], out code);
				}
				message = parts.Length > 2 ? parts[2] : "";
			}
			string detail = json[KEY_DETAIL].Value;
			if( string.IsNullOrEmpty(detail) ) {
				detail = json[KEY_ERRORS][0][KEY_DETAIL].Value;
			}
			return new Status(code, message, detail);
		}

	}

}
