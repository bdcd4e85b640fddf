/// <summary>
/// HTTP verbs: Get (0, the default), Post (1) and Delete (2).
/// </summary>
public enum HTTPMethod
{
	Get,
	Post,
	Delete
}
