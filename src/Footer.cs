/*
 * Bottom navigation bar: each click handler logs and runs the TransitionButton assigned in the
 * inspector, and an overlay object can be toggled to block the bar's input. Start finds the six
 * badge components by child path and hides all of them except the quest badge, which shows "NEW"
 * when the shared badge data records it. setNewQuestBadge updates both that badge and the shared
 * record, so a footer created later restores the same state in its Start.
 */
using UnityEngine;

public class Footer : MonoBehaviour {
	[SerializeField]
	private GameObject FooterButtonBlocker;
	[SerializeField]
    private TransitionButton HomeButton;
	[SerializeField]
	private TransitionButton QuestButton;
	[SerializeField]
	private TransitionButton PartyButton;
	[SerializeField]
	private TransitionButton MateButton;
	[SerializeField]
	private TransitionButton GachaButton;
	[SerializeField]
	private TransitionButton BattleButton;
	private PhotonController photonController;
    private Badge homeBadge;
    private Badge questBadge;
    private Badge partyBadge;
    private Badge mateBadge;
    private Badge gachaBadge;
    private Badge battleBadge;
	// Use this for initialization
	void Start () {
        Debug.Log("Footer::Start()");

		// Needs an object tagged PhotonController in the scene; the Transform.Find paths below
		// must match the prefab hierarchy, or the lookup ends in a null reference.
		photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();

        homeBadge = transform.Find("Horizontal/FootHome/Badge").GetComponent<Badge>();
        questBadge = transform.Find("Horizontal/FootQuest/Badge").GetComponent<Badge>();
        partyBadge = transform.Find("Horizontal/FootParty/Badge").GetComponent<Badge>();
        mateBadge = transform.Find("Horizontal/FootMate/Badge").GetComponent<Badge>();
        gachaBadge = transform.Find("Horizontal/FootGacha/Badge").GetComponent<Badge>();
        battleBadge = this.transform.Find("Horizontal/FootBattle/Badge").GetComponent<Badge>();

        homeBadge.HideBadge();
        partyBadge.HideBadge();
        mateBadge.HideBadge();
        gachaBadge.HideBadge();
        battleBadge.HideBadge();

        // The quest badge state is read from DataContainer rather than kept here, so it outlives
        // this footer instance.
        if (SingletonMonoBehaviour<DataContainer>.Instance.badgeData.recordQuestBadgeState)
        {
            questBadge.SetBadgeString("NEW");
        }
        else
        {
            questBadge.HideBadge();
        }
		
		// The blocker is always cleared at start, so the bar begins usable even if the prefab left
		// the overlay active.
		SetButtonBlocker(false);
	}

	public void SetButtonBlocker(bool bSet)
	{
        Debug.Log("Footer::SetButtonBlocker()");

        FooterButtonBlocker.SetActive(bSet);
	}
	
	public void OnClickHomeButton() {
        Debug.Log("Footer::OnClickHomeButton()");

        if (photonController.IsConnect) {
        }
         
        HomeButton.DoTransition();
	}
	
	public void OnClickQuestButton() {
        Debug.Log("Footer::OnClickQuestButton()");

        if (photonController.IsConnect) {
        }
       	QuestButton.DoTransition();
	}
	
	public void OnClickPartyButton() {
        Debug.Log("Footer::OnClickPartyButton()");

        if (photonController.IsConnect) {
        }

		PartyButton.DoTransition();
	}
	
	public void OnClickMateButton() {
        Debug.Log("Footer::OnClickMateButton()");

        if (photonController.IsConnect) {
        }
       	MateButton.DoTransition();
	}
	
	public void OnClickGachaButton() 
	{
        Debug.Log("Footer::OnClickGachaButton()");

        if (photonController.IsConnect) {
        }
		GachaButton.DoTransition();
	}
	
	public void OnClickBattleButton() {
        Debug.Log("Footer::OnClickBattleButton()");

        if (photonController.IsConnect) {
        }
        BattleButton.DoTransition();
	}

    public void setNewQuestBadge(int flg)
    {
        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        // Any positive flg shows the badge and any zero or negative value hides it: 1 gives "NEW",
        // 0 hides it, and the shared flag is set to match either way.
        if (flg > 0)
        {
            questBadge.SetBadgeString("NEW");
            dataContainer.badgeData.recordQuestBadgeState = true;
        }
        else
        {
            questBadge.HideBadge();
            dataContainer.badgeData.recordQuestBadgeState = false;
        }
    }
}
