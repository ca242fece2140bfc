/*
 * Sets up the event difficulty picker. Start finds the selected event by id in the single or multi
 * list, copies its stages and configures one button per stage; buttons with no stage are hidden.
 * Each button shows the stage name and colour, a clear or play limit with its remaining count, the
 * costs and a cleared mark. A coroutine refreshes the remaining event time every ten seconds, and
 * the resume action registered with the AppPauseManager restarts it. A click stores the chosen
 * stage in the shared quest data, checks the user's resources and points the TransitionButton at a
 * shortage popup or the next screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class EventDifficultySelect : MonoBehaviour
{
    [SerializeField] private GameObject[] difficultyButton;
    [SerializeField] private GameObject[] clearImage;
    [SerializeField] private Text[] difficultyName;
    [SerializeField] private Text[] limitCount;
    [SerializeField] private Text[] consumablesParam;
    [SerializeField] private GameObject[] limitBackground;
    [SerializeField] private GameObject[] limitPlayBackground;
    [SerializeField] private GameObject[] disableImage;
    [SerializeField] private TransitionButton transitionButton;
    [SerializeField] private Text endTimeParam;
    [SerializeField] private Text eventName;

    EventStage[] eventStages;
    int[] stageIds;
    /// <summary>
    /// One flag per button, all false when created; SetDifficultyButtonParam sets a flag only for
    /// indexes that have a stage, and Start hides every button whose flag is still false.
    /// </summary>
    bool[] isSelectableFlag;
    DataContainer dataContainer;
    EventList eventList;
    AppPauseManager appPauseManager;
    int limitDay;
    int limitHour;
    int limitMinutes;
    Coroutine countDownCoroutine;

    [NonSerialized]
    public int lackConditionId;

    private void Start()
    {
        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
        appPauseManager = GameObject.FindWithTag("GameController").GetComponent<AppPauseManager>();
        appPauseManager.AddAction(SuspendAction, ePauseActionType.suspend);
        appPauseManager.AddAction(ResumeAction, ePauseActionType.resume);
        isSelectableFlag = new bool[difficultyButton.Length];
        lackConditionId = 0;
        eventName.text = dataContainer.questData.selectDungeonName;

        if (dataContainer.questData.questType == eQuestType.single)
        {
            // Only an entry whose eventQuestId equals the selected id is used; if several match,
            // the last one wins, and if none matches, eventList and eventStages stay null. Stage j
            // drives element j of every serialized array, so those arrays need at least as many
            // entries as the event has stages.
            for (int i = 0; i < dataContainer.eventQuestListData.singleEventQuestList.Length; ++i)
            {
                if (dataContainer.eventQuestListData.selectEventQuestId == dataContainer.eventQuestListData.singleEventQuestList[i].eventQuestId)
                {
                    eventList = dataContainer.eventQuestListData.singleEventQuestList[i];
                    eventStages = new EventStage[eventList.stages.Length];

                    for (int j = 0; j < eventStages.Length; ++j)
                    {
                        eventStages[j] = eventList.stages[j];
                        SetDifficultyButtonParam(j);
                    }
                }
            }
        }
        else
        {
            for (int k = 0; k < dataContainer.eventQuestListData.multiEventQuestList.Length; ++k)
            {
                if (dataContainer.eventQuestListData.selectEventQuestId == dataContainer.eventQuestListData.multiEventQuestList[k].eventQuestId)
                {
                    eventList = dataContainer.eventQuestListData.multiEventQuestList[k];
                    eventStages = new EventStage[eventList.stages.Length];

                    for (int j = 0; j < eventStages.Length; ++j)
                    {
                        eventStages[j] = eventList.stages[j];
                        SetDifficultyButtonParam(j);
                    }
                }
            }
        }

        for (int l = 0; l < difficultyButton.Length; ++l)
        {
            if (!isSelectableFlag[l])
            {
                difficultyButton[l].SetActive(false);
            }
        }

        // Kept so ResumeAction can stop this run before it starts a new one.
        countDownCoroutine = StartCoroutine(EventCountDownAndDisp());
    }

    private IEnumerator EventCountDownAndDisp()
    {
        bool isLimit = true;
        while (true)
        {
            if (isLimit)
            {
                DateTime nowDate = DateTime.Now;
                // A negative difference means the end time is still ahead.
                if (0 > nowDate.Subtract(eventList.eventEndDateTime).TotalSeconds)
                {
                    // The TimeSpan parts are negative while time remains, so each is flipped.
                    // Example: 1 day 5 hours 20 minutes left gives Days -1, shown as "残り1日" in
                    // whole days only; 3 hours 7 minutes left gives 0 days and "残り03:07".
                    limitDay = nowDate.Subtract(eventList.eventEndDateTime).Days * -1;
                    limitHour = nowDate.Subtract(eventList.eventEndDateTime).Hours * -1;
                    limitMinutes = nowDate.Subtract(eventList.eventEndDateTime).Minutes * -1;
                    if (0 < limitDay)
                    {
                        endTimeParam.text = "残り" + limitDay + "日";
                        yield return new WaitForSeconds(10);
                    }
                    else
                    {
                        endTimeParam.text = "残り" + string.Format("{0:D2}", limitHour) + ":" + string.Format("{0:D2}", limitMinutes);
                        yield return new WaitForSeconds(10);
                    }
                }
                else
                {
                    // Once the end time has passed, the label switches to "終了" and the coroutine
                    // ends, so the label is not refreshed again until the coroutine is restarted.
                    isLimit = false;
                    endTimeParam.text = "終了";
                    yield break;
                }
            }
            else
            {
                yield break;
            }

        }

    }

    /// <summary>
    /// Configures button listNum from its stage. A positive clear count makes the stage
    /// clear-limited and shows clearableCount. Failing that, a positive challenge count makes it
    /// play-limited and shows challengeableCount. In both cases a remaining count of zero or less
    /// shows the disable image and blocks the button. A stage with neither limit is always enabled,
    /// with an empty count.
    /// </summary>
    private void SetDifficultyButtonParam(int listNum)
    {
        difficultyName[listNum].text = eventStages[listNum].name;
        Color tmpCol = new Color();
        ColorUtility.TryParseHtmlString(eventStages[listNum].nameColor, out tmpCol);
        difficultyName[listNum].color = tmpCol;
        isSelectableFlag[listNum] = true;

        if (dataContainer.questData.questType == eQuestType.single)
        {
            if (0 < eventStages[listNum].singleClearCount)
            {
                limitBackground[listNum].SetActive(true);
                limitPlayBackground[listNum].SetActive(false);
                limitCount[listNum].text = eventStages[listNum].clearableCount.ToString();

                if (0 >= eventStages[listNum].clearableCount)
                {
                    disableImage[listNum].SetActive(true);
                    difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = false;
                }
                else
                {
                    disableImage[listNum].SetActive(false);
                    difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = true;
                }
            }
            else if (0 < eventStages[listNum].singleChallengeCount)
            {
                limitPlayBackground[listNum].SetActive(true);
                limitBackground[listNum].SetActive(false);
                limitCount[listNum].text = eventStages[listNum].challengeableCount.ToString();

                if (0 >= eventStages[listNum].challengeableCount)
                {
                    disableImage[listNum].SetActive(true);
                    difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = false;
                }
                else
                {
                    disableImage[listNum].SetActive(false);
                    difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = true;
                }
            }
            else
            {
                difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = true;
                disableImage[listNum].SetActive(false);

                limitBackground[listNum].SetActive(false);
                limitPlayBackground[listNum].SetActive(false);
                limitCount[listNum].text = string.Empty;
            }

            // Every difficulty button gets the event's same image2 sprite, not an image for each
            // stage.
            difficultyButton[listNum].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(eventList.image2);

            // Costs are appended with += to whatever the label already holds, only when nonzero
            // and each with a leading space. Example: stamina 10, coin 0 and stone 5 append "
            // スタミナ:10 解放石:5".
            if (eventStages[listNum].stamina != 0)
            {
                consumablesParam[listNum].text += " スタミナ:" + eventStages[listNum].stamina;
            }

            if (eventStages[listNum].singleConsumeCoin != 0)
            {
                consumablesParam[listNum].text += " コイン:" + eventStages[listNum].singleConsumeCoin;
            }

            if (eventStages[listNum].singleConsumeAbilityStone != 0)
            {
                consumablesParam[listNum].text += " 解放石:" + eventStages[listNum].singleConsumeAbilityStone;
            }

            // Only a cleardFlag of exactly 1 shows the cleared mark; any other value hides it.
            if (eventStages[listNum].cleardFlag == 1)
            {
                clearImage[listNum].SetActive(true);
            }
            else
            {
                clearImage[listNum].SetActive(false);
            }
        }
        else
        {
            // Same layout as the single branch, but driven by the multi clear and challenge
            // counts; the remaining counts shown still come from clearableCount and
            // challengeableCount.
            if (0 < eventStages[listNum].multiClearCount)
            {
                // Unlike the single branch, this does not hide limitPlayBackground and uses Button
                // rather than DrataniaButton.
                limitBackground[listNum].SetActive(true);
                limitCount[listNum].text = eventStages[listNum].clearableCount.ToString();
                if (0 >= eventStages[listNum].clearableCount)
                {
                    disableImage[listNum].SetActive(true);
                    difficultyButton[listNum].GetComponent<Button>().interactable = false;
                }
                else
                {
                    disableImage[listNum].SetActive(false);
                    difficultyButton[listNum].GetComponent<Button>().interactable = true;
                }
            }
            else if (0 < eventStages[listNum].multiChallengeCount)
            {
                limitPlayBackground[listNum].SetActive(true);
                limitBackground[listNum].SetActive(false);
                limitCount[listNum].text = eventStages[listNum].challengeableCount.ToString();

                if (0 >= eventStages[listNum].challengeableCount)
                {
                    disableImage[listNum].SetActive(true);
                    difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = false;
                }
                else
                {
                    disableImage[listNum].SetActive(false);
                    difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = true;
                }
            }
            else 
            {
                difficultyButton[listNum].GetComponent<DrataniaButton>().interactable = true;
                disableImage[listNum].SetActive(false);

                limitBackground[listNum].SetActive(false);
                limitPlayBackground[listNum].SetActive(false);
                limitCount[listNum].text = string.Empty;
            }

            difficultyButton[listNum].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(eventList.image2);

            // Multi costs come from multiStamina, multiConsumeCoin and multiConsumeAbilityStone
            // and are appended in the same format as the single costs.
            if (eventStages[listNum].multiStamina != 0)
            {
                consumablesParam[listNum].text += " スタミナ:" + eventStages[listNum].multiStamina;
            }

            if (eventStages[listNum].multiConsumeCoin != 0)
            {
                consumablesParam[listNum].text += " コイン:" + eventStages[listNum].multiConsumeCoin;
            }

            if (eventStages[listNum].multiConsumeAbilityStone != 0)
            {
                consumablesParam[listNum].text += " 解放石:" + eventStages[listNum].multiConsumeAbilityStone;
            }

            if (eventStages[listNum].cleardFlag == 1)
            {
                clearImage[listNum].SetActive(true);
            }
            else
            {
                clearImage[listNum].SetActive(false);
            }
        }
    }

    /// <summary>
    /// difficultyNum is the button index, so it must fall within the stage array.
    /// </summary>
    public void OnClickDifficultyButton(int difficultyNum)
    {
        bool isSuccessSatisfyConditionCheck = false;
        // Stored before the checks, so the chosen stage is recorded even when a shortage popup
        // opens.
        dataContainer.questData.stageId = eventStages[difficultyNum].id;
        dataContainer.questData.selectStageName = eventStages[difficultyNum].name;

        if (dataContainer.questData.questType == eQuestType.single)
        {
            // Stamina is checked first, then coin, then ability stone, and only the first shortage
            // is recorded. A check passes when the user has at least the cost, so stamina 10
            // against a cost of 10 passes.
            if (dataContainer.userData.Stamina >= eventStages[difficultyNum].stamina)
            {
                if (dataContainer.userData.Coin >= eventStages[difficultyNum].singleConsumeCoin)
                {
                    if (dataContainer.userData.AbilityStone >= eventStages[difficultyNum].singleConsumeAbilityStone)
                    {
                        isSuccessSatisfyConditionCheck = true;
                    }
                    else
                    {
                        lackConditionId = 3; //解放石の可能枚数不足
                    }
                }
                else
                {
                    lackConditionId = 2; //コイン枚数不足
                }
            }
            else
            {
                lackConditionId = 1; //スタミナ不足
            }

            if (!isSuccessSatisfyConditionCheck)
            {
                // A stamina shortage opens the recovery confirmation popup; a coin or stone
                // shortage opens the general lack-condition popup.
                transitionButton.TransitionMode = TransitionMode.OpenPopup;

                if (lackConditionId == 1)
                {
                    transitionButton.Path = "SamplePanels/Main/Quest/Popup/RecoveryStaminaConfirmPopup";
                }
                else
                {
                    transitionButton.Path = "SamplePanels/Main/Quest/Popup/LackConditionPopup";
                }
            }
            else
            {
                transitionButton.TransitionMode = TransitionMode.Transition;
                // PathList needs at least three entries; for single play the third is the helper
                // selection window.
                transitionButton.PathList[0] = "SamplePanels/Main/Footer";
                transitionButton.PathList[1] = "SamplePanels/Main/Header";
                transitionButton.PathList[2] = "SamplePanels/Main/Quest/NormalQuest/Window/HelperSelect";
            }
        }
        else
        {
            // Same checks as the single branch, but against the multi costs; on success the route
            // leads to the multiplayer standby window instead of helper selection.
            if (dataContainer.userData.Stamina >= eventStages[difficultyNum].multiStamina)
            {
                if (dataContainer.userData.Coin >= eventStages[difficultyNum].multiConsumeCoin)
                {
                    if (dataContainer.userData.AbilityStone >= eventStages[difficultyNum].multiConsumeAbilityStone)
                    {
                        isSuccessSatisfyConditionCheck = true;
                    }
                    else
                    {
                        lackConditionId = 3; //解放石の可能枚数不足
                    }
                }
                else
                {
                    lackConditionId = 2; //コイン枚数不足
                }
            }
            else
            {
                lackConditionId = 1; //スタミナ不足
            }

            if (!isSuccessSatisfyConditionCheck)
            {
                transitionButton.TransitionMode = TransitionMode.OpenPopup;

                if (lackConditionId == 1)
                {
                    transitionButton.Path = "SamplePanels/Main/Quest/Popup/RecoveryStaminaConfirmPopup";
                }
                else
                {
                    transitionButton.Path = "SamplePanels/Main/Quest/Popup/LackConditionPopup";
                }
            }
            else
            {
                transitionButton.TransitionMode = TransitionMode.Transition;
                transitionButton.PathList[0] = "SamplePanels/Main/Footer";
                transitionButton.PathList[1] = "SamplePanels/Main/Header";
                transitionButton.PathList[2] = "SamplePanels/Main/Quest/NormalQuest/Window/MultiPlayStandby";
            }
        }
        // Fires the transition with the mode and paths set above.
        transitionButton.DoTransition();
    }

    private void SuspendAction()
    {
    }

    /// <summary>
    /// Restarts the countdown so the remaining time is recomputed as soon as the app resumes, not
    /// after the pending ten-second wait. Stopping the old run first keeps one loop writing to the
    /// label.
    /// </summary>
    private void ResumeAction()
    {
        if (countDownCoroutine != null)
        {
            StopCoroutine(countDownCoroutine);
        }
        countDownCoroutine = StartCoroutine(EventCountDownAndDisp());
    }

    private void OnDestroy()
    {
        // Removes the two method groups registered in Start, so the manager stops calling into
        // this destroyed object.
        appPauseManager.RemoveAction(SuspendAction, ePauseActionType.suspend);
        appPauseManager.RemoveAction(ResumeAction, ePauseActionType.resume);
    }
}
