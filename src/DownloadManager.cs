using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

// アプリ内で使用するダウンロード関係の処理を扱うマネージャークラス
public class DownloadManager : MonoBehaviour
{
	// プラットフォームの種類
	enum PlatformType
	{
		Android,
		iOS
	}

	// アセットの定義。リソースチェックサーバーから送られて来る
	public enum CategoryType
	{
		GameData = 1,
		ServerImage = 2,
		ServerSound = 3
	}

	public enum ResourceType
	{
		images,
		sounds
	}

	// ダウンロードリストを作成するためのクラス
	struct DownloadList
	{
		public string		url;
		public string		fileName;
		public string		assetbundleName;
		public Hash128		hash;
		public bool			isResidentMemory;
		public CategoryType	category;
		public string		keyUrl;
	}

	// アセット定義情報を保持
	private AssetBundleData assetBundleData;

	// ダウンロードするアセットの合計を保持
	private int allFileNum = 0;

	// ダウンロードしたアセットの数を保持
	private int downloadedFileNum = 0;

	// ダウンロード完了、エラー時に呼び出すデリゲート
	private Action completeCallback;

	private Action errorCallback;

	private const string assetTypeScene = "Scene";

	// 既にダウンロード済みの物をリスト(辞書)で管理
	Dictionary<string, List<CacheData>> deployedResourceData;
	[SerializeField] private string devAssetbundlesRootUrl;
	[SerializeField] private string testAssetbundlesRootUrl;
	[SerializeField] private string stagingAssetbundlesRootUrl;
	[SerializeField] private string productAssetbundlesRootUrl;
	[SerializeField] private string preJudgeAssetbundlesRootUrl;
	private string assetbundlesRootUrl;

	// プラットフォーム特定
	private PlatformType platformType;

	// キャッシュリストファイルの形式識別子
	private const string CACHE_FILE_FORMAT = "DownloadManagerCacheList1";

	// CacheData
	[System.Serializable]
	private class CacheData
	{
		public Type			objectType;
		public string		assetbundleName;
		private string		_fileName;
		public string		hash;
		public bool			isResidentMemory;
		public string		fileType;
		public bool			isAccessed;
		public string		originalFileName;
		public string[]		dependencies;

		public CacheData()
		{
			isAccessed = false;
		}

		public CacheData( CacheData data )
		{
			objectType = data.objectType;
			assetbundleName = data.assetbundleName;
			_fileName = data._fileName;
			hash = data.hash;
			isResidentMemory = data.isResidentMemory;
			fileType = data.fileType;
			isAccessed = data.isAccessed;
			originalFileName = data.originalFileName;
			if( data.dependencies != null) dependencies = data.dependencies.Clone() as string[];
		}

