/*
 * Animates a row of character images. The images come either from sprites, which it turns into new
 * child Image objects laid out left to right and centred, or from existing GameObjects whose Image
 * sprites it records. Both entry points pick an animation clip by perform type, fill
 * StringObjectList and start PlayStringAnim, which attaches an Animation to every entry. Wave and
 * drop types start each character one frame after the previous one, while FadeOutUp starts them
 * all at once and destroys each object when its animation stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StringPerform : MonoBehaviour {
	public enum eStringPerformType{
		None,
		Wave,
		WaveLoop,
		DropIn,
		FadeOutUp,
	};

	private List<Sprite> stringSpriteList;
	private eStringPerformType performType;

	private class StringObjectData{
		public GameObject obj;
		public Sprite sprite;
	}
	
	private List<StringObjectData> StringObjectList = new List<StringObjectData>();	

	private List<GameObject> stringObjectList;

	private AnimationClip performAnimClip;

	public void SetStringPerform(List<Sprite> spriteList, eStringPerformType type){
		stringSpriteList = spriteList;
		performType = type;

		// None matches no case, so performAnimClip keeps whatever an earlier call set, or stays
		// null and no animation runs.
		switch(performType){
		case eStringPerformType.Wave:
		case eStringPerformType.WaveLoop:
			performAnimClip = SingletonMonoBehaviour<ResourceManager>.Instance.GetAnimation("Animations/Common/CharaWaveAnim");
			performAnimClip.name = "CharaWaveAnim";
			break;
		case eStringPerformType.DropIn:
			performAnimClip = SingletonMonoBehaviour<ResourceManager>.Instance.GetAnimation("Animations/Common/CharaDropAnim");
			performAnimClip.name = "CharaDropAnim";
			break;
		case eStringPerformType.FadeOutUp:
			transform.localPosition = new Vector3(0, 0, 0);
			// Only FadeOutUp clears the list and resets the position; other types append to
			// entries from earlier calls, which are then animated again.
			StringObjectList.Clear ();
			performAnimClip = SingletonMonoBehaviour<ResourceManager>.Instance.GetAnimation("Animations/Common/HpFadeAnim");
			performAnimClip.name = "HpFadeAnim";
			break;
		}

		DispStringImage();
	}

	/// <summary>
	/// 文字自体を表示する
	/// </summary>
	private void DispStringImage(){
		float lastObjWidth = 0;
		
		float objectsOffset = 0;
		float objectsTotal = 0;

		Image img = null;
		Vector2 tempSize;

		foreach(Sprite sprite in stringSpriteList){
			StringObjectData data = new StringObjectData();
			
			//objectの生成
			data.obj = new GameObject("Char", typeof(RectTransform));
			data.sprite = sprite;

			data.obj.transform.SetParent(this.transform, false);

			//Spriteを読み込んでサイズを設定
			img = data.obj.AddComponent<Image>();
			img.sprite = data.sprite;
			tempSize = new Vector2(img.sprite.rect.width, img.sprite.rect.height);
			data.obj.GetComponent<RectTransform>().sizeDelta = tempSize;

			// Each centre sits half this width plus half the previous width past the last one.
			// Widths 20 and 30 give centres 10 and 35 and a total of 50, and shifting the parent
			// left by 25 below puts them at -15 and 10, spanning -25 to 25.
			objectsOffset += img.sprite.rect.width * 0.5f + lastObjWidth * 0.5f;			
			data.obj.transform.localPosition += new Vector3(objectsOffset, 0f);
			lastObjWidth = img.sprite.rect.width;

			objectsTotal += lastObjWidth;
			
			StringObjectList.Add(data);
		}

		//objects total center
		transform.localPosition -= new Vector3(objectsTotal * 0.5f, 0);

		if(null != performAnimClip){
			StartCoroutine(PlayStringAnim());
		}
	}

	public void SetStringPerform(List<GameObject> objectList, eStringPerformType type){
		stringObjectList = objectList;
		performType = type;

		switch(performType){
		case eStringPerformType.Wave:
		case eStringPerformType.WaveLoop:
			// Instantiate copies the loaded clip, so renaming it leaves the resource asset
			// untouched.
			performAnimClip = Instantiate(Resources.Load ("Animations/Common/CharaWaveAnim")) as AnimationClip;
			performAnimClip.name = "CharaWaveAnim";
			break;
		case eStringPerformType.DropIn:
			performAnimClip = Instantiate(Resources.Load ("Animations/Common/CharaDropAnim")) as AnimationClip;
			performAnimClip.name = "CharaDropAnim";
			break;
		case eStringPerformType.FadeOutUp:
			transform.localPosition = new Vector3(0, 0, 0);
			StringObjectList.Clear ();
			performAnimClip = Instantiate(Resources.Load ("Animations/Common/HpFadeAnim")) as AnimationClip;
			performAnimClip.name = "HpFadeAnim";
			break;
		}
		
		
		DispStringGameObject();
	}

	/// <summary>
	/// Game Objectのリストから生成
	/// </summary>
	private void DispStringGameObject(){
		foreach(GameObject obj in stringObjectList){


			StringObjectData data = new StringObjectData();
			
			data.obj = obj;
			// Each object must carry an Image component, and no layout or centring is applied on
			// this path.
			data.sprite = obj.transform.GetComponent<Image>().sprite;

			StringObjectList.Add(data);
		}

		if(null != performAnimClip){
			StartCoroutine(PlayStringAnim());
		}
	}

	private IEnumerator PlayStringAnim(){
		
		foreach(StringObjectData data in StringObjectList){
			Animation anim = data.obj.AddComponent<Animation>();
			// The clip is registered under its name and played explicitly instead of starting
			// automatically.
			anim.playAutomatically = false;
			anim.AddClip(performAnimClip, performAnimClip.name);
			anim.clip = performAnimClip;
			anim.Play();

			if(eStringPerformType.FadeOutUp == performType){
				StartCoroutine(DestroyObjectAfterAnim(data.obj, anim));
			}else{
				// Yielding here delays each next character's start by one frame.
				yield return null;
			}
		}
	}
	
	private IEnumerator DestroyObjectAfterAnim(GameObject obj, Animation anim){
		// Polls once per frame until the Animation stops, then destroys the character object.
		while(anim.isPlaying){
			yield return null;
		}

		Destroy (obj);
	}
}
