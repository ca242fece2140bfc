/*
 * Keeps five last-fetch times (achievements, friends, shop, gacha, quest) in fields mirrored to
 * PlayerPrefs, so they survive restarts. The constructor loads each key or seeds it with 0, and
 * each property setter writes PlayerPrefs before updating the field, so reads after construction
 * come from the fields, not PlayerPrefs.
 */
using System;
using UnityEngine;

public class BadgeData
{
	/// <summary>
	/// After construction, only its property setter writes this field.
	/// </summary>
	private Int32 lastCallAchievementListTime;		//アチーブメント最終取得日時.
	private Int32 lastCallFriendListTime;			//フレンド最終取得日時.
	private Int32 lastCallShopListTime;				//ショップ最終取得日時.
	private Int32 lastCallGachaInfoTime;			//ガシャ最終取得日時.
	private Int32 lastCallQuestInfoTime;			//クエスト最終取得日時.

	public UserBadges userBadges;

	public bool recordQuestBadgeState;

	/// <summary>
	/// A missing key is created with 0: the field is set first, so the property getter passed to
	/// SetInt returns that 0. recordQuestBadgeState is not persisted and is false on every new
	/// instance.
	/// </summary>
	public BadgeData()
	{
		if (PlayerPrefs.HasKey("LastCallAchievementListTime")) {
			this.lastCallAchievementListTime = PlayerPrefs.GetInt("LastCallAchievementListTime");
		} else {
			this.lastCallAchievementListTime = 0;
			PlayerPrefs.SetInt("LastCallAchievementListTime", LastCallAchievementListTime);
		}

		if (PlayerPrefs.HasKey("LastCallFriendListTime")) {
			this.lastCallFriendListTime = PlayerPrefs.GetInt("LastCallFriendListTime");
		} else {
			this.lastCallFriendListTime = 0;
			PlayerPrefs.SetInt("LastCallFriendListTime", LastCallFriendListTime);
		}

		if (PlayerPrefs.HasKey("LastCallShopListTime")) {
			this.lastCallShopListTime = PlayerPrefs.GetInt("LastCallShopListTime");
		} else {
			this.lastCallShopListTime = 0;
			PlayerPrefs.SetInt("LastCallShopListTime", LastCallShopListTime);
		}

		if (PlayerPrefs.HasKey("LastCallGachaInfoTime")) {
			this.lastCallGachaInfoTime = PlayerPrefs.GetInt("LastCallGachaInfoTime");
		} else {
			this.lastCallGachaInfoTime = 0;
			PlayerPrefs.SetInt("LastCallGachaInfoTime", LastCallGachaInfoTime);
		}

		if (PlayerPrefs.HasKey("LastCallQuestInfoTime")) {
			this.lastCallQuestInfoTime = PlayerPrefs.GetInt("LastCallQuestInfoTime");
		} else {
			this.lastCallQuestInfoTime = 0;
			PlayerPrefs.SetInt("LastCallQuestInfoTime", LastCallQuestInfoTime);
		}

		this.recordQuestBadgeState = false;
	}

	/// <summary>
	/// Assigning here persists the value under the same key the constructor reads, so it is what
	/// the next launch starts with; the other four properties follow the same pattern.
	/// </summary>
	public Int32 LastCallAchievementListTime {
		get {
			return this.lastCallAchievementListTime;
		}
		set {
			PlayerPrefs.SetInt("LastCallAchievementListTime", value);
			this.lastCallAchievementListTime = value;
		}
	}

	public Int32 LastCallFriendListTime {
		get {
			return this.lastCallFriendListTime;
		}
		set {
			PlayerPrefs.SetInt("LastCallFriendListTime", value);
			this.lastCallFriendListTime = value;
		}
	}

	public Int32 LastCallShopListTime {
		get {
			return this.lastCallShopListTime;
		}
		set {
			PlayerPrefs.SetInt("LastCallShopListTime", value);
			this.lastCallShopListTime = value;
		}
	}

	public Int32 LastCallGachaInfoTime {
		get {
			return this.lastCallGachaInfoTime;
		}
		set {
			PlayerPrefs.SetInt("LastCallGachaInfoTime", value);
			this.lastCallGachaInfoTime = value;
		}
	}

	public Int32 LastCallQuestInfoTime {
		get {
			return this.lastCallQuestInfoTime;
		}
		set {
			PlayerPrefs.SetInt("LastCallQuestInfoTime", value);
			this.lastCallQuestInfoTime = value;
		}
	}
}
