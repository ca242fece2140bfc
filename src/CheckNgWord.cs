/*
 * Decides whether a proposed name may be used. It returns false at the first check that fails: a
 * leading whitespace character, any entry of NGWordList.ngWordList found inside the name, or any
 * UTF-16 surrogate char. An empty name fails none of the checks and returns true.
 */
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// NGワードチェック
/// </summary>
public class CheckNgWord : MonoBehaviour
{
	private static char MIN_HIGH_SURROGATE = '\uD800';
	private static char MAX_HIGH_SURROGATE = '\uDBFF';
	private static char MIN_LOW_SURROGATE = '\uDC00';
	private static char MAX_LOW_SURROGATE = '\uDFFF';

	/// <summary>
	/// 名前チェック
	/// </summary>
	/// <param name="afterName">変更後の名前</param>
	/// <returns>使用可能ならtrue</returns>
	public bool DoCheck(string afterName)
	{
		Debug.Log("MenuUserData::CheckNgWord()");

		//先頭が空白の名前は不可
		if (Regex.IsMatch(afterName, "^(\\s.*)$"))
		{
			return false;
		}

		//NGワードを含む名前は不可
		int foundIndex = 0;
		for (int wordIndex = 0; wordIndex < NGWordList.ngWordList.Count; wordIndex++)
		{
			// IndexOf returns -1 when the word is absent, so any hit rejects the name, including a
			// hit at position 0.
			foundIndex = afterName.IndexOf(NGWordList.ngWordList[wordIndex]);
			if (0 <= foundIndex)
			{
				return false;
			}
		}

		//サロゲート文字を含む名前は不可
		char[] nameChars = afterName.ToCharArray();
		for (int charIndex = 0; charIndex < nameChars.Length; charIndex++)
		{
			char current = nameChars[charIndex];
			// Characters outside the Basic Multilingual Plane, such as most emoji, are stored as a
			// high and low surrogate pair, so either half is enough to reject.
			if (isHighSurrogate(current) || isLowSurrogate(current))
			{
				return false;
			}
		}

		return true;
	}

	private static bool isHighSurrogate(char ch)
	{
		return MIN_HIGH_SURROGATE <= ch && ch <= MAX_HIGH_SURROGATE;
	}

	private static bool isLowSurrogate(char ch)
	{
		return MIN_LOW_SURROGATE <= ch && ch <= MAX_LOW_SURROGATE;
	}
}
