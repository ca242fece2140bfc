/*
 * Wraps a character icon frame: Awake removes this object's own Image, fetches the inner frame
 * object from ResourceManager and parents it here at this frame's world position. Each
 * SetCharacterImage overload then forwards to that child's CharacterFrameInner, so none of them
 * may be called before Awake.
 */
using UnityEngine;

public class CharacterFrame : MonoBehaviour
{
	GameObject innerInstance;

	void Awake()
	{
		Destroy(transform.GetComponent<UnityEngine.UI.Image>());

		// 子フレームを生成
		innerInstance = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("CharacterFrame/CharacterFrameInner");
		innerInstance.transform.parent = transform;
		innerInstance.transform.position = transform.position;
	}

	public void SetCharacterImage(string imageID, int potensialLV)
	{
		innerInstance.transform.GetComponent<CharacterFrameInner>().SetCharactorIcon(imageID, potensialLV);
	}

	public void SetCharacterImage(string imageID, int potensialLV, int characterLv, bool isDoneSinkaTenka)
	{
		innerInstance.transform.GetComponent<CharacterFrameInner>().SetCharactorIcon(imageID, potensialLV,characterLv,isDoneSinkaTenka );

	}
	public void SetCharacterImage(FriendData.FriendList friendInfo)
	{
		// 進化転化型のキャラかどうか
		bool isDoneSinkaTenka = false;
		// Only the sinka and tenka character types count as evolved; every other type leaves the
		// flag false.
		switch(friendInfo.characterType)
		{
		case (int)eCharacterType.sinka:
		case (int)eCharacterType.tenka:
			isDoneSinkaTenka = true;
			break;
		default:
			break;
		}

		innerInstance.transform.GetComponent<CharacterFrameInner>().SetCharactorIcon(friendInfo.image2, friendInfo.potentialLevelId, friendInfo.level, isDoneSinkaTenka);
	}
}
