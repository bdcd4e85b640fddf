// Stand-in for the Facebook SDK for Unity, namespace Facebook: the HTTP methods and Open Graph action types.
namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }

	/// <summary>Open Graph action types of app requests; a class with fixed instances.</summary>
	public class OGActionType
	{
		public static readonly OGActionType Send = new OGActionType("send");
		public static readonly OGActionType AskFor = new OGActionType("askfor");

		readonly string _Name;
		OGActionType(string inName) { _Name = inName; }
		public override string ToString() { return _Name; }
	}
}
