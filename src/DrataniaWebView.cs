using UnityEngine;

/// <summary>
/// webView.status プロパティなどが使用出来ないため、下記のように対応しています。
/// </summary>
public class DrataniaWebView : UniWebView { }
