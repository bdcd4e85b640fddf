/*
 * Holds the social provider used for sign-in and lets outside code raise OnSignInFailure through
 * FireSignInFailure; with no subscriber, the call does nothing.
 */
using System;

internal class PlatformSignInManager
{
	public PlatformSignInManager(ISocialServicesProvider inProvider)
	{
		Provider = inProvider;
	}

	#region Firing events   This is a hack to expose events across assembly boundaries

	public event Action<string> OnSignInFailure;
	public void FireSignInFailure(string inError)
	{
		if (OnSignInFailure != null)
		{
			OnSignInFailure(inError);
		}
	}

	#endregion

	public ISocialServicesProvider Provider { get; private set; }
}
