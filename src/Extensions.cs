using System;

/// <summary>
/// 配列の補助処理
/// </summary>
public static class Extensions
{
	/// <summary>
	/// True when array holds value. A null array holds nothing.
	/// </summary>
	public static bool Contains<T>(T[] array, T value)
	{
		if (array == null)
		{
			return false;
		}
		return Array.IndexOf(array, value) >= 0;
	}
}
