/*
 * Shows a tutorial guide modal only while its key is unread. The key is mapped to a guide prefab
 * path, and the prefab is placed under SubPanelRoot. It is started once no screen transition is in
 * progress, after which the key is marked read in ClientPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 取説（チュートリアルガイド）のモーダルを出すクラス
/// </summary>
public class TutorialGuide : MonoBehaviour
{
	/// <summary>
	/// Does nothing for keys already read or keys without a mapped path. parentObject only hosts
	/// the waiting coroutine; when it is null, the guide is still placed, but StartContent is not
	/// called and the key stays unread.
	/// </summary>
	static public void ShowModal(MonoBehaviour parentObject, string keyName)
	{
		if (ClientPrefs.TutorialGuide.IsUnread(keyName))
		{
			string prefabPath = GetGuideMordalPath(keyName);
			if (!string.IsNullOrEmpty(prefabPath))
			{
				Transform subPanelRootTrans = GameObject.FindWithTag("SubPanelRoot").transform;
				GameObject guide = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(prefabPath);
				guide.transform.SetParent(subPanelRootTrans, false);

				if(parentObject != null)
				{
					parentObject.StartCoroutine(WaitTransition(guide, keyName));
				}
			}
		}
	}

	static private IEnumerator WaitTransition(GameObject guide, string keyName)
	{
		// Keeps yielding while TransitionManager reports a transition in progress.
		yield return new WaitWhile(()=> {
			bool isTransitioning = true;
				return SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning == isTransitioning;
		});

		// The guide may have been destroyed while waiting; in that case nothing is marked read, so
		// it is shown again next time.
		if (guide != null)
		{
			TutorialHelpContent content = guide.GetComponent<TutorialHelpContent>();
			if(content != null)
			{
				content.StartContent();
				// Marked read only after the content has started, so a prefab without
				// TutorialHelpContent leaves the key unread.
				ClientPrefs.TutorialGuide.SetRead(keyName);
			}
		}
	}

	// Key に対応するモーダルのプレファブパスを取得する
	static private string GetGuideMordalPath(string keyName)
	{
		switch(keyName)
		{
			case "TutorialGuideHome":			return "SamplePanels/Tutorial/Guide/HomeGuide";
			case "TutorialGuideParty":			return "SamplePanels/Tutorial/Guide/PartyGuide";
			case "TutorialGuideDeck":			return "SamplePanels/Tutorial/Guide/DeckGuide";
			case "TutorialGuideAbilityBoard":	return "SamplePanels/Tutorial/Guide/AbilityBoardGuide";
			case "TutorialGuideQuest":			return "SamplePanels/Tutorial/Guide/QuestGuide";
			case "TutorialGuideMulti":			return "SamplePanels/Tutorial/Guide/MultiGuide";
			case "TutorialGuideTrophy":			return "SamplePanels/Tutorial/Guide/TrophyGuide";
			case "TutorialGuideShop":			return "SamplePanels/Tutorial/Guide/ShopGuide";
			case "TutorialGuideFriend":			return "SamplePanels/Tutorial/Guide/FriendGuide";
			// Unknown keys give an empty path, which ShowModal treats as having no guide.
			default:							return string.Empty;
		}
	}
}
