/*
 * Drives the gacha step of the tutorial using the first three characters in the user's list by id.
 * Start waits for a UID, then a chain of server callbacks fetches user data, the character list,
 * and the details of those three characters one at a time. Once all three are stored,
 * SetCharacterData writes them into DataContainer's gacha data and the attached TutorialContent is
 * advanced. Two coroutines then watch the gacha panels: one routes the back button to a dummy
 * panel, and the other advances the tutorial again on leaving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class TutorialGacha : MonoBehaviour 
{
	private const string			gachaAnimPath				= "AlignmentPanel/BackButton";
	private const string			gachaAnimationPrefab		= "SamplePanels/Main/Gacha/Window/GachaCharaList";
	private const string			gachaAnimTransitionPath		= "SamplePanels/Main/Gacha/Window/Gacha";
	private const string			gachaCharaList				= "PanelRoot/GachaBookSelect/GachaPerformance/GachaCharaList";

	private const string			gachCharacterDisp			= "PanelRoot/GachCharacterDisp";
	private const string			gachaBookSelect				= "PanelRoot/GachaBookSelect";
	private const int				animRepertNum				= 1;//アニメのループ回数
	private const string			waitChara					= "AlignmentPanel/CharaList/Index:5/Character:2";			//ベッキー待機
	private const float				transitionTime				= 3.0F;		//秒
	private GameObject				mainCanvas;					//ガチャカード引くボタンのキャンバス
	private TransitionButton		gachaBackPath;				//ガチャ画面から戻るボタン
	private ServerRequest			serverRequest;
	private LoadingPanelController	loadingPanelController;
	/// <summary>
	/// Count of character details stored so far, 0 to 3; GetInitialCharaData waits on it before
	/// sending the next request.
	/// </summary>
	private int						getCharaNum;
	/// <summary>
	/// Three slots, filled in request order by SuccessGetCharaDetail.
	/// </summary>
	private UserCharacter[]			userCharacter;			//ガチャキャラ格納データ保持
	
	private IEnumerator Start () 
	{
		mainCanvas = GameObject.FindWithTag("MainCanvas");
		serverRequest = ((ServerConnectionManager)SingletonMonoBehaviour<ServerConnectionManager>.Instance).GetComponent<ServerRequest>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		userCharacter = new UserCharacter[3];
		
		// The loading overlay stays up until all three details arrive or a request fails.
		loadingPanelController.EnableLoadingIconAndBackground();
		// Polls every frame while the UID is empty, with no timeout.
		while(string.Empty == SingletonMonoBehaviour<DataContainer>.Instance.userData.Uid)
		{
			yield return null;	//UIDが取得できるまで待機
		}
		
		serverRequest.GetUserData(SuccessGetUserData, FailedConnection);
	}
	
	private void SuccessGetUserData()
	{
		Debug.Log("TutorialGacha::SuccessGetUserData() ");
		serverRequest.GetCharaList(SuccessGetCharaList, FailedConnection);
	}
	
	private void SuccessGetCharaList()
	{
		Debug.Log("TutorialGacha::SuccessGetCharaList() ");
		// Sorted in place by ascending id, so indexes 0 to 2 used below are the three lowest ids.
		Array.Sort(SingletonMonoBehaviour<DataContainer>.Instance.charaListData.userCharacters, CompareCharaDataByID);
		StartCoroutine(GetInitialCharaData());
	}
	
	private static int CompareCharaDataByID(UserCharacters charaA, UserCharacters charaB)
	{
		// Negative when A's id is smaller; for example, ids 3 and 7 give -4, so A sorts first.
		return(charaA.id - charaB.id);
	}
	
	/// <summary>
	/// 最初からいるキャラ3キャラの情報を得る(ベッキー、アド、アリス)
	/// </summary>
	/// <returns></returns>
	private IEnumerator GetInitialCharaData()
	{
		getCharaNum = 0;
		// Requests are sequential: the next one is sent only after the previous detail has been
		// stored, since SuccessGetCharaDetail reads the single shared charaDetailData field.
		for(int i = 0; 3 > i; i++)
		{
			serverRequest.GetCharaDetail(SingletonMonoBehaviour<DataContainer>.Instance.charaListData.userCharacters[i].id, SuccessGetCharaDetail, FailedConnection);
			// Waits until the count exceeds i; for example, after request 0 it waits for
			// getCharaNum 1. A failed request never raises the count, so this loop keeps yielding.
			while(i >= getCharaNum)
			{
				yield return null;	//格納されるまで待つ
			}
		}
	}
	
	private void SuccessGetCharaDetail()
	{
		// Stores a result only while fewer than three have arrived, which keeps the index inside
		// userCharacter.
		if(3 > getCharaNum)
		{
			userCharacter[getCharaNum] = SingletonMonoBehaviour<DataContainer>.Instance.charaDetailData.userCharacter;
			getCharaNum++;
		}
		if(3 <= getCharaNum)
		{
			SetCharacterData();
			loadingPanelController.DisableLoadingIconAndBackground(false);

			// Advances the tutorial by one step now that the data is ready; TutorialNextStep
			// advances it again later.
			GetComponent<TutorialContent>().nextStep();

			StartCoroutine(TutorialTransitionAlter());
		}
	}

	private void FailedConnection(string err)
	{
		Debug.Log("TutorialGacha::FailedConnection() error code=" + err);
		// The request chain stops here: nothing retries, and the tutorial is not advanced.
		loadingPanelController.DisableLoadingIconAndBackground(false);
	}

	/// <summary>
	/// チュートリアル用に置き換える
	/// </summary>
	/// <returns></returns>
	private IEnumerator TutorialTransitionAlter()
	{
		// Polls each frame until the gacha book panel exists under the main canvas, and then the
		// character list inside it.
		Transform waitTrans = mainCanvas.transform.Find(gachaBookSelect);
		waitTrans = mainCanvas.transform.Find(gachaBookSelect);
		while(null == waitTrans)
		{
			waitTrans = mainCanvas.transform.Find(gachaBookSelect);
			yield return null;
		}
		waitTrans = mainCanvas.transform.Find(gachaCharaList);
		while(null == waitTrans)
		{
			waitTrans = mainCanvas.transform.Find(gachaCharaList);
			yield return null;
		}
		GachaCharaListDisp charaList = waitTrans.GetComponent<GachaCharaListDisp>();
		charaList.SetTopButtonActive(false);

		gachaBackPath = waitTrans.Find(gachaAnimPath).GetComponent<TransitionButton>();
		List<string> workPathList = new List<string>();
		workPathList.Add("SamplePanels/Tutorial/Dummy");
		// The back button now leads only to the tutorial Dummy panel, which TutorialNextStep
		// watches for.
		gachaBackPath.PathList = workPathList;

		StartCoroutine(TutorialNextStep());
	}

	private IEnumerator TutorialNextStep()
	{
		float time = 0.0F;
		Transform gachCharacterDispTrans;
		Transform wiatCharaTrans;
		// The timer grows only while the waiting character is shown and the character display
		// panel is absent, and any other frame resets it. The back transition therefore fires
		// after just over 3 seconds of that state without a break, e.g. about 188 frames at 0.016
		// s each.
		while(transitionTime > time)
		{
			gachCharacterDispTrans = mainCanvas.transform.Find(gachCharacterDisp);
			wiatCharaTrans = mainCanvas.transform.Find(gachaCharaList + "/AlignmentPanel/CharaList/Index:5/Character:2");
			if(null != wiatCharaTrans && null == gachCharacterDispTrans)
			{
				time += Time.deltaTime;
				if(transitionTime < time)
				{
					gachaBackPath.DoTransition();
					yield return new WaitForSeconds(0.5F);
					break;
				}
			}
			else
			{
				time = 0.0F;
			}
			
			// If the Dummy panel appears, for example because the back button led there, the wait
			// ends at once.
			Transform dummy = mainCanvas.transform.Find("PanelRoot/Dummy");
			if (null != dummy)
			{
				break;
			}
			yield return null;
		}
		Debug.Log("TutorialGacha::TutorialNextStep() NextStep Execute");

		// Runs after either exit path, so the timed path waits 1 s in total before the BGM and the
		// next step.
		yield return new WaitForSeconds(0.5F);

		// BGM開始
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM/MainTheme", true, 0.3F, 0.3F);

		//遷移停止後にチュートリアム進行
		GetComponent<TutorialContent>().nextStep();
	}
	
	// チュートリアム用ガチャキャラデータを格納
	private void SetCharacterData()
	{
		// Builds a fresh three-entry list from the stored details, flags each entry as new and
		// first, and stores it back as the current gacha result.
		GachaChara[]	gachaCharaList								= SingletonMonoBehaviour<DataContainer>.Instance.gachaData.gachaCharaList;
		gachaCharaList												= new GachaChara[3];
		for(int i = 0; i < userCharacter.Length; i++)
		{
			gachaCharaList[i].id 									= userCharacter[i].id;
			gachaCharaList[i].characterName 						= userCharacter[i].characterName;
			gachaCharaList[i].image1 								= userCharacter[i].image1;
			gachaCharaList[i].image2 								= userCharacter[i].image2;
			gachaCharaList[i].jobId 								= userCharacter[i].jobId;
			gachaCharaList[i].jobName 								= userCharacter[i].jobName;
			gachaCharaList[i].jobImage1								= userCharacter[i].jobImage;
			gachaCharaList[i].hitpoint 								= userCharacter[i].hitpoint;
			gachaCharaList[i].attack 								= userCharacter[i].attack;
			gachaCharaList[i].defense 								= userCharacter[i].defense;
			gachaCharaList[i].heal 									= userCharacter[i].heal;
			gachaCharaList[i].agility 								= userCharacter[i].agility;
			gachaCharaList[i].potentialLevelId 						= userCharacter[i].potentialLevelId;
			gachaCharaList[i].description 							= userCharacter[i].description;
			gachaCharaList[i].sound4 								= userCharacter[i].sound4;
			gachaCharaList[i].characterVoiceName 					= userCharacter[i].characterVoiceName;
			gachaCharaList[i].isNew									= true;
			gachaCharaList[i].isFirst								= true;
		}
		SingletonMonoBehaviour<DataContainer>.Instance.gachaData.gachaCharaList	= gachaCharaList;
	}
}
