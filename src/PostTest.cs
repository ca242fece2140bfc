/*
 * On start, posts a form with a fixed name field to a server and logs either the response text or
 * the error.
 */
using UnityEngine;
using System.Collections;


public class PostTest : MonoBehaviour {
    void Start () {
        StartCoroutine(Post());
    }

    IEnumerator Post () {
        Debug.Log("Post");
        string url = "http://game-server.example/users/add";
        WWWForm form = new WWWForm();
        form.AddField("name", "testuser");

        WWW www = new WWW(url, form);
        // Resumes once the request finishes.
        yield return www;

        if (www.error == null) {
            Debug.Log(www.text);
        }
        else {
            Debug.Log(www.error);
        }
    }
}
