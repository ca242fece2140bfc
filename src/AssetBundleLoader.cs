/*
 * Loads one asset bundle, or the manifest bundle, from a URL. A caller makes an instance with the
 * URL (plus a hash for cached loads), runs Load or LoadManifest as a coroutine, and reads
 * assetBundle or abManifest and isError once it finishes. Load goes through Unity's cache, keyed
 * by url and hash, while LoadManifest downloads every time. The static LoadSync does not wait: it
 * returns a bundle only when it is already cached.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アセットバンドルのロード。ダウンロード済みのものはキャッシュから読み込む。
/// </summary>
public class AssetBundleLoader
{
	private string url;
	private Hash128 hash;

	public AssetBundle assetBundle;			// ロードしたアセットバンドル
	public AssetBundleManifest abManifest;	// ロードしたマニフェスト
	public bool isError = false;			// ロードに失敗したか

	public AssetBundleLoader(string url)
	{
		this.url = url;
	}

	public AssetBundleLoader(string url, Hash128 hash)
	{
		this.url = url;
		this.hash = hash;
	}

	/// <summary>
	/// キャッシュにあればキャッシュから、なければダウンロードしてキャッシュする
	/// </summary>
	public IEnumerator Load()
	{
		Debug.Log("AssetBundleLoader::Load() url:" + url);

		using (WWW www = WWW.LoadFromCacheOrDownload(url, hash))
		{
			yield return www;

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("AssetBundleLoader::Load() error:" + www.error + " url:" + url);
				isError = true;
				yield break;
			}
			assetBundle = www.assetBundle;
			// A download with no error can still yield no bundle, and that also counts as an
			// error.
			isError = assetBundle == null;
		}
	}

	/// <summary>
	/// マニフェストのアセットバンドルを毎回ダウンロードして、マニフェストを取り出す
	/// </summary>
	public IEnumerator LoadManifest()
	{
		Debug.Log("AssetBundleLoader::LoadManifest() url:" + url);

		using (WWW www = new WWW(url))
		{
			yield return www;

			if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
			{
				Debug.LogWarning("AssetBundleLoader::LoadManifest() error:" + www.error + " url:" + url);
				isError = true;
				yield break;
			}
			AssetBundle bundle = www.assetBundle;
			abManifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
			// Unload(false) frees the manifest bundle but keeps the AssetBundleManifest already
			// loaded from it, so abManifest stays usable.
			bundle.Unload(false);
			isError = abManifest == null;
		}
	}

	/// <summary>
	/// キャッシュ済みのアセットバンドルをその場でロードする。キャッシュになければnull。
	/// </summary>
	public static AssetBundle LoadSync(string url, Hash128 hash)
	{
		if (!Caching.IsVersionCached(url, hash))
		{
			Debug.LogWarning("AssetBundleLoader::LoadSync() not cached url:" + url);
			return null;
		}
		WWW www = WWW.LoadFromCacheOrDownload(url, hash);
		// A cached load that has not finished at once returns null instead of waiting for it.
		if (!www.isDone || !string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("AssetBundleLoader::LoadSync() error url:" + url);
			return null;
		}
		return www.assetBundle;
	}
}
