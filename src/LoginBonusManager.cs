using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Lazily created singleton; the bonus table is read from cached backend data once, on first
/// access.
/// </summary>
public class LoginBonusManager
{
	public class BonusInfo
	{
		public BonusInfo(JSONClass inClass)
		{
			JSONUtils.LoadFieldsAndPropertiesFromJSON<BonusInfo>(this, inClass);
			// The Bank node is read separately into a CurrencyCollection.
			this.RawReward = new CurrencyCollection(inClass["Bank"].AsObject);
			this.DominantRewardCurrency = RawReward.DominantCurrencyType;
		}

		public string ImageName { get; private set; }
		public Vector2 ImageSize { get; private set; }
		public CurrencyCollection RawReward { get; private set; }
		public string Day { get; private set; }
		public string ProgressiveImage { get; private set; }
		public Vector2 ProgressiveImageSize { get; private set; }

		public CurrencyType DominantRewardCurrency { get; private set; }	// a cache of the dominant currency so we can simplify some UI code

		/// <summary>
		/// "x2" if the user is logged in to facebook.
		/// "x2" multiplier if in-app purchases are not allowed.
		/// "x2" if the user agrees to watch a video ad
		/// </summary>
		public CurrencyCollection GetFinalCalculatedReward(bool inWasVideoWatched)
		{
			// Multipliers compound: signed in, IAP not allowed and a watched video together give 1
			// x 2 x 2 x 2 = 8 times the raw reward.
			int finalMultiplier = 1;
			if (RaldaZoManager.Instance.IsSignedIn)
			{
				finalMultiplier *= 2;
			}
			if (!TuningVariables.Instance.IsIAPAllowed)
			{
				finalMultiplier *= 2;
			}
			if (inWasVideoWatched)
			{
				finalMultiplier *= 2;
			}
			return RawReward * finalMultiplier;
		}
	}

	private static LoginBonusManager _Instance;
	public static LoginBonusManager Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new LoginBonusManager();
			}
			return _Instance;
		}
	}

	private List<BonusInfo> _LoginBonuses = new List<BonusInfo>();
	public List<BonusInfo> LoginBonuses { get { return _LoginBonuses; } }
	public int LoginBonusCount { get { return _LoginBonuses.Count; } }

	private LoginBonusManager()
	{
		_LoginBonuses.Clear();

		JSONClass missionData = CachedBackendDataManager.Instance.GetJSONData("LoginBonusTable");

		// The order of the Bonuses array defines the day order.
		JSONArray bonusArray = missionData["Bonuses"].AsArray;
		foreach (JSONClass bonusInfo in bonusArray)
		{
			_LoginBonuses.Add(new BonusInfo(bonusInfo));
		}
	}

	public BonusInfo GetBonusForDay(int inDay)
	{
		// inDay is 1-based: day 1 reads entry 0. Callers must keep it within 1..LoginBonusCount.
		if (inDay <= 0 || inDay > _LoginBonuses.Count) 
		{
			Debug.LogError("Login Day bonus Day " + inDay + " out of range");
		}
		return _LoginBonuses[inDay - 1];
	}
	
	// stub function just to make sure we get the status in the UI 
	public void EnsureLoaded()
	{
	}

}
