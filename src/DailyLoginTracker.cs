using System;
using SimpleJSON;

/// <summary>
/// Tracks the year and day of year of the last daily bonus, plus the length of the current streak
/// of consecutive days.
/// </summary>
public class DailyLoginTracker
{
	public int LastYearBonusReceived { get; private set; }
	public int LastDayBonusReceived { get; private set; }
	public int ConsecutiveDaysBonusReceived { get; private set; }

	public DailyLoginTracker()
	{
		ConsecutiveDaysBonusReceived = 0;
		LastDayBonusReceived = 0;
		LastYearBonusReceived = 0;
	}

	/// <summary>
	/// Fields are filled by name, so the JSON keys must match the property names written by
	/// GetAsJSON.
	/// </summary>
	public DailyLoginTracker(JSONClass inJSON)
	{
		JSONUtils.LoadFieldsAndPropertiesFromJSON<DailyLoginTracker>(this, inJSON);
	}

	/// <summary>
	/// This overload allows us to leverage the legacy save data we already have in our system.
	/// Today two data points are stored within PlayerData. The global LastDailyLoginBonusTimestamp
	/// and the ConsecutiveDaysLoggedIn that are short ints. Backwards compat those into a new Tracker.
	/// </summary>
	public DailyLoginTracker(int inLegacyLastDayOfYearBonusReceived, int inConsecutiveDaysBonusReceived)
	{
		// ConsecutiveDaysBonusReceived wasn't persisted up until the last release so we'll trust PlayerData's save.
		// The DayOfYear on the other hand was persisted, so we can use that.  The year is fixed
		// since there wasn't a proper representation in the legacy format.
		this.ConsecutiveDaysBonusReceived = inConsecutiveDaysBonusReceived;
		this.LastDayBonusReceived = inLegacyLastDayOfYearBonusReceived;
		this.LastYearBonusReceived = 2014;

		ApplyCheat();
	}

	public JSONNode GetAsJSON()
	{
		JSONNode outNode = new JSONClass();

		outNode["LastYearBonusReceived"] = new JSONData(this.LastYearBonusReceived);
		outNode["LastDayBonusReceived"] = new JSONData(this.LastDayBonusReceived);
		outNode["ConsecutiveDaysBonusReceived"] = new JSONData(this.ConsecutiveDaysBonusReceived);

		// This cheat shouldn't persist and be saved away which would mess up further testing
		ApplyCheat();

		return outNode;
	}

	public bool IsEligibleForBonus(out int outConsecutiveDays)
	{
		// Let's break this down a little.  Possibilites are:
		// Not Eligible:
		//   1. Same Day & Year
		// Eligible:
		//   2. Next Day: Same Year & Consecutive Day
		//   3. Next Year: Different Year, Consecutive Day, and Last Day was Long Enough
		//   4. More than a day: Different Year, Non-Consecutive
		DateTime todayTime = DateTime.Now;
		int todayDayOfYear = todayTime.DayOfYear;
		int todayYear = todayTime.Year;

		if (todayDayOfYear == this.LastDayBonusReceived + 1
		&& todayYear == this.LastYearBonusReceived)
		{
			outConsecutiveDays = this.ConsecutiveDaysBonusReceived + 1;
			return true;
		}

		// Year rollover: day 365 is Dec 31 in a common year, while a leap year's Dec 31 is day
		// 366; both continue the streak on Jan 1.
		if (todayYear == this.LastYearBonusReceived + 1
		&& todayDayOfYear == 1
		&& this.LastDayBonusReceived >= 365)
		{
			outConsecutiveDays = this.ConsecutiveDaysBonusReceived + 1;
			return true;
		}
		
		// Any later date that is not the next day starts a new streak, e.g. last bonus on day 100
		// and today day 103 gives 1.
		if (todayYear > this.LastYearBonusReceived || (todayYear == this.LastYearBonusReceived && todayDayOfYear > this.LastDayBonusReceived))
		{
			outConsecutiveDays = 1;
			return true;
		}

		// Reached on the same day, or when today is earlier than the stored date; the out value
		// must still be assigned.
		outConsecutiveDays = 1;
		return false;
	}

	public void RecordBonusReceived(bool inDidWatchVideo)
	{
		int newConsecutiveDaysBonuses;
		// Re-checking eligibility makes a second call on the same day change nothing and send no
		// analytics event.
		if (IsEligibleForBonus(out newConsecutiveDaysBonuses))
		{
			DateTime todayTime = DateTime.Now;
			this.ConsecutiveDaysBonusReceived = newConsecutiveDaysBonuses;
			this.LastYearBonusReceived = todayTime.Year;
			this.LastDayBonusReceived = todayTime.DayOfYear;

			Analytics.Instance.SendEvent("Did Daily Login",
				"Did Watch Video", inDidWatchVideo.ToString(),
				"Day Number", newConsecutiveDaysBonuses
				);
		}
	}
	
	/// <summary>
	/// On Jan 1 this stores day 0 of the current year, which still matches today's day 1 as the
	/// next day. The streak is kept at 1 or more.
	/// </summary>
	void ApplyCheat()
	{
		// To force a bonus, we cause the last days login to be the day before
		if (CheatManager.Instance.ShouldForceDailyBonus)
		{
			DateTime todayTime = DateTime.Now;
			this.LastYearBonusReceived = todayTime.Year;
			this.LastDayBonusReceived = todayTime.DayOfYear - 1;
			this.ConsecutiveDaysBonusReceived = Math.Max(CheatManager.Instance.ConsecutiveDaysLoggedIn, 1);
		}
	}
}
