/*
 * Copies either a deck slot's character or the friend character into the shared dice list data,
 * then sends the UI to the dice change window. Both public methods rely on Start having already
 * cached the DataContainer singleton. SelectDeckDiceRun finds the slot from a text label and the
 * current deck index. SelectFriendDiceRun reads the single friend character. Each sets isFriend,
 * so the shared data records which of the two sources filled it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectDeckDice : MonoBehaviour
{
    ServerRequest serverRequest;
    private DataContainer dataContainer;
    private string userCharacterId;
    /// <summary>
    /// Label whose text holds the slot index within the selected deck; it must parse as an integer.
    /// </summary>
    [SerializeField] private Text deckBaseParam;
    /// <summary>
    /// Serialized transition whose mode and first three path entries are overwritten before every
    /// transition from this component.
    /// </summary>
    [SerializeField] private TransitionButton transitionButton;

    // Use this for initialization
    void Start()
    {
        Debug.Log("SelectDeckDice::Start()");
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    }
    
    public void SelectDeckDiceRun()
    {
        Debug.Log("SelectDeckDice::SelectDeckDiceRun()");
        // int.Parse throws on empty or non-numeric label text, and the parsed value then indexes
        // userDeckCharacters, so it must fall inside that array.
        dataContainer.deckData.selectDeckBaseNum = int.Parse(deckBaseParam.text);
        dataContainer.diceListData.equipmentDiceId = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].diceId;        //UserDecksで使用しているダイスIDを取得し格納
        dataContainer.diceListData.selectCharaId = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].userCharacterId;   //UserDecksで使用しているキャラIDを取得し格納
        dataContainer.diceListData.selectCharaJobId = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].jobId;       //UserDecksで使用しているJobIdを取得し格納
        dataContainer.diceListData.selectCharaBaseJobId = dataContainer.deckData.userDecks[dataContainer.deckData.SelectDeckNum].userDeckCharacters[dataContainer.deckData.selectDeckBaseNum].baseJobId;       //UserDecksで使用しているBaseJobIdを取得し格納

        Debug.Log("SelectDeckDice::SelectDeckDiceRun() equipmentDiceId:" + dataContainer.diceListData.equipmentDiceId + ", selectCharaId:" + dataContainer.diceListData.selectCharaId);

        dataContainer.diceListData.isFriend = false;        //フレンド確認フラグを下ろす

        // PathList must already hold at least three entries, because indexes 0 to 2 are assigned
        // rather than added.
        transitionButton.TransitionMode = TransitionMode.Transition;
        transitionButton.PathList[0] = "SamplePanels/Main/Footer";
        transitionButton.PathList[1] = "SamplePanels/Main/Header";
        transitionButton.PathList[2] = "SamplePanels/Main/Party/Window/ChangeDice";

        // Each case runs DoTransition on this GameObject's own TransitionButton, so the settings
        // above apply to it when the serialized reference is that same component.
        switch (dataContainer.deckData.deckType)
        {
            case eShowDeckType.single:
                this.GetComponent<TransitionButton>().DoTransition();       //ソロモードにて選択したダイスをシーンを変更して表示
                break;
            case eShowDeckType.party:
                this.GetComponent<TransitionButton>().DoTransition();       //パーティーモードにて選択したダイスをシーンを変更して表示
                break;
            case eShowDeckType.multiHost:
                // Only the multiplayer host path raises this flag, and it is set before the
                // transition runs.
                MultiPlayStandby.isPhaseShift = true;
                this.GetComponent<TransitionButton>().DoTransition();       //マルチモード（マスター）にて選択したダイスをシーンを変更して表示
                break;
            case eShowDeckType.multiMember:
                // Members keep the shared dice data written above but are not taken to the dice
                // window.
                break;                                                      //マルチモード（メンバー）では３面ダイス装備画面に行かせない。
            default:
                break;
        }
    }

    public void SelectFriendDiceRun()
    {
        Debug.Log("SelectDeckDice::SelectFriendDiceRun()");

        dataContainer.diceListData.isFriend = true;         //フレンド確認フラグを持ち上げる

        // Friend data uses userDiceId where deck slots use diceId for the same equipped dice.
        dataContainer.diceListData.equipmentDiceId = dataContainer.deckData.userFriendCharacter.userDiceId;     //当該のフレンドを使用しているユーザ使用ダイスIDを取得して格納
        dataContainer.diceListData.selectCharaId = dataContainer.deckData.userFriendCharacter.userCharacterId;  //当該のフレンドを使用しているユーザ使用キャラクターIDを取得して格納
        dataContainer.diceListData.selectCharaJobId = dataContainer.deckData.userFriendCharacter.jobId;         //UserFriendで使用しているのJobIdを取得し格納
        dataContainer.diceListData.selectCharaBaseJobId = dataContainer.deckData.userFriendCharacter.baseJobId; //UserFriendで使用しているBaseJobIdを取得し格納

        Debug.Log("SelectDeckDice::SelectDeckDiceRun() equipmentDiceId:" + dataContainer.diceListData.equipmentDiceId + ", selectCharaId:" + dataContainer.diceListData.selectCharaId);

        transitionButton.TransitionMode = TransitionMode.Transition;
        transitionButton.PathList[0] = "SamplePanels/Main/Footer";
        transitionButton.PathList[1] = "SamplePanels/Main/Header";
        transitionButton.PathList[2] = "SamplePanels/Main/Party/Window/ChangeDice";

        // Unlike the deck path, the friend path transitions without checking deckType.
        this.GetComponent<TransitionButton>().DoTransition();             //当該のフレンドを使用しているユーザの使用ダイスを表示
    }
    
}
