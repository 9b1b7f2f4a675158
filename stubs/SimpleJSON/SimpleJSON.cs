/*
 * Stand-in for the SimpleJSON library, which the game's web-service client (DrasaRa.Api) uses to read
 * the service's JSON answers. It is not that library: it holds only the members the game calls and
 * hands the parsing and reading to Newtonsoft.Json.Linq (JToken).
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON {

	/**
	 * One node of a parsed JSON text. A node that is not there (a missing key, or a key asked of
	 * something that is not an object) is an empty node: its Value is "" and its AsArray has no items.
	 */
	public class JSONNode {

		private readonly JToken token;

		private JSONNode(JToken token) {
			this.token = token;
		}

		/**
		 * Parses a JSON text. Throws a Newtonsoft.Json.JsonException when the text is not one JSON
		 * value. Strings that look like dates stay strings.
		 */
		public static JSONNode Parse(string text) {
			using( JsonTextReader reader = new JsonTextReader(new StringReader(text ?? "")) ) {
				reader.DateParseHandling = DateParseHandling.None;
				JToken token = JToken.Load(reader);
				while( reader.Read() ) {
					if( reader.TokenType != JsonToken.Comment ) {
						throw new JsonReaderException("Unexpected text after the JSON value.");
					}
				}
				return new JSONNode(token);
			}
		}

		/**
		 * The member of an object with that key, or an empty node.
		 */
		public JSONNode this[string key] {
			get {
				JObject obj = token as JObject;
				return new JSONNode(obj == null ? null : obj[key]);
			}
		}

		/**
		 * The item of an array at that index, or an empty node.
		 */
		public JSONNode this[int index] {
			get {
				JArray array = token as JArray;
				if( array == null || index < 0 || index >= array.Count ) {
					return new JSONNode(null);
				}
				return new JSONNode(array[index]);
			}
		}

		/**
		 * The text of a string, number or boolean as JSON writes it; "" for anything else.
		 */
		public string Value {
			get {
				if( token == null ) {
					return "";
				}
				switch( token.Type ) {
				case JTokenType.String:
					return (string)token;
				case JTokenType.Integer:
				case JTokenType.Float:
				case JTokenType.Boolean:
					return token.ToString(Formatting.None);
				default:
					return "";
				}
			}
		}

		/**
		 * This node when it is an array, else an empty array.
		 */
		public JSONNode AsArray {
			get { return token is JArray ? this : new JSONNode(new JArray()); }
		}

		/**
		 * The number of items of an array or members of an object; 0 for anything else.
		 */
		public int Count {
			get {
				if( token is JArray array ) {
					return array.Count;
				}
				if( token is JObject obj ) {
					return obj.Count;
				}
				return 0;
			}
		}

	}

}
