/*
 * Error resource that Resource.Create builds when a response lists errors; its constructor tags it
 * with the error media type and logs a summary at once through WebSession.Log.
 */
using SimpleJSON;
using UnityEngine;

namespace DrasaRa.Api.Resources {
	public class ErrorResource : Resource {

		/*
		 * Constants
		 */

		public const string MEDIA_TYPE = Resource.MEDIA_TYPE_ERROR;

		/**
		 * Constructor
		 */
		public ErrorResource(WWW request, JSONNode json, Status status) : base(request, json, status) {
			mediaType = MEDIA_TYPE;
			string message = "ERROR Resoruce: \nUrl: " + request.url + "\n";
			// When the request has its own error, only that text follows the URL; otherwise the
			// logged text is built from the status fields and media type.
			if( !string.IsNullOrEmpty(request.error) ) {
				message += "Request: "+request.error + "\n";
			}
			else {
				message = "status message: "+this.GetStatus().GetMessage()+"\n";
				message += "status code: "+this.GetStatus().GetCode()+"\n";
				message += "status detail: "+this.GetStatus().GetDetail()+"\n";
				message += "media type: "+this.GetMediaType()+"\n";
				message += "url: "+request.url+"\n\n";
			}
			WebSession.Log(message);
		}

	}

}
