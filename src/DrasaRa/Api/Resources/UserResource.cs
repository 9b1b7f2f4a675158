using SimpleJSON;
using UnityEngine;

namespace DrasaRa.Api.Resources {

	/*
	 * The user correlates to a Person in the WELVEVEL.User.xUML Class Diagram.
	 */
	public class UserResource : Resource {

		/*
		 * Constants
		 */

		public const string MEDIA_TYPE = Resource.MEDIA_TYPE_USER;

		/*
		 * Instance variables
		 */

		protected string displayName;
		protected string token;
		protected string username;

		/**
		 * Constructor.
		 */
		public UserResource(WWW request, JSONNode json, Status status) : base(request, json, status) {
			mediaType = MEDIA_TYPE;
			// All three fields come from the attributes block; the base constructor has already
			// taken the id.
			displayName = json[KEY_ATTRIBUTES]["displayName"].Value;
			token = json[KEY_ATTRIBUTES]["token"].Value;
			username = json[KEY_ATTRIBUTES]["username"].Value;
		}

		/**
		 * Returns the display name.
		 */
		public string GetDisplayName() {
			return displayName;
		}

		/**
		 * Returns the token.
		 */
		public string GetToken() {
			return token;
		}

		/**
		 * Returns the username.
		 */
		public string GetUsername() {
			return username;
		}

		/**
		 * Sets the token.
		 */
		public void SetToken(string token) {
			this.token = token;
		}

	}

}
