/*
 * Keeps the registered social providers in the order they were added and lets each one that
 * supports gifting add its players to a caller's list.
 */
using System.Collections.Generic;

internal class SocialServicesManager
{
    private List<ISocialServicesProvider> _Providers = new List<ISocialServicesProvider>();

    public SocialServicesManager() { }

    public void AddGiftablePlayersToList(List<SocialPlayer> inSocialPlayers)
    {
        foreach (ISocialServicesProvider provider in _Providers)
        {
            if (provider.DoesSupportGifting)
            {
                provider.AddSocialPlayersToList(inSocialPlayers);
            }
        }
    }

    /// <summary>
    /// Duplicates are not checked, so a provider added twice adds its players twice.
    /// </summary>
    public void AddProvider(ISocialServicesProvider inSocialServicesProvider)
    {
        _Providers.Add(inSocialServicesProvider);
    }
}
