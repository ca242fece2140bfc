/*
 * Lifts the header's button blocker and leaves the current window. Single quests go to the quest
 * top; multi quests close this object's dungeon popup, and any other quest type only lifts the
 * blocker. Start must find an object tagged Header first.
 */
using UnityEngine;

public class HideButtonBlocker : MonoBehaviour
{
    [SerializeField] private ShiftQuestTopTransition shiftQuestTopTransition;// 遷移パスのセット
    [SerializeField] private TransitionButton transitionButton;            // トップ画面への遷移ボタン
    private Header header;  // 切り替え非表示するヘッダー

    private void Start()
    {
        header = GameObject.FindWithTag("Header").GetComponent<Header>();
    }

    public void HideButtonBlockerAndTransition()
    {
        //　ヘッダーの選択不可を解除
        header.SetButtonBlocker(false);

        DataContainer dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        // クエスト種別に応じて遷移
        switch (dataContainer.questData.questType)
        {
            case eQuestType.single:
                // Sets the transition paths before the button runs.
                shiftQuestTopTransition.SetShiftPath();
                transitionButton.DoTransition();
                break;

            case eQuestType.multi:
                transitionButton.TransitionMode = TransitionMode.ClosePopup;
                // The popup path is built from this object's name, so the object must be named as
                // it appears under the dungeon window.
                transitionButton.Path = "SamplePanels/Main/Quest/Window/Dungeon/" + this.gameObject.name;
                transitionButton.DoTransition();
                break;
        }
    }
}