		// 登録時と取得時でファイル名が変わるので、isAccessedの値を変更する
		public string fileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				isAccessed = true;
				_fileName = value;
			}
		}

		// キャッシュリストファイルへの書き出し
		public void Write( BinaryWriter writer )
		{
			WriteString( writer, objectType != null ? objectType.AssemblyQualifiedName : null );
			WriteString( writer, assetbundleName );
			WriteString( writer, _fileName );
			WriteString( writer, hash );
			writer.Write( isResidentMemory );
			WriteString( writer, fileType );
			writer.Write( isAccessed );
			WriteString( writer, originalFileName );
			writer.Write( dependencies != null ? dependencies.Length : -1 );
			if( dependencies != null )
			{
				foreach( string dependency in dependencies )
				{
					WriteString( writer, dependency );
				}
			}
		}

		// キャッシュリストファイルからの読み込み
		public static CacheData Read( BinaryReader reader )
		{
			CacheData data = new CacheData();
			string typeName = ReadString( reader );
			data.objectType = typeName != null ? Type.GetType( typeName ) : null;
			data.assetbundleName = ReadString( reader );
			data._fileName = ReadString( reader );
			data.hash = ReadString( reader );
			data.isResidentMemory = reader.ReadBoolean();
			data.fileType = ReadString( reader );
			data.isAccessed = reader.ReadBoolean();
			data.originalFileName = ReadString( reader );
			int dependencyCount = reader.ReadInt32();
			if( dependencyCount >= 0 )
			{
				data.dependencies = new string[ dependencyCount ];
				for( int i = 0; i < dependencyCount; i++ )
				{
					data.dependencies[ i ] = ReadString( reader );
				}
			}
			return data;
		}

		private static void WriteString( BinaryWriter writer, string value )
		{
			writer.Write( value != null );
			if( value != null ) writer.Write( value );
		}

		private static string ReadString( BinaryReader reader )
		{
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}
	}

	// (キャッシュディレクトリ内に保存されている)ダウンロードが必要なリスト
	List<DownloadList> needDonwloadList;

	// (キャッシュディレクトリ内に保存されている)ダウンロード済みのリスト
	List<string> alreadyDownloadedList;

	// 個別ダウンロードが進行中か確認するフラグ
	private bool isDownloadingAlone = false;

	private const string MANIFEST_URL = "Component/game";
	private static AssetBundleManifest abManifest = null;

	// サーバー負荷対策としてバンドルすべてのバージョンを一致させる

	private string appVersion;

	// とりあえずwriteする為の辞書
	private Dictionary<string, List<CacheData>> deployedResourceDataForWrite = new Dictionary<string, List<CacheData>>();

	//-----------------------------------------------------------------------
	// AssetBundle処理エラー時の受け渡し用
	[NonSerialized]
	public string errorCode = string.Empty;

	//-----------------------------------------------------------------------
	// 初期化
	void Awake()
	{
		platformType = PlatformType.Android;
#if UNITY_ANDROID
		platformType = PlatformType.Android;
#elif UNITY_IOS
		platformType = PlatformType.iOS;
#endif
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
		
		appVersion = AppVersionManager.GetVersion();
		appVersion = appVersion.Substring( 0, appVersion.LastIndexOf( '.' ) );
	}

	// ダウンロードの進歩表示のパーセンテージを取得
	public float GetDownloadedProgress()
	{
		float progress = 0f;
		if( 0 != allFileNum )
		{
			progress = (downloadedFileNum * 100f) / allFileNum;
			if( 100f <= progress && allFileNum <= downloadedFileNum )
			{
				// ダウンロードが完了したら100%表示
				progress = 100f;
			}
		}

		return progress;
	}

	// ダウンロード完了した際のコールバック処理を登録
	public void SetFinishedCallBack(Action callback)
	{
		completeCallback = callback;
	}

	// エラーが発生した際のコールバック処理を登録
	public void SetErrorCallBack(Action callback)
	{
		errorCallback = callback;
	}

	//-----------------------------------------------------------------------
	// サーバーチェック通信完了時の処理
	public void OnConnectSucceeded( Dictionary<string, object> dict, Action onSucceeded, Action<string> onFailed)
	{
		assetBundleData = new AssetBundleData();

		List<object> bundles = dict[ "bundles" ] as List<object>;
		assetBundleData.gameAssets = new AssetBundleData.Bundles[bundles.Count];

		List<AssetBundleData.Bundles> gameAssetsTmpList = new List<AssetBundleData.Bundles>();
		List<AssetBundleData.Bundles> serverImagesTmpList = new List<AssetBundleData.Bundles>();
		List<AssetBundleData.Bundles> serverSoundsTmpList = new List<AssetBundleData.Bundles>();

		for( int i = 0 ; i < bundles.Count; i++ )
		{
			Dictionary<string, object> bundle = bundles[ i ] as Dictionary<string, object>;
			AssetBundleData.Bundles tmpBundle = new AssetBundleData.Bundles();

			tmpBundle.category = DictToParam.StringToInt(bundle, "category");
			tmpBundle.bundleName = DictToParam.StringToString(bundle, "bundle_name");
			tmpBundle.hash = DictToParam.StringToString(bundle, "hash");
			tmpBundle.isResident = DictToParam.StringToInt(bundle, "memory_resident_flag");
			tmpBundle.createdAt = DictToParam.StringToString(bundle, "created_at");
			tmpBundle.updatedAt = DictToParam.StringToString(bundle, "updated_at");

			switch(tmpBundle.category)
			{
			case 1:
				// GameData(ゲームで使用しているバンドル群)
				tmpBundle.id = DictToParam.StringToInt(bundle, "id");
				gameAssetsTmpList.Add(tmpBundle);
				break;
			case 2:
				// ServerImages(サーバーで使用している画像)
				tmpBundle.id = DictToParam.StringToInt(bundle, "bundle_name");
				serverImagesTmpList.Add(tmpBundle);
				break;
			case 3:
				// ServerSounds(サーバーで使用している音源)
				tmpBundle.id = DictToParam.StringToInt(bundle, "bundle_name");
				serverSoundsTmpList.Add(tmpBundle);
				break;
			default:
				string name = DictToParam.StringToString(bundle, "bundle_name");
				Debug.LogWarning("DownloadManager::OnConnectSucceeded() Invalid Category. name:"+name+", category:"+tmpBundle.category);
				break;
			}
		}

		assetBundleData.gameAssets = gameAssetsTmpList.ToArray();
		assetBundleData.serverImages = serverImagesTmpList.ToArray();
		assetBundleData.serverSounds = serverSoundsTmpList.ToArray();

		onSucceeded();
	}

	public IEnumerator StartLoadCache()
	{
		yield return StartCoroutine(LoadCache());
	}

	// ダウンロード済みのリストを作成する
	IEnumerator LoadCache()
	{
		// リソースのリストを初期化して、キャッシュの存在をチェックする
		ResourceManager.Instance.ResetCache();

		alreadyDownloadedList = new List<string>();
		needDonwloadList = new List<DownloadList>();

		assetbundlesRootUrl = productAssetbundlesRootUrl;

		var downloadNum = 0;
		downloadNum += assetBundleData.serverImages.Length;						// サーバーから取得している画像のデータ
		downloadNum += assetBundleData.serverSounds.Length;						// サーバーから取得している音のデータ
		if (ResourceManager.Instance.UseAssetBundle)
		{
			downloadNum += assetBundleData.gameAssets.Length;					// ゲーム内で使用するAssetBundle
		}
		DownloadList[] downloadList = new DownloadList[downloadNum];

		var sumCnt = 0;

		// 使われるアセットごとにフルパスURLを作成する
		for( int i=0; i<assetBundleData.serverImages.Length; i++ )
		{
			downloadList[sumCnt].url = string.Format("{0}{1}/{2}/Updatable/images/image{3}",
				assetbundlesRootUrl,
				platformType.ToString(),
				appVersion,						// サーバー負荷対策として指定する
				assetBundleData.serverImages[i].id
			);

			downloadList[sumCnt].keyUrl = string.Format("{0}{1}/Updatable/images/image{2}",
				assetbundlesRootUrl,
				platformType.ToString(),
				assetBundleData.serverImages[i].id
			);

			downloadList[sumCnt].assetbundleName = assetBundleData.serverImages[i].bundleName.ToLower();
			downloadList[sumCnt].fileName = assetBundleData.serverImages[i].bundleName;
			downloadList[sumCnt].hash = Hash128.Parse( assetBundleData.serverImages[i].hash );
			downloadList[sumCnt].isResidentMemory = assetBundleData.serverImages[i].isResident > 0 ? true : false;
			downloadList[sumCnt].category = (CategoryType)assetBundleData.serverImages[i].category;
			sumCnt++;
		}

		for (int i = 0; i < assetBundleData.serverSounds.Length; i++)
		{
			downloadList[sumCnt].url = string.Format("{0}{1}/{2}/Updatable/sounds/sound{3}",
				assetbundlesRootUrl,
				platformType.ToString(),
				appVersion,						// サーバー負荷対策として指定する
				assetBundleData.serverSounds[i].id
			);

			downloadList[sumCnt].keyUrl = string.Format("{0}{1}/Updatable/sounds/sound{2}",
				assetbundlesRootUrl,
				platformType.ToString(),
				assetBundleData.serverSounds[i].id
			);

			downloadList[sumCnt].assetbundleName = assetBundleData.serverSounds[i].bundleName.ToLower();
			downloadList[sumCnt].fileName = assetBundleData.serverSounds[i].bundleName;
			downloadList[sumCnt].hash = Hash128.Parse( assetBundleData.serverSounds[i].hash );
			downloadList[sumCnt].isResidentMemory = assetBundleData.serverSounds[i].isResident > 0 ? true : false;
			downloadList[sumCnt].category = (CategoryType)assetBundleData.serverSounds[i].category;
			sumCnt++;
		}

		// ゲーム定義ファイル
		if(ResourceManager.Instance.UseAssetBundle)
		{
			for( int i = 0; i < assetBundleData.gameAssets.Length; i++ )
			{
				downloadList[ sumCnt ].url = string.Format( "{0}{1}/{2}/Component/{3}",
					assetbundlesRootUrl,
					platformType.ToString(),
					appVersion,						// サーバー負荷対策として指定する
					assetBundleData.gameAssets[ i ].bundleName.ToLower()
				);

				downloadList[ sumCnt ].keyUrl = string.Format( "{0}{1}/Component/{2}",
					assetbundlesRootUrl,
					platformType.ToString(),
					assetBundleData.gameAssets[ i ].bundleName.ToLower()
				);

				downloadList[ sumCnt ].assetbundleName = GetPathFromResources( assetBundleData.gameAssets[ i ].bundleName ).ToLower();
				downloadList[ sumCnt ].fileName = GetPathFromResources( assetBundleData.gameAssets[ i ].bundleName );
				downloadList[ sumCnt ].hash = Hash128.Parse( assetBundleData.gameAssets[ i ].hash );
				downloadList[ sumCnt ].isResidentMemory = assetBundleData.gameAssets[ i ].isResident > 0 ? true : false;
				downloadList[ sumCnt ].category = (CategoryType)assetBundleData.gameAssets[ i ].category;
				sumCnt++;
			}
		}

		// キャッシュディレクトリ内に保存されているアセットの情報を取得
		GetDeployedResourceList();

		foreach( DownloadList downloadData in downloadList )
		{
			string url = downloadData.url;
			string keyUrl = downloadData.keyUrl;
			bool isServer = CheckServerResource( downloadData.category );
			List<CacheData> alreadyCachedDataList = GetNotUpdateResource( downloadData.keyUrl, downloadData.assetbundleName, downloadData.fileName, downloadData.hash );		// ファイル名とハッシュが一致するキャッシュ済みデータを取得

			if( alreadyCachedDataList != null && 0 < alreadyCachedDataList.Count )
			{
				foreach( CacheData alreadyCachedData in alreadyCachedDataList )
				{
					if( alreadyCachedData.isAccessed )
					{
						// Dictionary書き出し用
						CacheData writeData = new CacheData( alreadyCachedData );
						Hash128 hash = Hash128.Parse( alreadyCachedData.hash );
						ResourceManager.Instance.AddResource(
							isServer,							// Resourcesフォルダ配下にあるアセットかどうか
							alreadyCachedData.objectType,		// ダウンロードしたアセットの種類
							alreadyCachedData.assetbundleName,	// ダウンロードしたアセットのアセットバンドル名
							url,								// ダウンロードしたURL
							alreadyCachedData.originalFileName,	// アセットのオリジナルの名前
							hash,								// アセットのハッシュ
							alreadyCachedData.dependencies		// 依存アセットバンドル配列
							);
						AddResourceForList( keyUrl, writeData );
					}
				}

				if( downloadData.isResidentMemory )
				{
					while( !Caching.ready
						|| !Caching.enabled )
					{
						yield return null;
					}
					AssetBundleLoader abLoader = new AssetBundleLoader( downloadData.url, downloadData.hash );

					yield return abLoader.Load();
					AssetBundle bundle = abLoader.assetBundle;
					if( abLoader.isError || bundle == null )
					{
						Debug.LogWarning( "AssetBundle Error : " + downloadData.url );
					}
					else
					{
						// メモリに常駐するアセットを登録する
						UnityEngine.Object[] assets = bundle.LoadAllAssets();
						foreach( var asset in assets )
						{
							RegistResource( downloadData, bundle, asset );
						}
					}
				}
			}
			else
			{
				needDonwloadList.Add( downloadData );
			}
		}

		if(0 == needDonwloadList.Count)
		{
			// 既にダウンロード済みのアセットを保持する
			UpdateDeployedResourceList();
		}
	}

	// ダウンロードリストの中にダウンロードが必要なアセットバンドルが存在するかを確認する
	public bool CheckNeedDownload()
	{
		return 0 < needDonwloadList.Count;
	}

	// (キャッシュディレクトリ内に保存されている)ダウンロードリストの中にある未ダウンロードの
	// アセットバンドルを全部落とす
	public void StartAllDownload()
	{
		StartCoroutine(DownloadProcess());
	}

	// アセットバンドルを取得する処理
	private IEnumerator DownloadProcess()
	{
		yield return StartCoroutine(DownloadFiles());
		// 個別ダウンロードが行われていたら待機する。
		while(isDownloadingAlone)
		{
			yield return null;
		}

		if(allFileNum != downloadedFileNum)
		{
			errorCallback();
		}
		else
		{
			Application.targetFrameRate = -1;
			completeCallback();
		}
	}

	// 実ダウンロードメソッド
	private IEnumerator DownloadFiles()
	{
		//ダウンロードしたアセットの数を保持
		downloadedFileNum = 0;
		allFileNum = needDonwloadList.Count;

		while( !Caching.ready ||
			   !Caching.enabled )
		{
			yield return null;
		}

		// AssetBundleManifestの取得
		// この情報はプラットフォーム毎に再ビルドする必要がある。
		string abManifestURL = string.Format("{0}{1}/{2}/{3}",
			assetbundlesRootUrl,
			platformType.ToString(),
			appVersion,
			MANIFEST_URL);
		AssetBundleLoader manifestLoader = new AssetBundleLoader(abManifestURL);
		yield return manifestLoader.LoadManifest();

		abManifest = manifestLoader.abManifest;
		if(abManifest == null)
		{
			Debug.LogWarning("Error : Failed to get the AssetBundle Manifest.");
		}

		foreach( DownloadList downloadData in needDonwloadList )
		{
			// 個別ダウンロードの進行中か確認する。
			while(isDownloadingAlone)
			{
				yield return null;
			}

			if(alreadyDownloadedList.Contains(downloadData.url))
			{
				downloadedFileNum++;
				continue;
			}

			while(!Caching.ready || !Caching.enabled)
			{
				yield return null;
			}

			AssetBundleLoader abLoader = new AssetBundleLoader(downloadData.url, downloadData.hash);
			yield return abLoader.Load();											// ここでAssetのロードを実施している

			AssetBundle bundle = abLoader.assetBundle;
			if( abLoader.isError )
			{
				yield break;
			}
			else if( bundle == null )
			{
				yield break;
			}

			alreadyDownloadedList.Add(downloadData.url);

			// ステージを構成するシーンを登録
			if(bundle.isStreamedSceneAssetBundle == true)
			{
				string[] sceneList = bundle.GetAllScenePaths();
				ResourceManager.Instance.SetMainScene(Path.GetFileNameWithoutExtension(sceneList[0]));

				downloadedFileNum++;
				bundle.Unload(false);
				DestroyImmediate(bundle);

				yield return null;
				continue;
			}

			string objectName = Path.GetFileName(bundle.name);

			GameObject prefabObj = bundle.LoadAsset<GameObject>(objectName);					// アセットバンドルの中から名前で指定してアセットを取得

			if(null != prefabObj)
			{
				RegistResource(downloadData, bundle, prefabObj);
			}
			else
			{
				// アセットを含んでいない。Shaderバンドル
				UnityEngine.Object[] assets = bundle.LoadAllAssets();											// アセットバンドルに含まれるすべてのアセットを取得
				for(int i = 0; i < assets.Length; i++)
				{
					RegistResource(downloadData, bundle, assets[i]);
				}
			}

			downloadedFileNum++;

			if( !downloadData.isResidentMemory )
			{
				bundle.Unload( true );
				DestroyImmediate( bundle, true );
			}
			bundle = null;
			yield return null;
		}

		// 既にダウンロード済みのアセットを保持する
		UpdateDeployedResourceList();
	}

	// リソース登録
	private void RegistResource(DownloadList downloadData, AssetBundle bundle, UnityEngine.Object asset)
	{
		bool isServer = CheckServerResource(downloadData.category);

		string[] dependencies = null;
		if(abManifest != null)
		{
			dependencies = abManifest.GetDirectDependencies(downloadData.assetbundleName);
		}

		// リソースを管理配列に登録
		Type assetType = asset.GetType();
		bool isRegistSuccess = ResourceManager.Instance.AddResource(
			isServer,					// Resourcesフォルダ配下にあるアセットかどうか
			assetType,					// ダウンロードしたアセットの種類
			downloadData.assetbundleName,	// ダウンロードしたアセットのアセットバンドル名
			downloadData.url,				// ダウンロードしたURL
			asset.name,					// アセットのオリジナルの名前
			downloadData.hash,			// アセットのハッシュ
			dependencies				// 依存アセットバンドル配列
		);

		if(isRegistSuccess)
		{
			// ダウンロードしたリストに登録
			AddDeployResourceList(downloadData, dependencies, asset);

			// アセットバンドルがメモリ常駐するかどうか
			if(downloadData.isResidentMemory)
			{
				ResourceManager.Instance.KeepBundleData(
					isServer,
					assetType,
					downloadData.assetbundleName,
					asset.name,
					asset,
					bundle,
					"ResidentAsset"
					);
			}
		}
	}

	private bool CheckServerResource(CategoryType category)
	{
		switch(category)
		{
		case CategoryType.GameData:
			return false;
		case CategoryType.ServerImage:
		case CategoryType.ServerSound:
			return true;
		default:
			return false;
		}
	}

	//-----------------------------------------------------------------------
	// 個別ダウンロードメソッド
	public IEnumerator RequestDownload(ResourceType type, string id)
	{
		isDownloadingAlone = true;

		yield return StartCoroutine(DownloadAloneFiled(type, id));

		isDownloadingAlone = false;
	}

	private IEnumerator DownloadAloneFiled(ResourceType type, string id)
	{
		// サーバーから取得したバンドルデータからダウンロード対象を検索する。
		int resourceID = int.Parse(id);
		DownloadList downloadData = new DownloadList();
		string urlPrefix = string.Empty;

		AssetBundleData.Bundles[] bundleList = null;
		switch(type)
		{
		case ResourceType.images:
			bundleList = assetBundleData.serverImages;
			urlPrefix = "image";
			break;
		case ResourceType.sounds:
			bundleList = assetBundleData.serverSounds;
			urlPrefix = "sound";
			break;
		default:
			Debug.LogWarning("DownloadManager::DownloadAloneFiled() type error = "+type);
			break;
		}

		for(int i = 0; i < bundleList.Length; ++i)
		{
			if(bundleList[i].id == resourceID)
			{
				downloadData.fileName = bundleList[i].bundleName;
				downloadData.hash = Hash128.Parse(bundleList[i].hash);
				downloadData.isResidentMemory = (bundleList[i].isResident > 0) ? true : false;
				downloadData.category = (CategoryType)bundleList[i].category;
				break;
			}
		}

		downloadData.assetbundleName = id;
		downloadData.url = string.Format("{0}{1}/{2}/Updatable/{3}/{4}{5}",
			assetbundlesRootUrl,
			platformType.ToString(),
			appVersion,						// サーバー負荷対策として指定する
			type.ToString(),
			urlPrefix,
			id);

		downloadData.keyUrl = string.Format("{0}{1}/Updatable/{2}/{3}{4}",
			assetbundlesRootUrl,
			platformType.ToString(),
			type.ToString(),
			urlPrefix,
			id);

		// 既にダウンロード済み確認
		if(alreadyDownloadedList.Contains(downloadData.url))
		{
			Debug.Log("Already downloaded url = "+downloadData.url);
			yield break;
		}

		// キャッシュの準備が完了するまで待機
		while(!Caching.ready || !Caching.enabled)
		{
			yield return null;
		}

		// アセットバンドルのロードとキャッシュ登録
		AssetBundleLoader abLoader = new AssetBundleLoader(downloadData.url, downloadData.hash);
		yield return abLoader.Load();

		// アセットバンドルを取得
		AssetBundle bundle = abLoader.assetBundle;
		if( bundle == null )
		{
			Debug.LogWarning( "AssetBundle Error : " + downloadData.url );
			yield break;
		}

		alreadyDownloadedList.Add(downloadData.url);

		// アセットバンドルに含まれる全てのアセットを登録する
		UnityEngine.Object[] assets = bundle.LoadAllAssets();
		if( assets != null )
		{
			foreach( var asset in assets )
			{
				Type assetType = asset.GetType();
				ResourceManager.Instance.AddResource(
					true,							// Resourcesフォルダ配下にあるアセットかどうか
					assetType,						// ダウンロードしたアセットの種類
					downloadData.assetbundleName,	// ダウンロードしたアセットのアセットバンドル名
					downloadData.url,				// ダウンロードしたURL
					asset.name,						// アセットのオリジナルの名前
					downloadData.hash,				// アセットのハッシュ
					null							// ダウンロードした依存関係のリスト(依存アセットバンドルの配列)
				);

				AddDeployResourceList(downloadData, null, asset);
			}
		}
		bundle.Unload(true);
		DestroyImmediate(bundle, true);
		bundle = null;
	}

	// Resources からの相対パスを取得しつつ、拡張子を削除
	private string GetPathFromResources(string str)
	{
		// Resources以下のパス取得
		str = Regex.Replace(str, @"^.*Resources/", string.Empty);
		str = string.Format("{0}/{1}",
			Path.GetDirectoryName(str),
			Path.GetFileNameWithoutExtension(str));

		str = str.StartsWith("/") ? str.Remove(0, 1) : str;
		return str;
	}

	// 既にダウンロード済みのアセットを保持する
	private void GetDeployedResourceList()
	{
		deployedResourceData = new Dictionary<string, List<CacheData>>();
		if( File.Exists( ConstantValue.Common.CacheResourceListFilePath ) )
		{
			try
			{
				using( FileStream fs = new FileStream( ConstantValue.Common.CacheResourceListFilePath, FileMode.Open, FileAccess.Read ) )
				using( BinaryReader reader = new BinaryReader( fs ) )
				{
					if( reader.ReadString() != CACHE_FILE_FORMAT )
					{
						return;
					}

					int keyCount = reader.ReadInt32();
					for( int i = 0; i < keyCount; i++ )
					{
						string key = reader.ReadString();
						int dataCount = reader.ReadInt32();
						List<CacheData> dataList = new List<CacheData>();
						for( int j = 0; j < dataCount; j++ )
						{
							dataList.Add( CacheData.Read( reader ) );
						}
						deployedResourceData[ key ] = dataList;
					}
				}
			}
			catch( Exception )
			{
				// 読み込めないキャッシュリストは破棄して再ダウンロードさせる
				deployedResourceData = new Dictionary<string, List<CacheData>>();
			}
		}
	}

	// 既にダウンロード済みのアセットを保持する
	private void AddDeployResourceList(DownloadList downloadList, string[] dependencies, UnityEngine.Object asset)
	{
		// ダウンロードリスト情報をキャッシュディレクトリに保存する為に、リストに保持
		CacheData deployResource = new CacheData();
		deployResource.assetbundleName = downloadList.assetbundleName;
		deployResource.fileName = downloadList.fileName;
		deployResource.hash = downloadList.hash.ToString();
		deployResource.isResidentMemory = downloadList.isResidentMemory;
		deployResource.objectType = asset.GetType();							// アセットのオブジェクトのタイプ
		deployResource.fileType = deployResource.objectType.Name;				// オブジェクトのタイプの名前
		deployResource.originalFileName = asset.name;
		if( dependencies != null ) deployResource.dependencies = dependencies.Clone() as string[];

		AddResourceForList(downloadList.keyUrl, deployResource);
	}

	// キャッシュディレクトリ内に保存されている未アップデートのアセット情報リストを取得
	private List<CacheData> GetNotUpdateResource(string url, string assetName, string fileName, Hash128 hash)
	{
		// 該当するAssetBundleがない場合、空のリストを返す
		List<CacheData> deployResourceList = new List<CacheData>();

		if(!deployedResourceData.ContainsKey(url))
		{
			return deployResourceList;
		}

		// デプロイ済みデータの取得
		List<CacheData> alreadyDataList = deployedResourceData[url];
		foreach(CacheData alreadyData in alreadyDataList)
		{
			// ファイル名とハッシュが一致するものを取得
			Hash128 hash128 = Hash128.Parse(alreadyData.hash);
			if(alreadyData.fileName == fileName && hash128 == hash)
			{
				CacheData writeData = new CacheData();
				writeData = alreadyData;

				deployResourceList.Add(writeData);
			}
		}

		return deployResourceList;
	}

	// 既にダウンロード済みのアセットを保持する
	private void UpdateDeployedResourceList()
	{
		using( FileStream fs = new FileStream( ConstantValue.Common.CacheResourceListFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite ) )
		using( BinaryWriter writer = new BinaryWriter( fs ) )
		{
			writer.Write( CACHE_FILE_FORMAT );
			writer.Write( deployedResourceDataForWrite.Count );
			foreach( KeyValuePair<string, List<CacheData>> pair in deployedResourceDataForWrite )
			{
				writer.Write( pair.Key );
				writer.Write( pair.Value.Count );
				foreach( CacheData data in pair.Value )
				{
					data.Write( writer );
				}
			}
		}
	}

	// 辞書に登録
	private void AddResourceForList(string url, CacheData resource)
	{
		bool isContained = deployedResourceDataForWrite.ContainsKey(url);
		if( isContained ) //URLが辞書にあったら
		{
			List<CacheData> values = deployedResourceDataForWrite[url];
			values.Add(resource);
			deployedResourceData[url] = values;
		}
		else
		{
			List<CacheData> values = new List<CacheData>();
			values.Add(resource);
			deployedResourceDataForWrite[url] = values;
		}
	}
}
