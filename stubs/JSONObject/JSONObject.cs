// Stand-in for the JSONObject utility class (Assets.Scripts.Utils.Json): only named in a using alias, never used.
namespace Assets.Scripts.Utils.Json
{
	public class JSONObject
	{
	}
}
