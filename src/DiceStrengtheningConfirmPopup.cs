/*
 * Confirms levelling up the selected die. LevelUpButtonAction checks coins locally, then chains
 * three server calls: strengthen, fetch the dice list, and fetch user data. Only after all three
 * succeed does it refresh the dice list and user display and show the level-up screen. Any failure
 * hides the loading panel and fires the ServerRequest object's TransitionButton. The die's id is
 * saved in Start so AfterStrengthenengTransition can find it again in the refreshed array.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;


public class DiceStrengtheningConfirmPopup : MonoBehaviour
{
    [SerializeField] private Button levelUpButton;
    [SerializeField] private GameObject levelUpScreen;
    [SerializeField] private Button afterStrengtheningBackButton;
    [SerializeField] private DispDiceDetail dispDiceDetail;
    [SerializeField] private TransitionButton noCoinTransition;
    [SerializeField] private TransitionButton noDiceTransition;
    [SerializeField] private TransitionButton shopTransition;

    private LoadingPanelController loadingPanelController;
    private DataContainer dataContainer;
    private ServerRequest serverRequest;
    //いじっているサイコロのID
    private int id;

    void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        // The level-up screen and its back button stay hidden until the request chain succeeds.
        levelUpScreen.SetActive(false);
        afterStrengtheningBackButton.gameObject.SetActive(false);
        // Records the id of the die selected when the popup starts, not its position.
        id = dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum].id;
    }


    public void CloseWindow()
    {
        GetComponent<TransitionButton>().DoTransition();
    }

    //サイコロショップへ飛ばす
    public void GoToDiceShop()
    {
        // ScrollTarget is shared data naming which shop section to show; both shop jumps use the
        // same shopTransition.
        dataContainer.shopData.ScrollTarget = eScrollTarget.Dice;
        shopTransition.DoTransition();
    }
    //コインショップへ飛ばす
    public void GoToCoinShop()
    {
        dataContainer.shopData.ScrollTarget = eScrollTarget.Coin;
        shopTransition.DoTransition();
    }

    /// <summary>
    /// Callback the level up button.
    /// </summary>
    public void LevelUpButtonAction()
    {

        // The coin check runs locally against upLevelCoin. If coins are short, the no-coin popup
        // opens and no request is sent.
        if (dataContainer.userData.Coin < dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum].upLevelCoin) {
            noCoinTransition.DoTransition();
        }else {
            loadingPanelController.EnableLoadingIconAndBackground();
            // Stops the detail view's coroutine before the request starts.
            dispDiceDetail.PublicStopCoroutine();
            serverRequest.PostStrengtheningDice(dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum].id, StrengtheningSucceeded, Failed);
        }
    }

    /// <summary>
    /// Response succeeded StrengtheningDice
    /// </summary>
    private void StrengtheningSucceeded()
    {
        // The next request is issued only from the previous one's success callback, so the three
        // calls always run in this order.
        serverRequest.GetDiceList(GetDiceListSucceeded,Failed);
        
    }

    /// <summary>
    /// Response succeeded get dice list when lv is up.
    /// </summary>
    private void GetDiceListSucceeded()
    {
        serverRequest.GetUserData(GetUserDataSucceeded, Failed);
    }

    /// <summary>
    /// Response succeeded get user data when lv is up.
    /// </summary>
    private void GetUserDataSucceeded()
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);

        // The dice list is rebound from the refetched data before the result screen appears.
        dataContainer.listWindowData.UpdateDiceListAction();

        GameObject.FindWithTag("UserParam").GetComponent<DispUserData>().DispUserDataRun();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/DiceStrengthening/DiceStrengthening_63_LevelUp", 1.0f, false);
        levelUpScreen.SetActive(true);
        afterStrengtheningBackButton.gameObject.SetActive(true);

    }

    /// <summary>
    /// Response failed.
    /// </summary>
    /// <param name="errorCode">Error code.</param>
    private void Failed(string errorCode)
    {
        Debug.Log("DiceStrengtheningConfirmPopup::Failed() errorCode:" + errorCode);
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }

    /// <summary>
    /// Close the level up screen and show the next state of the dice.
    /// </summary>
    public void AfterStrengthenengTransition()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/DiceStrengthening/DiceStrengthening_63_LevelUp");

        //サイコロのリストの順番が変わっている可能性があるので、
        //選択されているサイコロが強化する前と同じIDかどうか精査して表示する
        for (int i = 0; i < dataContainer.diceListData.userDices.Length; i++)
        {
            // The refetched array may be ordered differently, so the die is found again by id. If
            // it is not found, selectDiceListNum keeps its old value.
            if (id == dataContainer.diceListData.userDices[i].id)
            {
                dataContainer.diceListData.selectDiceListNum = i;
                break;
            }
        }

        UserDices myDice = dataContainer.diceListData.userDices[dataContainer.diceListData.selectDiceListNum];

        //サイコロのレベルが最大になったら閉じる
        if (ConstantValue.Party.diceLevelMaxNum <= myDice.level)
        {
            CloseWindow();
        }else {
            levelUpScreen.SetActive(false);
            afterStrengtheningBackButton.gameObject.SetActive(false);

            // lvParam is the dice count left after earlier levels used theirs. If
            // diceStrengtheningMaxNum were 5, level 3 with count 12 gives 12 - 10 = 2.
            int lvParam = myDice.count - (myDice.level - 1) * ConstantValue.Party.diceStrengtheningMaxNum;

            if (ConstantValue.Party.diceStrengtheningMaxNum > lvParam) {
                // In that example, 2 is below 5, so the not-enough-dice popup opens.
                noDiceTransition.DoTransition();
            } else {
                // With enough dice, the detail view is redrawn so another level-up can be
                // confirmed.
                dispDiceDetail.UpdateDiceDisplay(true);
            }
        }
    }

}
