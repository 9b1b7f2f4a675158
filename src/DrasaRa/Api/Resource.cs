using System.Collections;
using SimpleJSON;
using UnityEngine;

namespace DrasaRa.Api {
	/**
	 * The Resource class is the base class for all the resources in the
	 * WELVEVEL API. It provides basic functionality and serves as the default
	 * resource when no specific resource applies.
	 */
	public class Resource {

		/*
		 * API Constants
		 */


		public const string METHOD_GET = "GET";
		public const string METHOD_DELETE = "DELETE";
		public const string METHOD_POST = "POST";
		public const string METHOD_PUT = "PUT";
		public const string MEDIA_TYPE_ERROR = "application/vnd.api+json;type=error";
		public const string MEDIA_TYPE_GENERAL = "application/vnd.api+json;type=general";
		public const string MEDIA_TYPE_USER = "application/vnd.api+json;type=user";

		/*
		 * Some keys that are in the HTTP response
		 */

		public const string KEY_ATTRIBUTES = "attributes";

		/*
		 * Instance variables
		 */

		protected string id;
		protected JSONNode json;
		protected string mediaType;
		protected Hashtable parameters;
		protected WWWForm postData;
		protected WWW request;
		protected Status status;
		protected string url;

		/**
		 * Constructor.
		 */
		public Resource(WWW request, JSONNode json, Status status) {
			this.json = json;
			this.request = request;
			this.status = status;
			mediaType = MEDIA_TYPE_GENERAL;
			if( json != null ){
				// The id is read from the top-level node, not from the attributes block.
				id = json["id"].Value;
			}
		}

		/**
		 * Creates the resource matching the response's media type, or an
		 * error resource when the response lists errors.
		 */
		public static ResponseData Create(WWW request, JSONNode json, Status status) {
			ResponseData response; 
			string mediaType = json[KEY_ATTRIBUTES]["mediaType"].Value;
			JSONNode errorList = json["errors"].AsArray;
			// An absent errors key yields an empty array, so it is treated as success.
			if( errorList.Count == 0 ) {
				response = new ResponseData();
				if( !string.IsNullOrEmpty(mediaType) ) {
					switch ( mediaType ) {
					case MEDIA_TYPE_USER:
						response.Add(MEDIA_TYPE_USER, new DrasaRa.Api.Resources.UserResource(
							request, json, status));
						break;
					default:
						// Unknown media types fall back to a general resource.
						response.Add(MEDIA_TYPE_GENERAL, new Resource(
							request, json, status));
						break;
					}
				}
				else{
					response.Add(MEDIA_TYPE_GENERAL, new Resource(
						request, json, status));
				}
			}
			else {
				// Error responses are flagged so callers can check HasErrors before fetching a
				// resource.
				response = new ResponseData(true);
				response.Add(MEDIA_TYPE_ERROR, new DrasaRa.Api.Resources.ErrorResource(
					request, json, status));
			}
			return response;
		}

		/**
		 * Returns the id of the resource.
		 */
		public string GetId() {
			return id;
		}

		/**
		 * Returns the media type of the resource.
		 */
		public string GetMediaType() {
			return mediaType;
		}

		/**
		 * Returns the request.
		 */
		public WWW GetRequest() {
			return request;
		}

		/**
		 * Returns the status of the request
		 */
		public Status GetStatus() {
			return status;
		}

	}

}
