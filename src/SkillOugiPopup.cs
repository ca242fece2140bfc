/*
 * Skill selection popup for the boss phase. Start finds BossPhase and BattleControl on the
 * BossPhase object, shows one button per skill of the next character and disables used ones. It
 * also reads whether confirmation is turned off in the options. A click stores the chosen skill,
 * plays its sound, then either executes at once or opens the confirmation popup. That popup reads
 * the getters and calls ExecuteSkillOugi.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillOugiPopup : MonoBehaviour {

	[SerializeField]
	private GameObject[] SkillOugiObj;

	[SerializeField]
	private Button[] SkillOugiButton;

	[SerializeField]
	private Text[] SkillOugiText;

	private TransitionButton transitionButton;
	private TransitionButton confirmPopupButton;
	private BossPhase bossPhase;
	private BattleControl battleControl;
		
	private bool isCanselConfirm;

	private BossPhase.eBossPhaseSkill selectSkill;

	// 開始時に1度だけ呼ばれます。
	void Start () {
		Debug.Log("SkillOugiPopup::Start() ");

		this.bossPhase = GameObject.Find("BossPhase").GetComponent<BossPhase>();
		this.battleControl = GameObject.Find("BossPhase").GetComponent<BattleControl>();
		this.transitionButton = this.GetComponent<TransitionButton>();
		this.confirmPopupButton = this.transform.Find ("TransitionConfirm").gameObject.GetComponent<TransitionButton>();

		this.selectSkill = BossPhase.eBossPhaseSkill.None;

		// If nextChara is not below PlayerMaxNum, the slots keep whatever state they had in the
		// scene.
		if (this.bossPhase.nextChara < ConstantValue.Quest.PlayerMaxNum) {
			for (int i = 0;i < ConstantValue.CharaState.SkillsNum;i++) {
				// Slots past the skills array, or holding a null skill, are hidden; the rest are
				// clickable only while skillUsed is false.
				if (this.battleControl.charaStatuses [this.bossPhase.nextChara].skills.Length > i) {
					this.SkillOugiObj [i].SetActive (true);
					if (this.battleControl.charaStatuses [this.bossPhase.nextChara].skills [i] != null) {
						this.SkillOugiText [i].text = this.battleControl.charaStatuses [this.bossPhase.nextChara].skills [i].name;
						if (this.battleControl.charaStatuses [this.bossPhase.nextChara].skillUsed [i] == false) {
							this.SkillOugiButton [i].interactable = true;
						} else {
							this.SkillOugiButton [i].interactable = false;
						}
					} else {
						this.SkillOugiObj [i].SetActive (false);
					}
				} else {
					this.SkillOugiObj [i].SetActive (false);
				}
			}
		}
			
		// True unless the SkillSetting option is ON; when ON, the confirmation popup is shown
		// first.
		this.isCanselConfirm = !(ConstantValue.Menu.Option.ON == SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SkillSetting);
	}

	public void OnClickSkillOugiButton(int argsButtonType) {

		// The button value is cast straight to the enum, and the getters use the enum value as the
		// skill index, so the two must agree.
		this.selectSkill = (BossPhase.eBossPhaseSkill)argsButtonType;
		switch (this.selectSkill) {
		case BossPhase.eBossPhaseSkill.Skill1:
		case BossPhase.eBossPhaseSkill.Skill2:
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_38_Skill_Touch", 1.0f);
				break;
		case BossPhase.eBossPhaseSkill.Ougi:
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_39_Mastery_Touch", 1.0f);
				break;
		}
		if (this.isCanselConfirm) {
			this.ExecuteSkillOugi ();
		} else {
			this.confirmPopupButton.DoTransition ();
		}
	}

	public void ExecuteSkillOugi() {
		Debug.Log("SkillOugiPopup::ExecuteSkillOugi() ");

		bossPhaseUserOperationControler.staticInstance.setSystemUserOperationPause(false, true);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_40_Mastery_Effect", 1.0f);
		this.bossPhase.OnSkillOugi (this.selectSkill);

		this.transitionButton.DoTransition();
	}
		
	public void OnClickBackButton() {
		Debug.Log("SkillOugiPopup::OnClickBackButton() ");
		this.transitionButton.DoTransition();
	}
		
	public string getDescriptionText()
	{
		return this.battleControl.charaStatuses[this.bossPhase.nextChara].skills[(int)this.selectSkill].description;
	}

	public string getSkillNameText()
	{
		return this.battleControl.charaStatuses[this.bossPhase.nextChara].skills[(int)this.selectSkill].name;
	}
}
