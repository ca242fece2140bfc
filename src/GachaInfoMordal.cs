/*
 * Fills the gacha info popup once at start with one card per character of the first gachaInfo
 * entry. Each card is created from a prefab through ResourceManager and placed under the scroll
 * content. It is then given the character's name, picture, job name and job icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaInfoMordal : MonoBehaviour {

	private const string prefabPath = "SamplePanels/Main/Gacha/Popup/Card";
	private const string cardPath = "Window/CharacterList/Mask/Content";

	private int characterNum;
	private GameObject[] cardObjectList;

	GachaInfoData gachaInfoData;

	// Use this for initialization
	void Start () {
		gachaInfoData = SingletonMonoBehaviour<DataContainer> .Instance.gachaInfoData;
		createInfoList ();
	}

	//ガチャで使われる可能性のあるキャラ表示リストの作成
	private void createInfoList(){
		//できるだけサーバから渡されるデータ数分生成したいが
		//本当のデータではないものを使用出来ないため
		//ガチャインフォの存在するガチャ番号より０番目のキャラ数に合わせて生成
		//ガチャインフォデータはキャラ数要素の個数でないと、実行をエラーではき止める仕様になっているためキャラ数に不備がある場合
		//サーバ側の対応とする
		
		characterNum = gachaInfoData.gachaInfo [0].gachaCharacters.Length;
		// An empty character array yields no cards; entries of gachaInfo other than index 0 are
		// never read here.
		cardObjectList = new GameObject[ characterNum ];
		Transform cardParent = transform.Find (cardPath);

		for (int i = 0; i < characterNum; i++) {

			GachaCharacters character = gachaInfoData.gachaInfo [0].gachaCharacters [i];
			cardObjectList [ i ] = SingletonMonoBehaviour<ResourceManager> .Instance.GetPrefab (prefabPath, new Vector3 (0, 0, 0), Quaternion.identity);
			
			// Passing worldPositionStays false lets the card take its layout from the content
			// parent instead of keeping its spawn position.
			cardObjectList [ i ].transform.SetParent (cardParent, false);
			cardObjectList [ i ].transform.Find ("BackGround/Name/Text").GetComponent<Text>().text = character.characterName;
			cardObjectList [ i ].transform.Find ("BackGround/ImageMask/Image").GetComponent<Image> ().sprite = SingletonMonoBehaviour<ResourceManager> .Instance.GetSprite (character.image2);
			cardObjectList [ i ].transform.Find ("BackGround/Job/Text").GetComponent<Text>().text = character.jobName;
			cardObjectList [ i ].transform.Find ("BackGround/Job/Image").GetComponent<Image> ().sprite = SingletonMonoBehaviour<ResourceManager> .Instance.GetSprite (character.jobImage1);
		}
	}
}
