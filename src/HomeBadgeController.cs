/*
 * Turns the server's badge counts into home screen badges. Presents show their count;
 * achievements, friends and gacha show an exclamation mark; the shop shows "NEW". Any value of
 * zero or less hides its badge.
 */
using UnityEngine;
using UnityEngine.UI;
public class HomeBadgeController : MonoBehaviour {
	[SerializeField]
	private Badge presentBadge;
	[SerializeField]
	private Badge achievementBadge;
	[SerializeField]
	private Badge friendBadge;
	[SerializeField]
	private Badge gachaBadge;
	[SerializeField]
	private Badge shopBadge;

	public void DispBadge(BadgeData badgeData) {
		Debug.Log("HomeBadgeController::DispBadge");
		if(badgeData.userBadges.unreceivedPresentCount > 0) {
			// The count is concatenated with "" to make its text, so 3 becomes "3".
			presentBadge.SetBadgeString(badgeData.userBadges.unreceivedPresentCount + "");
		} else {
			presentBadge.HideBadge();
		}

		if(badgeData.userBadges.newAchievementCount > 0) {
			achievementBadge.SetExclamationMark();
		} else {
			achievementBadge.HideBadge();
		}

		if(badgeData.userBadges.newFriendCount > 0) {
			friendBadge.SetExclamationMark();
		} else {
			friendBadge.HideBadge();
		}

		if(badgeData.userBadges.newGachaEventFlag > 0) {
			gachaBadge.SetExclamationMark();
		} else {
			gachaBadge.HideBadge();
		}

		if(badgeData.userBadges.newShopDiceFlag > 0) {
			shopBadge.SetBadgeString("NEW");
		} else {
			shopBadge.HideBadge();
		}
	}
}
