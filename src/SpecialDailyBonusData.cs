/*
 * Data classes for special login bonus campaigns; ShowDailyBonus parses nowDay as an integer and
 * treats a null or "0" image1 or image2 as no image.
 */
using UnityEngine;

public class SpecialHistoryItem
{
    public string nowDay;
    public string ImgPath;
}

public class SpecialDailyList
{
    public string image1;
    public string image2;
    public int maxDay;
    public string dailBbonusItemImage1;
    public string nowDay;
    public SpecialHistoryItem[] history;
}

public class SpecialDailyBonusData
{
    public SpecialDailyList[] dailyList;
}
