using UnityEngine;

public class DebugSizeCheckView : MonoBehaviour {

	[SerializeField] private GameObject[] viewObject;  //切り替え表示するオブジェクト

	int nowViewing;	// 現在表示しているオブジェクト

	// Use this for initialization
	void Start () {
		// Starting at Length-1 makes the first step wrap round to index 0. An empty array would
		// throw DivideByZeroException here.
		nowViewing = viewObject.Length - 1;
		SwitchViewObjectDown();
	}

	public void SwitchViewObjectDown()
	{
		nowViewing = (nowViewing + 1) % viewObject.Length;
		AllHidden();
		viewObject[nowViewing].SetActive(true);
	}

	public void SwitchViewObjectUp()
	{
		// Adding Length before the subtraction keeps the value from going negative, so 0 wraps to
		// Length-1.
		nowViewing = (nowViewing + viewObject.Length - 1) % viewObject.Length;
		AllHidden();
		viewObject[nowViewing].SetActive(true);
	}

	private void AllHidden()
	{
		for(int i = 0; i < viewObject.Length; i++)
		{
			viewObject[i].SetActive( false );
		}
	}
}
