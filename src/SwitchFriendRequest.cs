/// <summary>
/// Chooses where the result screen's friend-request button leads and then fires the transition.
/// Single quests pick one of two inspector-set path lists from the helper's friendRequestable
/// value. Multi quests with no members in the result go back to the multi quest screen, or, for the
/// host, to a path worked out by ShiftQuestTopTransition. Any members lead to the multi friend
/// request window. Start must run first, because it fetches DataContainer and replaces the
/// serialized button.
/// </summary>
public class SwitchFriendRequest : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private ShiftQuestTopTransition shiftQuestTopTransition;

    [UnityEngine.SerializeField]
    private TransitionButton transitionButton;
    
    private DataContainer dataContainer;

    private Header header;

    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<string> friendRequestPath;
    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<string> friendConfirmPath;

    private void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        // This replaces any button assigned in the inspector, so after Start the field is the
        // TransitionButton on this object.
        transitionButton = this.GetComponent<TransitionButton>();
    }

    // クエストの種類に応じてフレンドリクエストの遷移先を決めて遷移する。
    public void SwitchFriendRequestPath()
    {
        // Starting from an empty list lets the friend-request branch append to it, and the default
        // case transitions with no paths.
        transitionButton.PathList = new System.Collections.Generic.List<string>();
        switch (dataContainer.questData.questType)
        {
            case eQuestType.single:

                // Only exactly 1 selects the request path; 0 or any other value shows the confirm
                // path.
                if (dataContainer.resultData.helperInfo.friendRequestable == 1)
                {
                    transitionButton.PathList = this.friendRequestPath;
                }
                else
                {
                    transitionButton.PathList = this.friendConfirmPath;
                }
                break;
            case eQuestType.multi:
                if (dataContainer.resultData.membersInfo.Length == 0)
                {
                    if (false == dataContainer.questData.isHost)
                    {
                        // マルチクエストページ
                        this.transitionButton.PathList = new System.Collections.Generic.List<string>();
                        this.transitionButton.PathList.Add("SamplePanels/Main/Header");
                        this.transitionButton.PathList.Add("SamplePanels/Main/Footer");
                        this.transitionButton.PathList.Add("SamplePanels/Main/Quest/MultiQuest/Window/MultiQuest");  // EventQuestだがこっち
                    }
                    else
                    {
                        // this.SetShiftPath()１回で済むのでそちらへ遷移
                        this.transitionButton.PathList = new System.Collections.Generic.List<string>();
                        this.transitionButton.PathList.Add("SamplePanels/Main/Header");
                        this.transitionButton.PathList.Add("SamplePanels/Main/Footer");
                        // The empty third entry is a placeholder that SetShiftPath overwrites at
                        // index 2 through its own serialized transitionButton. That field must
                        // reference this same button, or the empty string stays in the list.
                        this.transitionButton.PathList.Add(string.Empty);
                        // For a multi quest, SetShiftPath runs the multi walk, or it picks the
                        // event screen when questData.isEvent is set.
                        this.shiftQuestTopTransition.SetShiftPath();
                    }

                    // ヘッダー遷移ボタンを有効に戻す。
                    this.header = UnityEngine.GameObject.FindWithTag("Header").GetComponent<Header>();
                    this.header.SetButtonBlocker(false);
                }
                else
                {
                    // 遷移先フレンドリクエスト
                    this.transitionButton.PathList.Add("SamplePanels/Main/Header");
                    this.transitionButton.PathList.Add("SamplePanels/Main/Quest/Window/Dungeon/MultiFriendRequest");  // EventQuestだがこっち
                }
                break;
            default:
                UnityEngine.Debug.LogError("SwitchFriendRequest::SwitchFriendRequestPath() QuestType:" + dataContainer.questData.questType);
                break;
        }

        // Runs for every case, including the logged default, where the list is still empty.
        transitionButton.DoTransition();
    }
}
