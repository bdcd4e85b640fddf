// Stand-in for SimpleJSON (the project's extended build): JSONClass, a JSON object that keeps its keys in order.
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SimpleJSON
{
	/// <summary>
	/// A JSON object. Keys keep the order they were first set in; setting a key again replaces its value
	/// in place. The typed TryGetValue overloads succeed only when the key is there and its value has
	/// that shape (an object, an array, or a leaf whose text converts); otherwise the out value is the
	/// type's default (null for strings and nodes).
	/// </summary>
	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private readonly List<string> _Keys = new List<string>();
		private readonly Dictionary<string, JSONNode> _Values = new Dictionary<string, JSONNode>();

		public override JSONNode this[string inKey]
		{
			get
			{
				JSONNode node;
				return _Values.TryGetValue(inKey, out node) ? node : new JSONNull();
			}
			set
			{
				if (!_Values.ContainsKey(inKey)) _Keys.Add(inKey);
				_Values[inKey] = (object)value == null ? new JSONNull() : value;
			}
		}

		public override int Count { get { return _Keys.Count; } }

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (string key in _Keys) yield return _Values[key];
			}
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (string key in _Keys) yield return new KeyValuePair<string, JSONNode>(key, _Values[key]);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>Any value that is there, JSON null included.</summary>
		public bool TryGetValue(string inKey, out JSONNode outValue)
		{
			return _Values.TryGetValue(inKey, out outValue);
		}

		public bool TryGetValue(string inKey, out JSONClass outValue)
		{
			outValue = this[inKey] as JSONClass;
			return outValue != null;
		}

		public bool TryGetValue(string inKey, out JSONArray outValue)
		{
			outValue = this[inKey] as JSONArray;
			return outValue != null;
		}

		/// <summary>The text of a string, number or boolean value.</summary>
		public bool TryGetValue(string inKey, out string outValue)
		{
			JSONData leaf = Leaf(inKey);
			outValue = leaf != null ? leaf.Value : null;
			return leaf != null;
		}

		public bool TryGetValue(string inKey, out int outValue)
		{
			JSONData leaf = Leaf(inKey);
			outValue = 0;
			return leaf != null && TryReadInt(leaf.Value, out outValue);
		}

		public bool TryGetValue(string inKey, out float outValue)
		{
			JSONData leaf = Leaf(inKey);
			outValue = 0f;
			return leaf != null && TryReadFloat(leaf.Value, out outValue);
		}

		public bool TryGetValue(string inKey, out bool outValue)
		{
			JSONData leaf = Leaf(inKey);
			outValue = false;
			return leaf != null && TryReadBool(leaf.Value, out outValue);
		}

		/// <summary>A text of at least three numbers, as written by JSONData(Vector3).</summary>
		public bool TryGetValue(string inKey, out Vector3 outValue)
		{
			JSONData leaf = Leaf(inKey);
			float[] numbers = leaf != null ? ReadNumbers(leaf.Value) : null;
			bool isVector = numbers != null && numbers.Length >= 3;
			outValue = isVector ? new Vector3(numbers[0], numbers[1], numbers[2]) : default(Vector3);
			return isVector;
		}

		/// <summary>A text of four numbers x,y,z,w, as written by JSONData(Quaternion).</summary>
		public bool TryGetValue(string inKey, out Quaternion outValue)
		{
			JSONData leaf = Leaf(inKey);
			float[] numbers = leaf != null ? ReadNumbers(leaf.Value) : null;
			bool isQuaternion = numbers != null && numbers.Length >= 4;
			outValue = isQuaternion ? new Quaternion(numbers[0], numbers[1], numbers[2], numbers[3]) : default(Quaternion);
			return isQuaternion;
		}

		private JSONData Leaf(string inKey)
		{
			JSONNode node;
			_Values.TryGetValue(inKey, out node);
			return node as JSONData;
		}

		internal override void WriteTo(StringBuilder inBuilder)
		{
			inBuilder.Append('{');
			for (int i = 0; i < _Keys.Count; i++)
			{
				if (i > 0) inBuilder.Append(',');
				WriteString(inBuilder, _Keys[i]);
				inBuilder.Append(':');
				_Values[_Keys[i]].WriteTo(inBuilder);
			}
			inBuilder.Append('}');
		}
	}
}
