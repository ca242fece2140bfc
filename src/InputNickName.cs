/*
 * Collects a nickname, rejects empty, over-long or NG-word input locally, then registers it with
 * the server and advances the tutorial on success. OnValueChanged strips newlines and tabs, trims
 * to LimitStringLength and toggles the apply button as the text changes. SaveText re-checks the
 * length and runs CheckNgWord, then either sends RegistUserName behind a loading overlay or shows
 * an NG popup and clears the field. The server callbacks hide the overlay and then either call
 * nextStep on the parent TutorialContent or reorder the tutorial control and trigger a transition.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputNickName : MonoBehaviour
{
    [SerializeField] int LimitStringLength;

    private const string titlePath = "Title";
    private const string windowPath = "Window";

    [SerializeField] InputField inputField;
    [SerializeField] Button applyButton;

    private ServerRequest serverRequest;
    private LoadingPanelController loadingPanelController;

    private string inputName;
    // 入力制御文字列
    private string[] exclusionWord = { "\n", "\t" };

    void Start()
    {
        loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();

        // The button stays disabled until OnValueChanged sees acceptable text.
        applyButton.interactable = false;

        //タイトルアニメーション
        transform.Find(titlePath).gameObject.GetComponent<Animation>().Play();

        //ウィンドウアニメーション
        transform.Find(windowPath).gameObject.GetComponent<Animation>().Play();
    }

    //確定ボタンを押した時処理
    public void SaveText()
    {
        bool isCheckCompleted = false;
        inputName = inputField.text;

        //入力文字の未入力と上限チェック
        if (0 >= inputName.Length || LimitStringLength < inputName.Length)
        {
            return;
        }

        isCheckCompleted = GetComponent<CheckNgWord>().DoCheck(inputName);

        //ローカルチェックokの場合
        if (isCheckCompleted)
        {
            // Disabling the button before the request keeps a second tap from sending another
            // registration while this one is pending.
            applyButton.interactable = false;

            loadingPanelController.EnableLoadingIconAndBackground();
            serverRequest.RegistUserName(inputField.text, DataContainer.Instance.userData.Uuid, SaveUserNameSucceeded, SaveUserNameFailed);
        }
        else
        {
            //NGポップ表示演出
            GameObject ngPopup = ResourceManager.Instance.GetPrefab("SamplePanels/Tutorial/NickName/NickNameNGPopup");
            ngPopup.transform.SetParent(transform.parent, false);

            inputField.text = string.Empty;
        }
    }

    /// <summary>
    /// 文字バリデーション
    /// </summary>
    /// <param name="stringname"></param>
    public void OnValueChanged(string stringname)
    {
        foreach (var exclusion in exclusionWord)
        {
            inputField.text = inputField.text.Replace(exclusion, string.Empty);
        }

        //入力を規定文字数以上できない条件
        if (LimitStringLength < inputField.text.Length)
        {
            inputField.text = inputField.text.Substring(0, LimitStringLength);
        }

        // The button is enabled only for lengths 1 to 10, counted after stripping and trimming, so
        // "ab\tc" becomes "abc" (3 characters) and enables it.
        if (0 < inputField.text.Length && 10 >= inputField.text.Length)
        {
            applyButton.interactable = true;
        }
        else
        {
            applyButton.interactable = false;
        }
    }

    private void SaveUserNameSucceeded()
    {
        loadingPanelController.DisableLoadingIconAndBackground(false);
        transform.parent.GetComponent<TutorialContent>().nextStep();
    }

    private void SaveUserNameFailed(string errorCode)
    {
        Debug.Log("InputNickName::SaveUserNameFailed() error code:" + errorCode);
        // ローディングを止めるためにチュートリアル上に移動
        GameObject.FindWithTag("TutorialControl").transform.SetAsFirstSibling();
        loadingPanelController.DisableLoadingIconAndBackground(false);
        serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
    }
}
