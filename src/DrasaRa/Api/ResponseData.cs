using System.Collections;

namespace DrasaRa.Api {

	/**
	 * This is a HashTable wrapper class used to return all resources that
	 * may have been returned from a request.
	 */
	public class ResponseData : Hashtable {

		/*
		 * Instance variables
		 */

		protected bool hasErrors;

		/**
		 * Constructor.
		 */
		public ResponseData() {
			hasErrors = false;
		}

		/**
		 * Constructor.
		 */
		public ResponseData(bool hasErrors) {
			this.hasErrors = hasErrors;
		}

		/**
		 * Returns whether or not an error resource exists in the hash table.
		 */
		public bool HasErrors() {
			return hasErrors;
		}

		/**
		 * Returns the resource of a specified type.
		 */
		public T GetResource<T>(string mediaType) {
			// Casting fails if the stored resource is not of type T, and a missing key gives null.
			return (T)this[mediaType];
		}

	}

}
