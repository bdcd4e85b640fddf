// Stand-in for SimpleJSON (the project's extended build): JSONData, a leaf (string, number or boolean).
using System.Globalization;
using System.Text;
using UnityEngine;

namespace SimpleJSON
{
	/// <summary>
	/// A leaf value kept as its text. Strings are written quoted; numbers and booleans (from the int
	/// constructor or parsed without quotes) are written bare, as they were read.
	/// </summary>
	public class JSONData : JSONNode
	{
		private readonly string _Value;
		private readonly bool _IsString;

		public JSONData(string inValue) : this(inValue, true) { }

		public JSONData(int inValue) : this(inValue.ToString(CultureInfo.InvariantCulture), false) { }

		/// <summary>Stored as the string "x,y,z" (read back by AsVector3 and TryGetValue).</summary>
		public JSONData(Vector3 inValue) : this(FormatNumbers(inValue.x, inValue.y, inValue.z), true) { }

		/// <summary>Stored as the string "x,y,z,w" (read back by TryGetValue).</summary>
		public JSONData(Quaternion inValue) : this(FormatNumbers(inValue.x, inValue.y, inValue.z, inValue.w), true) { }

		internal JSONData(string inValue, bool inIsString)
		{
			_Value = inValue ?? "";
			_IsString = inIsString;
		}

		public override string Value { get { return _Value; } }

		internal override void WriteTo(StringBuilder inBuilder)
		{
			if (_IsString) WriteString(inBuilder, _Value);
			else inBuilder.Append(_Value);
		}
	}
}
