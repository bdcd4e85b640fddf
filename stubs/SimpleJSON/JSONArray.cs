// Stand-in for SimpleJSON (the project's extended build): JSONArray, a JSON array.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	/// <summary>A JSON array; enumerates its items in order.</summary>
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> _Items = new List<JSONNode>();

		/// <summary>The item at a position; a JSONNull outside the array.</summary>
		public override JSONNode this[int inIndex]
		{
			get { return inIndex >= 0 && inIndex < _Items.Count ? _Items[inIndex] : new JSONNull(); }
		}

		public override int Count { get { return _Items.Count; } }

		public override IEnumerable<JSONNode> Childs { get { return _Items; } }

		/// <summary>Appends an item; null is stored as a JSON null.</summary>
		public void Add(JSONNode inItem)
		{
			_Items.Add((object)inItem == null ? new JSONNull() : inItem);
		}

		public IEnumerator<JSONNode> GetEnumerator() { return _Items.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal override void WriteTo(StringBuilder inBuilder)
		{
			inBuilder.Append('[');
			for (int i = 0; i < _Items.Count; i++)
			{
				if (i > 0) inBuilder.Append(',');
				_Items[i].WriteTo(inBuilder);
			}
			inBuilder.Append(']');
		}
	}
}
