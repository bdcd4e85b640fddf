/*
 * Builds a comma-separated stat line from an ItemStats by reflecting over its public properties.
 * Int properties appear as plain numbers, and float properties appear as percentage changes from a
 * multiplier of 1. Properties of other types and zero-valued stats are left out. The two-argument
 * overload also appends, after each value, the signed difference from a base ItemStats between
 * color tags. Both entry points pass the same StringBuilder as buff and debuff target, so
 * everything ends up in one string.
 */
using System;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class ItemStatDescriptionBuilder
{
	public static string GetStatDescription(ItemStats inStats)
	{
		StringBuilder strBuilder = new StringBuilder();
		// Output order follows what GetProperties returns, and any property added to ItemStats
		// joins the description with no change here.
		PropertyInfo[] propertyInfos = typeof (ItemStats).GetProperties();

		foreach (PropertyInfo propertyInfo in propertyInfos)
		{
			Type propertyType = propertyInfo.PropertyType;
			string propertyName = LM.Localize(propertyInfo.Name);

			if (propertyType == typeof(int))
			{
				AddStat(strBuilder, propertyName, (int)propertyInfo.GetValue(inStats, null));
			}
			else if (propertyType == typeof(float))
			{
				// The same builder is passed for buffs and debuffs with isGoodToBeNegative false,
				// so gains and losses are written in sequence into one list.
				AddStatMultiplier(strBuilder, strBuilder, propertyName, (float)propertyInfo.GetValue(inStats, null), false);
			}
		}
		
		return strBuilder.ToString();
	}
	
	public static string GetStatDescription(ItemStats inStats, ItemStats inBaseStats)
	{
		// A null base falls back to the plain description with no differences shown.
		if (inBaseStats == null)
		{
			return GetStatDescription(inStats);
		}

		StringBuilder strBuilder = new StringBuilder();
		PropertyInfo[] propertyInfos = typeof (ItemStats).GetProperties();

		foreach (PropertyInfo propertyInfo in propertyInfos)
		{
			Type propertyType = propertyInfo.PropertyType;
			string propertyName = LM.Localize(propertyInfo.Name);

			if (propertyType == typeof(int))
			{
				AddStat(strBuilder, propertyName, (int)propertyInfo.GetValue(inStats, null), (int)propertyInfo.GetValue(inBaseStats, null));
			}
			else if (propertyType == typeof(float))
			{
				AddStatMultiplier(strBuilder, strBuilder, propertyName, (float)propertyInfo.GetValue(inStats, null), (float)propertyInfo.GetValue(inBaseStats, null), false);
			}
		}
		
		return strBuilder.ToString();
	}

	// Add general text to the buff builder
	private static void AddText(StringBuilder inStringBuilder, string inText)
	{
		// Each add method writes ", " only when the builder already has text, so the list never
		// starts with a separator.
		if (inStringBuilder.Length > 0)
		{
			inStringBuilder.Append(", ");
		}
		
		inStringBuilder.Append(inText);
	}

	private static void AddStat(StringBuilder inStringBuilder, string inStat, string inSign, int inValue)
	{
		if (inStringBuilder.Length > 0)
		{
			inStringBuilder.Append(", ");
		}
		
		inStringBuilder.Append(inStat);
		inStringBuilder.Append(inSign);
		inStringBuilder.Append(inValue.ToString());
	}

	private static void AddStat(StringBuilder inStringBuilder, string inStat, string inSign, int inValue, int inBaseValue)
	{
		if (inStringBuilder.Length > 0)
		{
			inStringBuilder.Append(", ");
		}
		
		inStringBuilder.Append(inStat);
		inStringBuilder.Append(inSign);
		inStringBuilder.Append(inValue.ToString());

		if (inValue != inBaseValue)
		{
			// For example, 5 against a base of 3 appends the positive tag, " (+2)" and the closing
			// tag. The sign comes from valueChange and the magnitude from Mathf.Abs.
			int valueChange = inValue - inBaseValue;
			
			inStringBuilder.Append(valueChange > 0 ? "[33FF33]" : "[FF0000]");
			inStringBuilder.Append(" (");
			inStringBuilder.Append(valueChange > 0 ? "+" : "-");
			inStringBuilder.Append(Mathf.Abs(valueChange));
			inStringBuilder.Append(")[FFFFFF]");
		}
	}

	private static void AddStatMultiplier(StringBuilder inBuffBuilder, StringBuilder inDebuffBuilder, string inStat, float inValue, bool isGoodToBeNegative)
	{
		// A multiplier of 0 is treated as unset and 1 as no change, and both are left out.
		if (inValue != 0f && inValue != 1f)
		{
			int percentAdditionValue = GetPercentAdditionValueFromMultiplier(inValue);

			if (percentAdditionValue > 0)
			{
				// Positive values get an explicit "+" after the U+2005 space; a negative number
				// already carries its own minus sign.
				AddStatMultiplier(isGoodToBeNegative ? inDebuffBuilder : inBuffBuilder, inStat, "\u2005+", percentAdditionValue);
			}
			else
			{
				AddStatMultiplier(isGoodToBeNegative ? inBuffBuilder : inDebuffBuilder, inStat, "\u2005", percentAdditionValue);
			}
		}
	}

	private static int GetPercentAdditionValueFromMultiplier(float inMultiplier)
	{
		// For example, 1.25 gives 25 and 0.8 gives -20, while 0 gives 0 instead of -100 because it
		// is read as unset.
		return inMultiplier != 0f ? Mathf.RoundToInt((inMultiplier - 1f) * 100f) : 0;
	}

	private static void AddStatMultiplier(StringBuilder inBuffBuilder, StringBuilder inDebuffBuilder, string inStat, float inValue, float inBaseValue, bool isGoodToBeNegative)
	{
		int percentAdditionValue = GetPercentAdditionValueFromMultiplier(inValue);
		int baseValue = GetPercentAdditionValueFromMultiplier(inBaseValue);

		
		// The stat shows if either value is nonzero, so a stat that drops to zero relative to its
		// base still appears with its loss.
		if (percentAdditionValue != 0f || baseValue != 0f)
		{
			// Using >= makes a zero current value print as "+0%" next to its base difference.
			if (percentAdditionValue >= 0)
			{
				AddStatMultiplier(isGoodToBeNegative ? inDebuffBuilder : inBuffBuilder, inStat, "\u2005+", percentAdditionValue, baseValue);
			}
			else				
			{
				AddStatMultiplier(isGoodToBeNegative ? inBuffBuilder : inDebuffBuilder, inStat, "\u2005", percentAdditionValue, baseValue);
			}
		}
	}

	private static void AddStatMultiplier(StringBuilder inStringBuilder, string inStat, string inSign, int inValue)
	{
		if (inStringBuilder.Length > 0)
		{
			inStringBuilder.Append(", ");
		}
		
		inStringBuilder.Append(inStat);
		inStringBuilder.Append(inSign);
		inStringBuilder.Append(inValue.ToString());
		inStringBuilder.Append("%");
	}
	

	private static void AddStatMultiplier(StringBuilder inStringBuilder, string inStat, string inSign, int inValue, int inBaseValue)
	{
		if (inStringBuilder.Length > 0)
		{
			inStringBuilder.Append(", ");
		}
		
		inStringBuilder.Append(inStat);
		inStringBuilder.Append(inSign);
		inStringBuilder.Append(inValue.ToString());
		inStringBuilder.Append("%");

		// Append difference from base stat
		if (inValue != inBaseValue)
		{
			int valueChange = inValue - inBaseValue;
			
			inStringBuilder.Append(valueChange > 0 ? "[33FF33]" : "[FF0000]");
			inStringBuilder.Append(" (");
			inStringBuilder.Append(valueChange > 0 ? "+" : "-");
			inStringBuilder.Append(Mathf.Abs(valueChange));
			inStringBuilder.Append("%)[FFFFFF]");
		}
	}

	private static void AddStat(StringBuilder inBuffBuilder, string inStat, int inValue)
	{
		// Zero integer stats are omitted from the plain description.
		if (inValue != 0)
		{
			AddStat(inBuffBuilder, inStat, "\u2005", inValue);
		}
	}

	private static void AddStat(StringBuilder inBuffBuilder, string inStat, int inValue, int inBaseValue)
	{
		// The stat shows when either the current or the base value is nonzero.
		if (inValue != 0 || inBaseValue != 0)
		{
			AddStat(inBuffBuilder, inStat, "\u2005", inValue, inBaseValue);
		}
	}
}
