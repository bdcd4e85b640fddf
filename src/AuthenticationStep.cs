/// <summary>
/// Internal authentication steps None, Silently, Noisily and Done, valued 0 to 3.
/// </summary>
internal enum AuthenticationStep
{
	None,
	Silently,
	Noisily,
	Done
}
