/// <summary>
/// Decides where the friend-request window's button leads after a quest and fires the transition.
/// Single quests go through ShiftQuestTopTransition.SetShiftPath. Multi quests go to the multi
/// friend request window when any request button was used, and otherwise back to the quest screens,
/// with the host's target filled in by SetShiftPath. Both lookups happen in Start, which must have
/// run before the method is called.
/// </summary>
public class SwitchFriendRequestWindow : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField]
    private ShiftQuestTopTransition shiftQuestTopTransition;
    private DataContainer dataContainer;

    private TransitionButton transitionButton;

    private Header header;

    private void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        transitionButton = this.GetComponent<TransitionButton>();
    }

    // クエストの種類に応じてフレンドリクエストの遷移先を決めて遷移する。
    public void SwitchFriendRequestPathAndTransition()
    {
        switch (dataContainer.questData.questType)
        {
            case eQuestType.single:
                // No fresh list is built here: SetShiftPath writes index 2 of its own button's
                // existing PathList, so that list must already have three or more entries. This
                // object's button then transitions with whatever list it holds.
                shiftQuestTopTransition.SetShiftPath();

                // ヘッダー遷移ボタンを有効に戻す。
                this.header = UnityEngine.GameObject.FindWithTag("Header").GetComponent<Header>();
                this.header.SetButtonBlocker(false);

                break;
            case eQuestType.multi:
                // リクエストを1つでも送ったか判定。
                bool isSendRequest = false;
                // Scans the whole array and sets the flag on any true entry; an empty array leaves
                // it false. Example: [false, true, false] gives true.
                for (int cnt = 0; cnt < dataContainer.resultData.isSendRequestButton.Length; ++cnt)
                {
                    if (true == dataContainer.resultData.isSendRequestButton[cnt])
                    {
                        isSendRequest = true;
                    }
                }

                // 1つでも送っていれば
                if (true == isSendRequest)
                {
                    // 遷移先フレンドリクエスト
                    this.transitionButton.PathList = new System.Collections.Generic.List<string>();
                    // A sent request leads to the two-entry header and friend request path, and
                    // the header blocker is not released on this branch.
                    this.transitionButton.PathList.Add("SamplePanels/Main/Header");
                    this.transitionButton.PathList.Add("SamplePanels/Main/Quest/Window/Dungeon/MultiFriendRequest");  // EventQuestだがこっち
                }
                else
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
                        // Placeholder at index 2 for SetShiftPath, which fills it only if
                        // shiftQuestTopTransition's serialized button is this object's
                        // TransitionButton.
                        this.transitionButton.PathList.Add(string.Empty);
                        this.shiftQuestTopTransition.SetShiftPath();
                    }

                    // ヘッダー遷移ボタンを有効に戻す。
                    this.header = UnityEngine.GameObject.FindWithTag("Header").GetComponent<Header>();
                    this.header.SetButtonBlocker(false);
                }
                break;
            default:
                UnityEngine.Debug.LogError("SwitchFriendRequestWindow::SwitchFriendRequestPathAndTransition() questType range of error");
                break;
        }

        // Fires for every case; in the default case the button keeps its previous PathList.
        this.transitionButton.DoTransition();
    }
}
