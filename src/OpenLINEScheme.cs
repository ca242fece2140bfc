/*
 * Builds a share message containing the current multiplayer room name and opens it through
 * Application.OpenURL as a UTF-8 escaped message link.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class OpenLINEScheme : MonoBehaviour {

	public string sendLINEText;

	private string roomCode = string.Empty;

	public void LINESchemeRun(){
		Debug.Log("OpenLINEScheme::LINESchemeRun()");
		
		// The room name is read on every call, so the latest one is used.
		roomCode = SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData.RoomName;
		//LINE文面
		sendLINEText = "マルチプレイ送信テスト！コード番号は『" + roomCode + "』";
		
		//Debug
		Debug.Log("マルチプレイ送信テスト！コード番号は『" + roomCode + "』");

		Application.OpenURL("http://line.naver.jp/R/msg/text/?" + WWW.EscapeURL(sendLINEText, Encoding.UTF8));
	}
}
