/*
 * Static helpers that read one entry of a Dictionary<string, object> as a string, int, float or
 * bool. A missing key yields a sentinel: null for strings, -1 for numbers and false for bool. A
 * null value yields "0" or 0, so callers can tell the two cases apart. StringToString and
 * StringToInt cast the stored object to string. IntToString, IntToInt and StringToFloat go through
 * ToString instead, so they also accept boxed numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// DictToParamクラス
/// Dictionary→値を取り出すメソッドを持つクラス
/// </summary>
public class DictToParam
{
    /// <summary>
    /// コンストラクタ。
    /// </summary>
    public DictToParam()
    { }

    /// <summary>
    /// 指定の文字列をstringの値で返す
    /// </summary>
    static public string StringToString(Dictionary<string, System.Object> dictName, string param)
    {
        if (dictName.ContainsKey(param))
        {
            // IsNullOrEmpty casts the value to string, so a non-string value such as a boxed int
            // throws InvalidCastException there.
            if (!IsNullOrEmpty(dictName, param))
            {
				return (string)dictName[param];
            }
            else
            {
                // Null and empty both map to "0", the same result as a stored "0".
                return "0";
            }
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// 指定の文字列をintの値で返す
    /// </summary>
    static public int StringToInt(Dictionary<string, System.Object> dictName, string param)
    {
        if (dictName.ContainsKey(param))
        {
            if (!IsNullOrEmpty(dictName, param))
            {
                // int.Parse throws FormatException for text such as "1.5" or "abc" and
                // OverflowException beyond int range. A stored "-1" can't be told apart from a
                // missing key.
                return int.Parse((string)dictName[param]);
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// 指定の文字列をboolの値で返す
    /// </summary>
    static public bool BoolToBool(Dictionary<string, System.Object> dictName, string param)
    {
		if (dictName.ContainsKey(param))
		{
			// Convert.ToBoolean accepts a bool, "true" or "false" in any case, or a number, where
			// nonzero is true. A null value gives false, and other strings throw FormatException.
			return Convert.ToBoolean(dictName[param]);
		}
		return false;
    }

    /// <summary>
    /// 指定の文字列をstringの値で返す
    /// </summary>
    static public string IntToString(Dictionary<string, System.Object> dictName, string param)
    {
        if (dictName.ContainsKey(param))
        {
            if (dictName[param] != null)
            {
                return dictName[param].ToString();
            }
            else
            {
                return "0";
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 指定の文字列をintの値で返す
    /// </summary>
    static public int IntToInt(Dictionary<string, System.Object> dictName, string param)
    {
        if (dictName.ContainsKey(param))
        {
            if (dictName[param] != null)
            {
                return int.Parse(dictName[param].ToString());
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// 指定の文字列をfloatの値で返す
    /// </summary>
    static public float StringToFloat(Dictionary<string, System.Object> dictName, string param)
    {
        if (dictName.ContainsKey(param))
        {
            if (dictName[param] != null)
            {
                // float.Parse uses the current culture's number format, so a value such as "1.5"
                // may fail or read differently where the decimal separator is a comma.
                return float.Parse(dictName[param].ToString());
            }
            else
            {
                return 0;
            }
        }
        else
        {
            return -1;
        }
    }
	/// <summary>
	/// 中身がnullまたは空ならtrue
	/// </summary>
	private static bool IsNullOrEmpty(Dictionary<string, System.Object> dictName, string param)
	{
		return string.IsNullOrEmpty((string)dictName[param]);
	}

}
