/*
 * Holds data for the regular login bonus; ShowDailyBonus draws the constructor's null historyItem
 * as day one with nothing claimed.
 */
using UnityEngine;

public class HistoryItem
{
    public string ImgPath;
}

public class DailyBonusData
{
    public DailyBonusData()
    {
        dailBbonusItemImage1 = string.Empty;
        historyItem = null;
    }

    public bool dailyBonusAcquiredFlag;
    public string dailBbonusItemImage1;
	public HistoryItem[] historyItem;
    public string[] acquiredPresentsId;
}
