using UnityEngine;

// お知らせ内容表示
public class MenuNoticeDisp : MonoBehaviour {

}
