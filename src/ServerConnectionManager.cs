using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

/// <summary>
/// サーバー通信の管理。ConnectionManagerオブジェクトにServerRequestと並んで付ける。
/// Sends a request to GameManager's ServerURL, decodes the JSON answer into
/// Dictionary&lt;string, object&gt; / List&lt;object&gt; (numbers as long or double) and hands it to
/// the SetData handler, which calls Succeeded. An answer holding "error_code", an HTTP error, a
/// network error or a timeout calls Failed with the code as a string.
/// </summary>
public class ServerConnectionManager : SingletonMonoBehaviour<ServerConnectionManager>
{
	/// <summary>
	/// The code handed to Failed when no answer came (network error or timeout).
	/// </summary>
	public const string NoAnswerCode = "-1";

	private eServerStatus serverStatus = eServerStatus.None;
	private int connectingCount = 0;

	public eServerStatus ServerStatus
	{
		get { return serverStatus; }
		set { serverStatus = value; }
	}

	/// <summary>
	/// True while any request is under way.
	/// </summary>
	public bool IsConnecting
	{
		get { return connectingCount > 0; }
	}

	private void Awake()
	{
		if (this != SingletonMonoBehaviour<ServerConnectionManager>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Debug.Log("ServerConnectionManager::Awake()");
	}

	/// <summary>
	/// Stops every request under way without calling back, and clears the status.
	/// </summary>
	public void Reset()
	{
		Debug.Log("ServerConnectionManager::Reset()");
		StopAllCoroutines();
		connectingCount = 0;
		serverStatus = eServerStatus.None;
		BlockButtons(false);
	}

	/// <summary>
	/// GET通信。checkTimeout: give up after ConstantValue.Common.timeOut seconds; blockInput: the
	/// ButtonBlocker blocks button input while the request runs.
	/// </summary>
	public void ConnectionInitGet(string url, Action Succeeded, Action<string> Failed,
		Action<Dictionary<string, object>, Action, Action<string>> connectSucceeded, bool checkTimeout, bool blockInput = true)
	{
		Debug.Log("ServerConnectionManager::ConnectionInitGet() url:" + url);
		WWW www = new WWW(SingletonMonoBehaviour<GameManager>.Instance.ServerURL + url, null, CreateHeaders());
		StartCoroutine(Connect(www, Succeeded, Failed, connectSucceeded, checkTimeout, blockInput));
	}

	/// <summary>
	/// POST通信。フィールド名と値は同じ順に並べる。
	/// </summary>
	public void ConnectionInitPost(string url, string[] fieldNames, string[] values, Action Succeeded, Action<string> Failed,
		Action<Dictionary<string, object>, Action, Action<string>> connectSucceeded)
	{
		Debug.Log("ServerConnectionManager::ConnectionInitPost() url:" + url);
		WWWForm form = new WWWForm();
		for (int i = 0; i < fieldNames.Length; i++)
		{
			form.AddField(fieldNames[i], values[i]);
		}
		Dictionary<string, string> headers = CreateHeaders();
		foreach (KeyValuePair<string, string> header in form.headers)
		{
			headers[header.Key] = header.Value;
		}
		WWW www = new WWW(SingletonMonoBehaviour<GameManager>.Instance.ServerURL + url, form.data, headers);
		StartCoroutine(Connect(www, Succeeded, Failed, connectSucceeded, true, true));
	}

	private Dictionary<string, string> CreateHeaders()
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		string auth = ConstantValue.Common.basicId + ":" + ConstantValue.Common.basicPass;
		headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(auth));
		return headers;
	}

	private IEnumerator Connect(WWW www, Action Succeeded, Action<string> Failed,
		Action<Dictionary<string, object>, Action, Action<string>> connectSucceeded, bool checkTimeout, bool blockInput)
	{
		connectingCount++;
		serverStatus = eServerStatus.connecting;
		if (blockInput)
		{
			BlockButtons(true);
		}

		float startTime = Time.realtimeSinceStartup;
		bool timedOut = false;
		while (!www.isDone)
		{
			if (checkTimeout && Time.realtimeSinceStartup - startTime > ConstantValue.Common.timeOut)
			{
				timedOut = true;
				break;
			}
			yield return null;
		}

		connectingCount--;
		if (blockInput)
		{
			BlockButtons(false);
		}

		if (timedOut)
		{
			Debug.LogWarning("ServerConnectionManager::Connect() timeout url:" + www.url);
			www.Dispose();
			serverStatus = eServerStatus.timeout;
			Failed(NoAnswerCode);
			yield break;
		}

		Dictionary<string, object> dict = Decode(www.text);
		string errorCode = null;
		if (dict != null && dict.ContainsKey("error_code") && dict["error_code"] != null)
		{
			errorCode = dict["error_code"].ToString();
		}
		else if (!string.IsNullOrEmpty(www.error))
		{
			errorCode = HttpStatus(www);
		}
		else if (dict == null)
		{
			errorCode = NoAnswerCode;
		}
		www.Dispose();

		if (errorCode != null)
		{
			Debug.LogWarning("ServerConnectionManager::Connect() failed url:" + www.url + " error_code:" + errorCode);
			serverStatus = eServerStatus.failed;
			Failed(errorCode);
			yield break;
		}

		serverStatus = eServerStatus.None;
		connectSucceeded(dict, Succeeded, Failed);
	}

	/// <summary>
	/// The HTTP status code of the answer, or NoAnswerCode when there was no answer at all.
	/// </summary>
	private static string HttpStatus(WWW www)
	{
		string status;
		if (www.responseHeaders != null && www.responseHeaders.TryGetValue("STATUS", out status))
		{
			string[] parts = status.Split(' ');
			if (parts.Length > 1)
			{
				return parts[1];
			}
		}
		return NoAnswerCode;
	}

	private void BlockButtons(bool block)
	{
		GameObject blocker = GameObject.FindWithTag("ButtonBlocker");
		if (blocker != null && blocker.GetComponent<ButtonBlocker>() != null)
		{
			blocker.GetComponent<ButtonBlocker>().MultiButtonBlock(block);
		}
	}

	/// <summary>
	/// JSONの文字列をDictionary / List / string / long / double / boolに変換する。
	/// </summary>
	private static Dictionary<string, object> Decode(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement) as Dictionary<string, object>;
			}
		}
		catch (JsonException e)
		{
			Debug.LogWarning("ServerConnectionManager::Decode() " + e.Message);
			return null;
		}
	}

	private static object ToObject(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					dict[property.Name] = ToObject(property.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long longValue;
				if (element.TryGetInt64(out longValue))
				{
					return longValue;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
