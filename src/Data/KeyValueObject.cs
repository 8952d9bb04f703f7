/*
 * Stores values under string keys and renders them either as a comma-separated key:value string or
 * as an indented kvobject XML fragment with one data element per pair.
 */
using System.Collections.Generic;

namespace ValnoNor.Data
{
	public class KeyValueObject
	{
		private Dictionary<string, object> _dictionary = new Dictionary<string, object>();
		
		public KeyValueObject()
		{
		
		}
		
		/// <summary>
		/// The existing key is removed first because Dictionary.Add throws on a duplicate key, so
		/// calling this again for a key replaces its value.
		/// </summary>
		public void SetKeyValue(string key, object value)
		{
			if(ContainsKey(key))
				_dictionary.Remove(key);
			
			_dictionary.Add(key, value);
		}
		
		/// <summary>
		/// A missing key returns null, so a stored null and an absent key cannot be told apart.
		/// </summary>
		public object GetValue(string key)
		{
			object value = null;
			
			if(ContainsKey(key))
				value = _dictionary[key];
			
			return value;
		}
		
		public bool ContainsKey(string key)
		{
			return _dictionary.ContainsKey(key);
		}
		
		public override string ToString()
		{
			string str = string.Empty;
			
			foreach(KeyValuePair<string, object> pair in _dictionary)
				str += pair.Key + ":" + pair.Value + ", ";
			
			return str;
		}
		
		public string ToXML()
		{
			string xml = "\n\t\t\t\t<kvobject>";
			
			foreach(KeyValuePair<string, object> pair in _dictionary)
				xml += "\n\t\t\t\t\t<data key='" + pair.Key + "' value='" + pair.Value + "' />";
			
			xml += "\n\t\t\t\t</kvobject>";
			
			return xml;
		}	
	}
}
