namespace DrasaRa.Api {

	/**
	 * The Status class holds the outcome of a request to the web service: the
	 * HTTP status code, its reason phrase and the detail text the service gave.
	 */
	public class Status {

		/*
		 * Instance variables
		 */

		protected int code;
		protected string detail;
		protected string message;

		/**
		 * Constructor.
		 */
		public Status(int code, string message, string detail) {
			this.code = code;
			this.message = message;
			this.detail = detail;
		}

		/**
		 * Returns the HTTP status code, or 0 when no answer came.
		 */
		public int GetCode() {
			return code;
		}

		/**
		 * Returns the reason phrase of the status line, or the reason the
		 * request failed when no answer came.
		 */
		public string GetMessage() {
			return message;
		}

		/**
		 * Returns the detail text the web service sent.
		 */
		public string GetDetail() {
			return detail;
		}

	}

}
