using UnityEngine;

/// <summary>
/// チュートリアルで表示されるニックネーム設定
/// </summary>
public class TutorialNickName : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    // The main theme starts here, when the nickname step appears, and loops.
    SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM/MainTheme", true, 0.3f, 0.3f);
  }
}
