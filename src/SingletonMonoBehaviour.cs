/*
 * Gives each MonoBehaviour subtype one lazily found scene instance, cached in a static field that
 * exists separately for each closed generic type.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
												where T : MonoBehaviour
{
	// 静的メンバ変数
	protected static T instance;

	// インスタンス使用時
	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				// シーン上からコンポーネントをアタッチしたオブジェクトを探す。
				instance = (T)FindObjectOfType(typeof(T));

				// アタッチしてなかったらエラーログを返す。
				if (instance == null)
				{
					Debug.LogError(typeof(T) + "is nothing.");
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Checks only the cached field and never searches, so it stays true until Instance has found
	/// an object.
	/// </summary>
	public static bool IsNull ()
	{
		return instance == null;
	}
}
