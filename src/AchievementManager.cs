/*
 * Tracks achievement progress from the player's permanent record and pushes unlocks or progress
 * ratios to every registered provider through a one-at-a-time submission queue. Definitions are
 * read from cached backend JSON when the manager is built. UpdateAchievements computes a ratio for
 * each achievement, then sends one-shot ones through UnlockAchievement and the rest through
 * UpdateAchievementRatio. Each provider that qualifies gets a PendingAchievement enqueued, and
 * only one of these is outstanding at a time. HandleUpdateAchievementResponse must be called when
 * the provider answers, to record success, free the slot and submit the next entry.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;


class AchievementManager
{
	/// <summary>
	/// The single submission still waiting on a provider response; null means the queue may
	/// advance.
	/// </summary>
	private PendingAchievement _CurrentlyBeingSubmittedAchievement   = null;
	/// <summary>
	/// FIFO of submissions waiting behind the current one; each entry targets exactly one provider.
	/// </summary>
	private Queue<PendingAchievement> _PendingAchievements           = new Queue<PendingAchievement>();
	private List<IAchievementProvider> _AchievemetProviders          = new List<IAchievementProvider>();


	public AchievementManager()
	{
		Achievements = new List<Achievement>();
		Load();
	}
	

	public List<Achievement> Achievements { get; private set; }
	
	/// <summary>
	/// Has no body; the constructor has already loaded the definitions.
	/// </summary>
	public void EnsureLoaded() {}
	
	/// <summary>
	/// Expects the cached "Achievements" data to hold an "Achievements" array of JSON objects, and
	/// keeps them in file order; the cast to JSONClass requires every element to be an object.
	/// </summary>
	void Load()
	{
		var json        = CachedBackendDataManager.Instance.GetJSONData("Achievements");
		var achievements_json  = json["Achievements"].AsArray;
		
		foreach ( JSONNode achievement_json in achievements_json)
		{
			var this_achievement = new Achievement((JSONClass)achievement_json);
			Achievements.Add(this_achievement);
		}
	}
	

	public void UpdateAchievements()
	{
        Debug.Log("Updating Achievments");
		var perma_record	= PersistentPlayerData.Instance.PermaRecord;
		
		for (int i = 0, l = Achievements.Count; i < l; i++)
		{
			var this_achievement = Achievements[i];
			
			var ratio = CalculateAchievementRatio(this_achievement, perma_record);
			
			// One-shot achievements are sent only once complete and partial progress is ignored;
			// the others report stepped progress using the tuning threshold.
			if (this_achievement.IsOneShot)
			{
				if (ratio >= 1.0f)
				{
					UnlockAchievement(this_achievement);
				}
			}
			else
			{
				UpdateAchievementRatio(this_achievement, ratio, TuningVariables.Instance.AchievementIncrementThreshold);
			}
		}
	}
	
	/// <summary>
	/// Only Perma achievements show progress, as record value over target: 30 of 120 gives 0.25.
	/// Every other type returns 0. The ratio is not clamped, so it can exceed 1.
	/// </summary>
	protected float CalculateAchievementRatio(Achievement inAchievment, PermaRecord inPermaRecord)
	{
		switch (inAchievment.AchievementType)
		{
			case AchievementType.Perma:
				
				var value_from_record 	= inPermaRecord.GetValue(inAchievment.TargetHashType);
				var target_value		= inAchievment.TargetValue;
				
				return (float)value_from_record / target_value;
		}
		
		return 0;
	}
	
	
	
	/// <summary>
	/// A threshold of 2.0 is above 1, which makes UpdateAchievementRatio queue a plain unlock entry
	/// rather than a ratio update; a ratio of 1.0 passes its completion test.
	/// </summary>
	protected void UnlockAchievement(Achievement inAchievement)
	{
		UpdateAchievementRatio(inAchievement, 1.0f, 2.0f);
	}
	
	
	/// <summary>
	/// For each provider whose last recorded ratio is still below 1, queues a submission when the
	/// new ratio is complete or has grown by at least the threshold. A threshold at or below 1
	/// produces a ratio update and a larger one produces an unlock entry.
	/// </summary>
	protected void UpdateAchievementRatio(Achievement inAchievement, float inRatio, float inThresholdForUpdate)
	{
        Debug.Log("UpdateAchievementRatio: " + inAchievement.DefaultId + " ratio: " + inRatio + " inThresholdForUpdate: " + inThresholdForUpdate);
		var achievement_tracker = PersistentPlayerData.Instance.AchievementTracker;
		
		var progress_for_this_achievement = achievement_tracker.GetAchievementProgress(inAchievement.DefaultId);
		
		for (int i = 0, l = _AchievemetProviders.Count; i < l; i++)
		{
			var this_provider = _AchievemetProviders[i];
			
			var provider_name = this_provider.AchievementProviderName;
			
			var last_reported_ratio = progress_for_this_achievement.GetSubmittedRatio(provider_name);
			
            Debug.Log("providerName: " + provider_name + " lastReportedRatio: " + last_reported_ratio);
			
			// A provider that has already recorded 1 is finished with this achievement and is
			// skipped.
			if (last_reported_ratio < 1.0f)
			{
				if (inRatio >= 1.0f || inRatio >= last_reported_ratio + inThresholdForUpdate)
				{
					if (inThresholdForUpdate <= 1.0f)
					{
                        Debug.Log("queue pending achievement");
						// Rounds down to a multiple of the threshold so progress moves in even
						// steps: 0.37 with a threshold of 0.1 becomes about 0.3. An exact 1.0 is
						// left alone.
						if (inRatio != 1.0f)
						{
							inRatio = inRatio - (inRatio % inThresholdForUpdate);
						}
						var change = inRatio - last_reported_ratio;
						// Truncates toward zero: going from 0.1 to 0.3 gives 20.
						int percentchange = (int)(change * 100.0f);
                        Debug.Log("percentchange: " + percentchange);

						_PendingAchievements.Enqueue(new PendingAchievement(this_provider, inAchievement, inRatio, percentchange));
					}
					else
					{
                        Debug.Log("queue pending achievement");
						_PendingAchievements.Enqueue(new PendingAchievement(this_provider, inAchievement));
					}
					
					// Starts the chain only when idle; otherwise the entry waits until
					// HandleUpdateAchievementResponse advances the queue.
					if (_CurrentlyBeingSubmittedAchievement == null)
					{
						SubmitNextPendingAchievement();
					}
				}
			}
		}
	}
	
	public void AddProvider(IAchievementProvider inAchievmentProvider)
	{
		_AchievemetProviders.Add(inAchievmentProvider);
	}


	/// <summary>
	/// Ignores a response unless its provider name matches the current submission and its id, when
	/// not empty, matches too. A matching response persists the ratio on success, frees the slot
	/// even on failure and submits the next entry; failed entries are not queued again.
	/// </summary>
	public void HandleUpdateAchievementResponse(string inProvider, string inIdFromProvider, bool inDidSucceed)
	{
		Debug.Log("HandleUpdateAchievementResponse: " + inProvider + " " + inIdFromProvider + " " + inDidSucceed);
		if (_CurrentlyBeingSubmittedAchievement.Provider.AchievementProviderName != inProvider || 
			(!string.IsNullOrEmpty(inIdFromProvider) && _CurrentlyBeingSubmittedAchievement.IdForProvider != inIdFromProvider))
		{
			Debug.Log("response to submission of achievement to " + inProvider + " with id from provider " + inIdFromProvider + " but we think we're currently submitting " + _CurrentlyBeingSubmittedAchievement);
			return;
		}
		
		if (inDidSucceed)
		{
			_CurrentlyBeingSubmittedAchievement.ReportCompleted();
		}
		
		_CurrentlyBeingSubmittedAchievement = null;
		
		SubmitNextPendingAchievement();
	}
	
	
	
	public void ShowAchievements()
	{
		// Asks providers in the order they were added and stops at the first that reports it
		// showed its UI.
		for (int i = _AchievemetProviders.Count, s = 0; s < i; s++)
		{
			IAchievementProvider current_provider = _AchievemetProviders[s];
			if (current_provider.ShowAchievements())
			{				
				return;
			}
		}
	}
	


	
	
	/// <summary>
	/// Dequeues and submits one entry; an empty queue leaves the slot null.
	/// </summary>
	protected void SubmitNextPendingAchievement()
	{
		if (_CurrentlyBeingSubmittedAchievement != null)
		{
			Debug.LogError("You can't submit an achievement to a provider while one is already pending: " + _CurrentlyBeingSubmittedAchievement.ToString());
			return;
		}
		
		if (_PendingAchievements.Count > 0)
		{
			_CurrentlyBeingSubmittedAchievement = _PendingAchievements.Dequeue();
			_CurrentlyBeingSubmittedAchievement.Submit();
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// One submission of one achievement to one provider; entries built with the two-argument
	/// constructor keep Ratio and PercentDelta at 0.
	/// </summary>
	class PendingAchievement
	{
		public PendingAchievement(IAchievementProvider inProvider, Achievement inAchievement, float inRatio, int inPercentDelta)
		{
			this.Achievement = inAchievement;
			
			this.Provider 		= inProvider;
			this.Ratio			= inRatio;
			this.PercentDelta	= inPercentDelta;
		}
		
		public PendingAchievement(IAchievementProvider inProvider, Achievement inAchievement)
		{
			this.Achievement = inAchievement;
			this.Provider 		= inProvider;
		}
		
		
		public Achievement Achievement { get; private set; }
		public IAchievementProvider Provider { get; private set; }
		

		

		public float Ratio { get; private set; }

		public int PercentDelta { get; private set; }
		public string DefaultId 		{ get { return Achievement.DefaultId; } }
		
		/// <summary>
		/// Uses the provider's key to pick that provider's id out of the achievement's Ids.
		/// </summary>
		public string IdForProvider 	{ get { return Achievement.Ids[Provider.AchievementIdKey]; } }
		public bool IsOneShot 			{ get { return Achievement.IsOneShot; } }
		

		/// <summary>
		/// Chooses between unlock and ratio update from the achievement's IsOneShot, not from which
		/// constructor built the entry.
		/// </summary>
		public void Submit()
		{
			if (IsOneShot)
			{
                Debug.Log("Submitting achievement unlock for " + IdForProvider);
				Provider.UnlockAchievement(IdForProvider);
			}
			else
			{
                Debug.Log("Submitting achievement update for " + IdForProvider + " to ratio " + Ratio);
				Provider.SubmitAchievmentRatio(IdForProvider, Ratio, PercentDelta);
			}
		}
		
		/// <summary>
		/// Records this entry's Ratio for the provider and saves player data, so later
		/// UpdateAchievementRatio calls measure progress from it.
		/// </summary>
		public void ReportCompleted()
		{
			var achievement_tracker 			= PersistentPlayerData.Instance.AchievementTracker;
			
			var progress_for_this_achievement 	= achievement_tracker.GetAchievementProgress(DefaultId);
			
			progress_for_this_achievement.RecordSubmittedRatio(Provider.AchievementProviderName, Ratio);
			
			PersistentPlayerData.Instance.Save();			
		}
		
	}



}
