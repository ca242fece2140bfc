/*
 * Holds achievement records and related lookup data, and can reorder the achievement array by user
 * achievement ID through ListSorter.
 */
using System;
using UnityEngine;

public class AchievementListData
{
	public Achievements[] achievements;
	public AchievementList achievementList;
	public System.Collections.Generic.Dictionary<Int32, string> typeCounts;
	public Int32[] receivedIds;
	public Int32[] achievementsIndex;
	public int sendAchievementId;

	public string achievementRewardName;
	private Int32[] firstBasisArray;

	/// <summary>
	/// Sorts a parallel index array against the user achievement IDs, then rebuilds achievements in
	/// that index order. achievementsIndex must already hold at least achievements.Length entries
	/// and is reset to 0..n-1, not permuted.
	/// </summary>
	public void FirstSort()
	{
		Debug.Log("AchievementListData::FirstSort()");

		this.firstBasisArray    = new Int32[this.achievements.Length];
		var indices				= new Int32[this.achievements.Length];
		var tempAchievements	= new Achievements[this.achievements.Length];

		for (Int32 i = 0; i < this.achievements.Length; ++i) {
			this.firstBasisArray[i] = this.achievements[i].userAchievementId;
			indices[i] = i;
			this.achievementsIndex[i] = i;
		}

		ListSorter.BubbleSort(indices, this.firstBasisArray, false);

		for (Int32 i = 0; i < this.achievements.Length; ++i) {
			tempAchievements[i] = this.achievements[indices[i]];
		}

		this.achievements = tempAchievements;
	}
}
