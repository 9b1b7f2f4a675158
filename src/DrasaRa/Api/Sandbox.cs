/*
 * Unity component that links the game to the web API through the WebSession found on
 * WebSessionObject. Start has to run first, since it sets the session's base URL and version and
 * reads the stamp used in upload paths. Login and WriteToFile pass callbacks to the session, which
 * unpack the returned ResponseData by media type; the Provide methods read the user the session
 * holds.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;

namespace DrasaRa.Api {
	public class Sandbox : MonoBehaviour {

		/*
		 * Instance variables.
		 */

		protected string url;
		protected WebSession session;
		public GameObject WebSessionObject;
		public bool minaBuild;

		/// <summary>
		/// Read once in Start from WELVEVELData and used as the prefix of every uploaded log file
		/// name.
		/// </summary>
		private string fileStamp;

		void Start() {
			url = "http://dev.studio.example/api";
			session = (WebSession)WebSessionObject.GetComponent("WebSession");
			session.SetUrl(url);
			session.SetVersion("0.1.0");
			fileStamp = WELVEVELData.instance.GetFileTimeStamp();

		}
		
		public string ProvideToken() {
			return (session.GetUser().GetToken());
		}
		public string ProvideUsername() {
			return (session.GetUser().GetUsername());
		}
		public string ProvideDisplayName() {
			return (session.GetUser().GetDisplayName());
		}

		/// <summary>
		/// With minaBuild set nothing is posted; otherwise the text is sent as UTF-8 bytes to a
		/// path picked by isResearch, so stamp "S" in level "Lab" gives
		/// "/logs/research/S_research_Lab.csv".
		/// </summary>
		public void WriteToFile(string _data,bool isResearch) {
			WebSession.Log("Saving binary file to web server...");
			WebSession.Log(_data);
			if(minaBuild){
				Debug.Log("MINABUILDMODE");
			}
			else{
				try{
					byte[] dataByteFormat = Encoding.UTF8.GetBytes(_data);
					if(isResearch){
						session.PostFileResourceTo("/logs/research/"+fileStamp+"_research_"+Application.loadedLevelName+".csv", dataByteFormat,
					                       OnPostSuccess, OnPostFailure);
					}
					else{ // Teaching mode
						session.PostFileResourceTo("/logs/teaching/"+fileStamp+"_teaching_"+Application.loadedLevelName+".csv", dataByteFormat,
					                       OnPostSuccess, OnPostFailure);
					}
				}
				catch (ArgumentNullException e){
					Debug.Log("Bad _data path passed when attempting to write to file :");
					Debug.Log(e.Message);
				}
			}

		}

		/// <summary>
		/// The outcome arrives only through the two callbacks, and true is returned whatever
		/// happens; web player builds call the overload without credentials, while the others pass
		/// a username, a SHA-256 hash and a game id.
		/// </summary>
		public bool Login() {
			
			WebSession.Log("Checking User credentials...");
			if(Application.isWebPlayer){
				Debug.Log("Using WebPlayer authentication");
				session.AuthenticateUser(OnAuthenticationSuccess, OnAuthenticationFailure);
			}
			else if(minaBuild){
				Debug.Log("Using Standard authentication");
				session.AuthenticateUser("USERNAME_PLACEHOLDER", WebSession.HashSha256("PASSWORD_PLACEHOLDER"), "GAME_ID_PLACEHOLDER",
					OnAuthenticationSuccess, OnAuthenticationFailure);
			}
			else{
				Debug.Log("Using Standard authentication");
				session.AuthenticateUser("USERNAME_PLACEHOLDER", WebSession.HashSha256("PASSWORD_PLACEHOLDER"), "GAME_ID_PLACEHOLDER",
					OnAuthenticationSuccess, OnAuthenticationFailure);
			}
			Debug.Log("Finished login");
			return true;

		}

		/*
	 * Updates the application each frame.
	 */
		public void Update() {

			if( Input.GetKeyUp(KeyCode.F5) ) {

			}

			else if( Input.GetKeyUp(KeyCode.F6) ) {
				
				/*
				 * Post a file in a very simple fashion.
				 */
				WebSession.Log("Saving binary file to web server...");
				// F6 posts a short fixed UTF-8 payload to a fixed path and reuses the same post
				// callbacks.
				byte[] data = Encoding.UTF8.GetBytes("derp");
				Debug.Log(WELVEVELData.instance.name);
				session.PostFileResourceTo("/some/path/file.csv", data,
				                           OnPostSuccess, OnPostFailure);
			}

			else if( Input.GetKeyUp(KeyCode.F7) ) {

			}
		}

		private void OnAuthenticationSuccess(ResponseData data) {
			// Resource.Create stores a user response under MEDIA_TYPE_USER, so this key must match
			// for the cast to yield the user.
			DrasaRa.Api.Resources.UserResource r = data.GetResource<DrasaRa.Api.Resources.UserResource>(Resource.MEDIA_TYPE_USER);
			string message = "status message: " + r.GetStatus().GetMessage();
			message += "\nstatus code: " + r.GetStatus().GetCode();
			message += "\nstatus detail: " + r.GetStatus().GetDetail();
			message += "\nmedia type: " + r.GetMediaType();
			message += "\ndisplay name: " + r.GetDisplayName();
			message += "\nuser name: " + r.GetUsername();
			message += "\nurl: " + r.GetRequest().url + "\n\n";
			WebSession.Log(message);
		}

		private void OnAuthenticationFailure(ResponseData data) {
			WebSession.Log("There was a problem authenticating the User.");
		}

		private void OnPostSuccess(ResponseData data) {
			// Upload replies are read under the general media type, the key Resource.Create uses
			// for every response that is not a user.
			Resource r = data.GetResource<Resource>(Resource.MEDIA_TYPE_GENERAL);
			string message = "status message: " + r.GetStatus().GetMessage();
			message += "\nstatus code: " + r.GetStatus().GetCode();
			message += "\nstatus detail: " + r.GetStatus().GetDetail();
			message += "\nurl: " + r.GetRequest().url + "\n\n";
			WebSession.Log(message);
		}

		private void OnPostFailure(ResponseData data) {
			WebSession.Log("There was a problem posting a resource to the web server.");
		}

	}

}
