// Stand-in for SimpleJSON (the project's extended build): JSONNode, the base of every node of a JSON tree.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace SimpleJSON
{
	/// <summary>
	/// One value of a JSON tree. Leaves keep their text as written; the As... readers convert it on
	/// each read (invariant culture) and give 0/false when it does not convert. Reading a key or an
	/// index that is not there gives a <see cref="JSONNull"/>, which reads as "", 0 and false, has
	/// null AsObject/AsArray, and compares equal to null.
	/// </summary>
	public abstract class JSONNode
	{
		/// <summary>Child by key; only a JSONClass has any, and only a JSONClass keeps what is set.</summary>
		public virtual JSONNode this[string inKey] { get { return new JSONNull(); } set { } }

		/// <summary>Child by position; only a JSONArray has any.</summary>
		public virtual JSONNode this[int inIndex] { get { return new JSONNull(); } }

		/// <summary>The text of a leaf; "" for objects, arrays and null.</summary>
		public virtual string Value { get { return ""; } }

		/// <summary>Number of children (0 for leaves).</summary>
		public virtual int Count { get { return 0; } }

		/// <summary>The children in order (the values, for an object).</summary>
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONClass AsObject { get { return this as JSONClass; } }

		public int AsInt { get { int value; TryReadInt(Value, out value); return value; } }
		public float AsFloat { get { float value; TryReadFloat(Value, out value); return value; } }
		public bool AsBool { get { bool value; TryReadBool(Value, out value); return value; } }

		public long AsLong
		{
			get
			{
				long value;
				double number;
				if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return value;
				return TryReadDouble(Value, out number) ? (long)number : 0L;
			}
		}

		public uint AsUint
		{
			get
			{
				uint value;
				double number;
				if (uint.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) return value;
				return TryReadDouble(Value, out number) ? (uint)number : 0u;
			}
		}

		// Vectors, colours and rects are stored as text: numbers separated by commas. The text may also
		// be in the engine's ToString form, e.g. "(1.0, 2.0, 3.0)", "RGBA(1, 0, 0, 1)" or
		// "(x:0, y:0, width:1, height:1)". Missing numbers read as 0 (alpha as 1).
		public Vector2 AsVector2 { get { float[] n = ReadNumbers(Value); return new Vector2(At(n, 0, 0f), At(n, 1, 0f)); } }
		public Vector3 AsVector3 { get { float[] n = ReadNumbers(Value); return new Vector3(At(n, 0, 0f), At(n, 1, 0f), At(n, 2, 0f)); } }
		public Color AsColor { get { float[] n = ReadNumbers(Value); return new Color(At(n, 0, 0f), At(n, 1, 0f), At(n, 2, 0f), At(n, 3, 1f)); } }
		public Rect AsRect { get { float[] n = ReadNumbers(Value); return new Rect(At(n, 0, 0f), At(n, 1, 0f), At(n, 2, 0f), At(n, 3, 0f)); } }

		/// <summary>True for nodes that stand for "nothing" (JSON null, or a key that is not there).</summary>
		internal virtual bool IsNull { get { return false; } }

		public static implicit operator JSONNode(string inText)
		{
			return inText == null ? (JSONNode)new JSONNull() : new JSONData(inText);
		}

		public static implicit operator string(JSONNode inNode)
		{
			return inNode == null ? null : inNode.Value;
		}

		/// <summary>A null reference, a JSON null and a missing key's node are all equal to null; otherwise same instance.</summary>
		public static bool operator ==(JSONNode inNode, object inOther)
		{
			if (ReferenceEquals(inNode, inOther)) return true;
			JSONNode otherNode = inOther as JSONNode;
			bool isNull = (object)inNode == null || inNode.IsNull;
			bool otherIsNull = inOther == null || ((object)otherNode != null && otherNode.IsNull);
			return isNull && otherIsNull;
		}

		public static bool operator !=(JSONNode inNode, object inOther)
		{
			return !(inNode == inOther);
		}

		/// <summary>Compact JSON text that <see cref="Parse"/> reads back into an equal tree.</summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			WriteTo(builder);
			return builder.ToString();
		}

		internal abstract void WriteTo(StringBuilder inBuilder);

		/// <summary>
		/// Parses JSON text. Returns null for null or blank text, and for text that is not valid JSON;
		/// in the last case an error naming <paramref name="inName"/> (what was being read) is logged.
		/// </summary>
		public static JSONNode Parse(string inText, string inName = null)
		{
			return JSONParser.Parse(inText, inName);
		}

		internal static void WriteString(StringBuilder inBuilder, string inText)
		{
			inBuilder.Append('"');
			foreach (char c in inText)
			{
				switch (c)
				{
					case '"': inBuilder.Append("\\\""); break;
					case '\\': inBuilder.Append("\\\\"); break;
					case '\n': inBuilder.Append("\\n"); break;
					case '\r': inBuilder.Append("\\r"); break;
					case '\t': inBuilder.Append("\\t"); break;
					case '\b': inBuilder.Append("\\b"); break;
					case '\f': inBuilder.Append("\\f"); break;
					default:
						if (c < ' ') inBuilder.Append("\\u").Append(((int)c).ToString("x4"));
						else inBuilder.Append(c);
						break;
				}
			}
			inBuilder.Append('"');
		}

		internal static string FormatNumbers(params float[] inNumbers)
		{
			string[] parts = new string[inNumbers.Length];
			for (int i = 0; i < inNumbers.Length; i++)
			{
				parts[i] = inNumbers[i].ToString(CultureInfo.InvariantCulture);
			}
			return string.Join(",", parts);
		}

		/// <summary>The comma-separated numbers of a text (see AsVector3), or null if one of them is not a number.</summary>
		internal static float[] ReadNumbers(string inText)
		{
			int open = inText.IndexOf('(');
			string text = (open >= 0 ? inText.Substring(open + 1) : inText).Replace(")", "");
			if (text.Trim().Length == 0) return new float[0];
			string[] parts = text.Split(',');
			float[] numbers = new float[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				int colon = part.LastIndexOf(':');
				if (colon >= 0) part = part.Substring(colon + 1);
				if (!TryReadFloat(part, out numbers[i])) return null;
			}
			return numbers;
		}

		static float At(float[] inNumbers, int inIndex, float inDefault)
		{
			return inNumbers != null && inIndex < inNumbers.Length ? inNumbers[inIndex] : inDefault;
		}

		internal static bool TryReadDouble(string inText, out double outValue)
		{
			return double.TryParse(inText, NumberStyles.Float, CultureInfo.InvariantCulture, out outValue);
		}

		internal static bool TryReadFloat(string inText, out float outValue)
		{
			return float.TryParse(inText, NumberStyles.Float, CultureInfo.InvariantCulture, out outValue);
		}

		/// <summary>Whole numbers, or any number truncated toward zero.</summary>
		internal static bool TryReadInt(string inText, out int outValue)
		{
			double number;
			if (int.TryParse(inText, NumberStyles.Integer, CultureInfo.InvariantCulture, out outValue)) return true;
			bool isNumber = TryReadDouble(inText, out number);
			outValue = isNumber ? (int)number : 0;
			return isNumber;
		}

		/// <summary>"true"/"false" in any letter case, or a number (true when not 0).</summary>
		internal static bool TryReadBool(string inText, out bool outValue)
		{
			double number;
			if (bool.TryParse(inText, out outValue)) return true;
			bool isNumber = TryReadDouble(inText, out number);
			outValue = isNumber && number != 0.0;
			return isNumber;
		}
	}
}
