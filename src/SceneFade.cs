/*
 * Resets the transition and server connection singletons, then asks FadeManager to load the
 * inspector-set scene with a fade.
 */
using UnityEngine;

public class SceneFade: MonoBehaviour {

	[SerializeField]
	private string sceneName;

	public void SceneLoadWithFadeOut(){

		TransitionManager transitionManager = SingletonMonoBehaviour<TransitionManager>.Instance;
		transitionManager.Reset();
		
		ServerConnectionManager serverConnectionManager = SingletonMonoBehaviour<ServerConnectionManager>.Instance;
		serverConnectionManager.Reset();

		FadeManager.Instance.EnableUIBlock (false);
        FadeManager.Instance.LoadLevel (sceneName, 0.5f);
	}
}
