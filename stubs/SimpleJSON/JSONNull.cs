// Stand-in for SimpleJSON (the project's extended build): JSONNull, the JSON null (also what a missing key reads as).
using System.Text;

namespace SimpleJSON
{
	/// <summary>JSON null. Reads as "", 0 and false, and compares equal to null.</summary>
	public class JSONNull : JSONNode
	{
		internal override bool IsNull { get { return true; } }

		internal override void WriteTo(StringBuilder inBuilder)
		{
			inBuilder.Append("null");
		}
	}
}
