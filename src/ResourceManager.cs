/*
 * Keeps loaded AssetBundles, and the assets taken from them, in per-category caches so later
 * requests reuse them, and releases them by page or all at once. A CacheKeeper holds two things: a
 * table, filled through AddResource, that maps a bundle name to its url, hash, asset name, type
 * and dependency names; and a list of loaded bundle/asset entries tagged with a page name.
 * CacheManager<T> and SpriteCacheManager read the table, load the dependencies first, reuse or
 * load the bundle and then the asset, and record the result in the list under the current page.
 * Awake builds three keepers (server images, server audio and game resources), and each public
 * getter is routed to the managers that share them. Names missing from a table fall back to
 * Resources.Load. ResetCache empties all three keepers, while StartKeepBundle and
 * ReleaseKeepBundle scope game-resource entries to a page.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// The caches live in static fields that Awake fills only on the instance SingletonMonoBehaviour
/// reports as Instance, so every getter works through that one instance's setup.
/// </summary>
public class ResourceManager : SingletonMonoBehaviour<ResourceManager>
{
    #region Private Classes
    /// <summary>
    /// One table entry describing where a bundle lives and which asset to take from it. Only
    /// CacheKeeper.AddCacheData creates these, and the managers read one before any load.
    /// </summary>
    private class CacheFileUrl
    {
        /// <summary>
        /// Type used when this entry is loaded as a dependency; a direct request uses the calling
        /// manager's own T instead.
        /// </summary>
        public Type type;

        public string assetBundleName;      // 呼び出し時の名称(Key)
        public string assetName;            // アセットの名称
        public string url;                  // アセットバンドルのurl
        public Hash128 hash;                // アセットバンドルのhash値
        /// <summary>
        /// Null when no dependencies were given. Otherwise it holds a copy of the caller's array,
        /// and each name is walked recursively before this bundle loads.
        /// </summary>
        public string[] dependencies;       // 依存関係
    }

    // Unity5.2以前の文字列キャッシュの代替え
    private class KeepBundle
    {
        /// <summary>
        /// The three-argument SearchAsset compares this value, so the same bundle and asset name
        /// can be kept and found separately per type.
        /// </summary>
        public Type type;

        public string assetBundleName;      // アセットバンドルの名称
        public string assetName;            // アセットバンドルのassetName
        public UnityEngine.Object asset;    // アセットの実体
        public AssetBundle bundle;          // アセットバンドルの実体
        public string pageName;             // ページ名（デフォルトでは、生成時のページ名）
    }

    // キャッシュの保持
    private class CacheKeeper
    {
    	// Public Method
    	public CacheKeeper()
        {
            // 生成
            currentPageName = null;
            pageList = new List<string>();
            keepBundleList = new List<KeepBundle>();
            // The table matches bundle names case-insensitively, but SearchBundle and SearchAsset
            // compare the kept list with ==, which is case-sensitive.
            cacheTable = new Dictionary<string, CacheFileUrl>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs Reset when the garbage collector finalizes the keeper, then drops the collections.
        /// </summary>
        ~CacheKeeper()
        {
            // リセット
            Reset();

            // 破棄
            keepBundleList = null;
            pageList = null;
            cacheTable = null;

            currentPageName = null;
        }

    	// リセット
        public void Reset()
        {
            // preload以外のKeepされているアセットをアセットバンドルごとすべて開放
            if (null != keepBundleList)
            {
                // Unlike ReleaseKeepBundle, this path unloads with true, so objects loaded from
                // every kept bundle are destroyed as well, even if they are still referenced
                // elsewhere.
                foreach (var bundle in keepBundleList)
                {
                    if (null != bundle.asset)
                    {
                        //Destroyだとすぐに消えてくれないので、DestroyImmediate
                        DestroyImmediate(bundle.asset, true);
                        bundle.asset = null;
                    }
                
                    if (null != bundle.bundle)
                    {
                        //アセットバンドルからDestroymage()でメモリから消去した場合、
                        //ImageやSpriteにreferenceの接続が切れて生成できなくなるため、ここで消しておく
                        bundle.bundle.Unload(true);
                        //Destroyでは消えてくれない（ガベージ化されるだけ）ので、DestroyImmediate
                        DestroyImmediate(bundle.bundle, true);
                        bundle.bundle = null;
                    }
                }

                keepBundleList.Clear();
            }

            // ページ名&アセットバンドル名・ファイル・hash値の文字列を消去
            if (null != pageList)
            {
                pageList.Clear();
            }
            if (null != cacheTable)
            {
                // With the table empty, every getter on this keeper falls back to Resources.Load
                // until AddResource registers the bundles again.
                cacheTable.Clear();
            }
            currentPageName = null;
        }

        // キャッシュテーブルにアセットバンドル情報登録（DownloadManagerから呼び出し）
        public bool AddCacheData(Type resourceType, string assetBundleName, 
            string url, string fileName, Hash128 hash, string[] dependencies)
        {
            // すでにチェック済みだが、念のため
            if (cacheTable.ContainsKey(assetBundleName))
            {
                // A duplicate name leaves the existing entry untouched and reports false;
                // AddResource does not look at this result.
                return false;
            }

            CacheFileUrl data = new CacheFileUrl();
            data.type = resourceType;
            data.assetBundleName = assetBundleName;
            data.assetName = fileName;
            data.url = url;
            data.hash = hash;
            if (null != dependencies)
            {
                // Cloned so that later changes to the caller's array do not alter the stored
                // dependency list.
                data.dependencies = dependencies.Clone() as string[];
            }

            cacheTable.Add(assetBundleName, data);

            return true;
        }

        // アセットバンドルがキャッシュに存在するか（dependenciesのチェックでDownloadManagerから呼び出し）
        public bool IsExistCache(string assetBundleName)
        {
            return cacheTable.ContainsKey(assetBundleName);
        }

        // キャッシュテーブルよりアセットバンドル情報取得
        public CacheFileUrl GetCache(string assetBundleName)
        {
            // Returns null for an unknown name, which the managers treat as the cue to load from
            // Resources or to skip a dependency.
            if (cacheTable.ContainsKey(assetBundleName))
            {
                return cacheTable[assetBundleName];
            }
            return null;
        }

        // 開いたページの+Cloneを削除して、現在ページに切り替え
        public void StartKeepBundle(string pageName)
        {
            // Strips the suffix Unity adds to the names of instantiated objects, so
            // "TitlePage(Clone)" and "TitlePage" name the same page. pageName must not be null.
            currentPageName = pageName.Replace("(Clone)", string.Empty);
            // Pages stack in the order they are opened. Duplicates are allowed, and
            // ReleaseKeepBundle removes only the first match.
            pageList.Add(currentPageName);
        }

        // キャッシュに保管してあるページ名のアセットを削除
        public void ReleaseKeepBundle(string pageName)
        {
            string releasePageName = pageName.Replace("(Clone)", string.Empty);

            // Walks backwards so that RemoveAt does not shift the indices still to be visited.
            for (int i = (keepBundleList.Count - 1); 0 <= i; --i)
            {
                if (releasePageName == keepBundleList[i].pageName)
                {
                    // 複数アセットがバンドルされているケースを確認
                    bool checkDuplicateFlag = CheckDuplicateBundle(i);

                    if (false == checkDuplicateFlag)
                    {
                        // 消去前に一度空にして、参照を削除しておく（アセットバンドルからアセットを削除後の参照に利用）
                        keepBundleList[i].asset = null;

                        if (null != keepBundleList[i].bundle)
                        {
                            // Unload(false) frees the bundle's own data but leaves assets already
                            // loaded from it alive, so objects still used by the page are not
                            // destroyed.
                            keepBundleList[i].bundle.Unload(false);
                            DestroyImmediate(keepBundleList[i].bundle, false);
                            keepBundleList[i].bundle = null;
                        }
                    }

                    keepBundleList.RemoveAt(i);
                }
            }

            pageList.Remove(releasePageName);

            if (1 < pageList.Count)
            {
                currentPageName = pageList[pageList.Count - 1];
            }
            else
            {
                currentPageName = null;
            }
        }

        // 重複した同名アセットバンドルが削除されないようにチェック

        private bool CheckDuplicateBundle(int nowIndex)
        {
            // Checks every other index, including entries that belong to other pages. For example,
            // with entries [A on page1, A on page2], releasing page2 finds index 0 and keeps
            // bundle A loaded.
            for (int i = (keepBundleList.Count - 1); 0 <= i; --i)
            {
                if (nowIndex == i) { continue; }
                if (keepBundleList[nowIndex].assetBundleName == keepBundleList[i].assetBundleName)
                {
                    return true;
                }
            }
            return false;
        }

        // アセットバンドル生成時に同時にリストに登録。
        public void KeepBundleData(Type type, string assetBundleName, string assetName,
                UnityEngine.Object asset, AssetBundle bundle, string pageName = null)
        {
            KeepBundle cache = new KeepBundle();
            cache.type = type;
            cache.assetBundleName = assetBundleName;            // アセットバンドル名
            cache.assetName = assetName;                                 // アセット名（ファイル名）
            cache.asset = asset;                                // 空の時
            cache.bundle = bundle;                              // 実体
            // A null or empty pageName tags the entry with the most recently started page, or with
            // null if no page is current. ReleaseKeepBundle never matches a null tag, so Reset is
            // the only way to remove those entries.
            cache.pageName = (string.IsNullOrEmpty(pageName)) ? currentPageName : pageName;
            // Entries are appended without a duplicate check, so each GetAsset call adds another
            // entry for the same asset.
            keepBundleList.Add(cache);
        }

        // アセットバンドルをカレントページから、全ページ検索
        public AssetBundle SearchBundle(string assetBundleName)
        {
        	// Returns the first kept entry with this exact bundle name whose bundle is still set,
        	// whatever page it belongs to.
        	int cnt = keepBundleList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                if (assetBundleName == keepBundleList[i].assetBundleName)
                {
                    AssetBundle bundle = keepBundleList[i].bundle;
                    if (null != bundle)
                    {
                        return bundle;
                    }
                }
            }
            return null;
        }

        // アセットを検索
        public UnityEngine.Object SearchAsset(string assetBundleName, string assetName)
        {
            // Matches on bundle name and asset name only, which suits dependencies whose type
            // comes from the table. An entry counts only while both its bundle and its asset are
            // still set.
            int cnt = keepBundleList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                if (assetBundleName == keepBundleList[i].assetBundleName &&
                	assetName == keepBundleList[i].assetName)
                {
                    // バンドルごと存在するかチェック
                    if (null != keepBundleList[i].bundle)
                    {
                        if (null != keepBundleList[i].asset)
                        {
                            return keepBundleList[i].asset;
                        }
                    }
                }
            }
            return null;
        }

        // アセットを検索
        public UnityEngine.Object SearchAsset(string assetBundleName, string assetName, Type type)
        {
        	int cnt = keepBundleList.Count;
            for (int i = 0; i < cnt; ++i)
            {
                if (assetBundleName == keepBundleList[i].assetBundleName &&
                	assetName == keepBundleList[i].assetName && 
                    type == keepBundleList[i].type)
                {
                    // バンドルごと存在するかチェック
                    if (null != keepBundleList[i].bundle)
                    {
                        if (null != keepBundleList[i].asset)
                        {
                            return keepBundleList[i].asset;
                        }
                    }
                }
            }
            return null;
        }

    	// Private Member Variables
	    private string currentPageName;
        private List<string> pageList = null;
        private List<KeepBundle> keepBundleList = null;     // アセトバンドル情報を保管
        private Dictionary<string, CacheFileUrl> cacheTable = null;
    }
    
    // アセットバンドルの保持クラス
    private class CacheManager<T> where T : UnityEngine.Object
    {
        /// <summary>
        /// typeName is used only in log messages.
        /// </summary>
        public CacheManager(CacheKeeper cacheKeeper)
        {
            typeName = typeof(T).ToString();
            this.cacheKeeper = cacheKeeper;
        }

        // キャッシュが無い場合、アセットバンドルからロードする⇒作ったアセットバンドルはキャッシュする
        public T GetAsset(string assetBundleName)         // ロード処理で使用するbundleのurl
        {
            // Resolves in this order: table entry, dependencies, bundle (kept, or loaded by
            // AssetBundleLoader.LoadSync), asset (kept, or loaded from the bundle). It then
            // records the result under the current page.
            T asset = null;

            // 既にキャッシュされているかを確認
            CacheFileUrl cache = cacheKeeper.GetCache(assetBundleName);
            if (null == cache)
            {
                // キャッシュにない場合は、直接Resourcesフォルダからロード、キャッシュには保持しない
                Debug.LogWarning(assetBundleName + " is not exist in cacheTable");
		        // The Resources.Load result is returned without being kept, so neither page
		        // release nor Reset touches it.
		        return Resources.Load<T>(assetBundleName);
            }
            
            // アセットバンドルに依存関係があった場合には開放処理も含めて依存アセットバンドルを追加する。
            if (null != cache.dependencies)
            {
                // Dependencies are loaded and kept before the main bundle, so assets that
                // reference them can resolve when they load.
                foreach (string assetBundleName2 in cache.dependencies)
                {
                    LoadDependentAssets(assetBundleName2);
                }
            }

            // 既にアセットバンドルがキャッシュされているか
            AssetBundle bundle = cacheKeeper.SearchBundle(cache.assetBundleName);
            if (null == bundle)
            {
                // ファイルがキャッシュされていない場合は、ダウンロードフォルダからファイルをロード
                bundle = AssetBundleLoader.LoadSync(cache.url, cache.hash);
                if (null == bundle)
                {
	                Debug.LogWarning("Already exist " + typeName + " cacheTable = " + assetBundleName);
                    // Returning null here lets callers such as GetTexture go on to the next
                    // manager.
                    return null;
                }
            }

            // 既にアセットがキャッシュされているか
            asset = (T)cacheKeeper.SearchAsset(cache.assetBundleName, cache.assetName, typeof(T));
            if (null == asset)
            {
                // キャッシュされていない場合はBundleから読み込む
                asset = (T)LoadBundleObject(bundle, cache.assetName, typeof(T));
            }
            if (null == asset)
            {
                Debug.LogWarning(typeName + " is not exist = " + assetBundleName);
                return null;
            }

            // ページと紐づかせて参照が残るようにする
            cacheKeeper.KeepBundleData(typeof(T), cache.assetBundleName, cache.assetName, asset, bundle);

            return asset;
        }
        
        // 依存たアセットバンドルをあらかじめロードしておく
        private void LoadDependentAssets(string assetBundleName)
        {
            // Recurses depth-first through the dependency names, so deeper dependencies are kept
            // first. An unknown name is logged and skipped.
            CacheFileUrl cache = cacheKeeper.GetCache(assetBundleName);
            if (null == cache)
            {
                Debug.LogWarning(assetBundleName + " is not exist in cacheTable");
                return;
            }

            if (null != cache.dependencies)
            {
                foreach (string assetBundleName2 in cache.dependencies)
                {
                    LoadDependentAssets(assetBundleName2);
                }
            }

            // Uses the type recorded in the table, because a dependency's asset type need not be
            // T.
            Type type = cache.type;
            string typeName = type.ToString();
            AssetBundle bundle = cacheKeeper.SearchBundle(cache.assetBundleName);
            if (null == bundle)
            {
                bundle = AssetBundleLoader.LoadSync(cache.url, cache.hash);
                if (null == bundle)
                {
                    Debug.LogWarning("Already exist " + typeName + " cacheTable = " + assetBundleName);
                    return;
                }
            }

            // Untyped search, so any kept entry with these names is reused whatever its type.
            UnityEngine.Object asset = cacheKeeper.SearchAsset(cache.assetBundleName, cache.assetName);
            if (null == asset)
            {
                asset = LoadBundleObject(bundle, cache.assetName, cache.type);
                if (null == asset)
                {
                    Debug.LogWarning(cache.assetName + " is not exist = " + assetBundleName);
                    return;
                }
            }

            // Each call appends another entry, so a dependency shared by many assets gains one
            // entry per request.
            cacheKeeper.KeepBundleData(cache.type, cache.assetBundleName, cache.assetName, asset, bundle);
        }

        // ResourceRequestのコールバック
        private UnityEngine.Object LoadBundleObject(AssetBundle bundles, string assetName, System.Type type)
        {
            // AssetBundle.LoadAsset loads synchronously and returns null when no asset of that
            // name and type exists.
            return bundles.LoadAsset(assetName, type);
        }

        // Private members
        private string typeName;
        private CacheKeeper cacheKeeper;
    }

    // Spirteデータのキャッシュ管理
    // ・Texter2Dとは設計の仕方が異なるため作成
    private class SpriteCacheManager
    {
        /// <summary>
        /// Shares the keeper and the texture manager of its category, so textures loaded here are
        /// cached alongside those GetTexture returns.
        /// </summary>
        public SpriteCacheManager(CacheKeeper cacheKeeper, CacheManager<Texture2D> textureManager)
        {
            this.textureManager = textureManager;
            this.cacheKeeper = cacheKeeper;
            typeName = typeof(Sprite).ToString();
        }

        ///<summary>
        ///アセットバンドル名でスプライトを取得する
        ///■引数
        /// assetBundleName : アセットバンドルの名前
        ///</summary>
        public Sprite GetAsset(string assetBundleName)
        {
            Texture2D texture = null;
            CacheFileUrl cache = cacheKeeper.GetCache(assetBundleName);
            if (null == cache)
            {
                // キャッシュにない場合は、直接Resourcesフォルダからロード、キャッシュには保持しない
                texture = Resources.Load<Texture2D>(assetBundleName);
            }
            else
            {
                texture = textureManager.GetAsset(assetBundleName);
            }
            // Wraps the texture in a new Sprite on every call. The Sprite itself is not kept; only
            // the texture is.
            return CreateSprite(texture);
        }

        ///<summary>
        ///アセットバンドル名でスプライトを取得する
        ///■引数
        /// assetBundleName : アセットバンドルの名前
        /// assetName : アセットの名前
        ///</summary>
        public Sprite GetAsset(string assetBundleName, string assetName)
        {
            Sprite asset = null;

            CacheFileUrl cache = cacheKeeper.GetCache(assetBundleName);
            if (null == cache)
            {
                // With no table entry, the two names are joined into a Resources path; for
                // example, "chara" and "face01" become "chara/face01" with the platform separator.
                // That path is then loaded as a texture and wrapped.
                string path = Path.Combine(assetBundleName, assetName);
                return GetAsset(path);
            }
            else
            {
                AssetBundle bundle = cacheKeeper.SearchBundle(cache.assetBundleName);
                if (null == bundle)
                {
                    // ファイルがキャッシュされていない場合は、ダウンロードフォルダからファイルをロード
                    bundle = AssetBundleLoader.LoadSync(cache.url, cache.hash);
                    if (null == bundle)
                    {
                        Debug.LogWarning("Already exist " + typeName + " cacheTable = " + assetBundleName);
                        return null;
                    }
                }

                // Searches by sprite name within the bundle, so one bundle can supply many named
                // sprites, each kept separately.
                asset = (Sprite)cacheKeeper.SearchAsset(cache.assetBundleName, assetName, typeof(Sprite));
                if (null == asset)
                {
                    // キャッシュされていない場合はBundleから読み込む
                    asset = (Sprite)LoadBundleObject(bundle, assetName, typeof(Sprite));
                
                    if (null == asset)
                    {
                        Debug.LogWarning(assetName + " is not exist = " + assetBundleName);
                        return null;
                    }
                }
                
                // ページと紐づかせて参照が残るようにする
                cacheKeeper.KeepBundleData(typeof(Sprite), cache.assetBundleName, assetName, asset, bundle);
            }

            return asset;
        }

        // ResourceRequestのコールバック
        private UnityEngine.Object LoadBundleObject(AssetBundle bundles, string assetName, Type type)
        {
            return bundles.LoadAsset(assetName, type);
        }
        
        // スプライト生成
        private Sprite CreateSprite(Texture2D texture)
        {
            if (null == texture)
            {
                return null;
            }
            // Covers the whole texture with the pivot at its centre; for example, a 256x128
            // texture gives a 256x128 rect with pivot (0.5, 0.5).
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = texture.name;
            return sprite;
        }

        // Private members
        private string typeName;
        private CacheKeeper cacheKeeper;
        private CacheManager<Texture2D> textureManager;
    }
    #endregion

    #region Constant Declaration

    /// <summary>
    /// Static, so the scene name set by SetMainScene is shared across instances.
    /// </summary>
    private static string mainSceneName = null;
    #endregion

    #region Private Member Variables

    /// <summary>
    /// Set to true in Awake and never changed here, so the prefab getters use bundles whenever the
    /// active scene is not TopScene.
    /// </summary>
    private bool useAssetBundle;    // アセットバンドルを使用するか
    #endregion
  
    #region Private Static Member Variables

    // キャッシュデータの管理（サーバー）
    private static CacheKeeper serverImageCacheKeeper = null;   // サーバーの画像キャッシュ保管
    private static CacheKeeper serverAudioCacheKeeper = null;   // サーバーの音声キャッシュ保管
    private static CacheKeeper gameResourceCacheKeeper = null;  // ゲーム画面のキャッシュ保管
    // 画像形式のキャッシュ
    private static CacheManager<Texture2D> serverTextureManager = null;    // サーバー画像用
    /// <summary>
    /// Server sprites share serverImageCacheKeeper with serverTextureManager.
    /// </summary>
    private static SpriteCacheManager serverSpriteManager = null;          // サーバー画像用
    private static CacheManager<AudioClip> serverAudioManager = null;      // サーバー音声用  
    // ゲームリソース データのキャッシュ
    private static CacheManager<Texture2D> textureManager = null;
    /// <summary>
    /// All game-resource managers share one keeper, so page release and dependency lookups span
    /// every type.
    /// </summary>
    private static SpriteCacheManager spriteManager = null;
    private static CacheManager<AudioClip> audioManager = null;
    private static CacheManager<AnimationClip> animationManager = null;
    private static CacheManager<Material> materialManager = null;
    private static CacheManager<Mesh> meshManager = null;
    private static CacheManager<GameObject> prefabManager = null;

    #endregion
  
    #region Public Properties（Optional）


    public bool UseAssetBundle
    {
        get { return useAssetBundle; }
    }


    #endregion

    #region Private Member Values

    /// <summary>
    /// Filled by SetMainScene and read by StartMainScene. Each SetMainScene call appends the full
    /// set of names again.
    /// </summary>
    List<string> mainSceneObjectList = new List<string>();

    #endregion

    #region Public Method

    // MonoBehaviourからの継承で、コンストラクタの代わりに使用
    void Awake()
    {
        // A second ResourceManager destroys itself before touching the static caches, so the
        // caches built by the first stay in place.
        if (this != ResourceManager.Instance)
        {
            // すでにインスタンスが存在する場合は、自分自身を破棄
            Destroy(gameObject);
            return;
        }

        // データの単一化に必要なため暫定
        serverImageCacheKeeper = new CacheKeeper();
        serverAudioCacheKeeper = new CacheKeeper();
        gameResourceCacheKeeper = new CacheKeeper();

        serverTextureManager = new CacheManager<Texture2D>(serverImageCacheKeeper);
        serverSpriteManager = new SpriteCacheManager(serverImageCacheKeeper, serverTextureManager);
        serverAudioManager = new CacheManager<AudioClip>(serverAudioCacheKeeper);
        // ゲームリソシース
        textureManager = new CacheManager<Texture2D>(gameResourceCacheKeeper);
        spriteManager = new SpriteCacheManager(gameResourceCacheKeeper, textureManager);
        audioManager = new CacheManager<AudioClip>(gameResourceCacheKeeper);
        animationManager = new CacheManager<AnimationClip>(gameResourceCacheKeeper);
        materialManager = new CacheManager<Material>(gameResourceCacheKeeper);
        meshManager = new CacheManager<Mesh>(gameResourceCacheKeeper);
        prefabManager = new CacheManager<GameObject>(gameResourceCacheKeeper);

        // Keeps the caches alive across scene loads; ResetCache is the way they are emptied.
        DontDestroyOnLoad(gameObject);

        // メインフローではアセットバンドルを強制的に使うため、Trueを設定
        useAssetBundle = true;
    }

    /// <summary>
    /// シーン切り替わりごとに呼ばれる関数
    /// </summary>
    public void ResetCache()
    {
        // The null checks let this run safely before Awake has created the keepers.
        if (null != serverImageCacheKeeper)
        {
            serverImageCacheKeeper.Reset();
        }
        if (null != serverAudioCacheKeeper)
        {
            serverAudioCacheKeeper.Reset();
        }
        if (null != gameResourceCacheKeeper)
        {
            gameResourceCacheKeeper.Reset();
        }
    }


    #region リソースキャッシュ登録
    /// <summary>
    /// 開始ページ名のアセット（アセットバンドル）を登録
    /// </summary>
    public void StartKeepBundle(string pageName)
    {
        // Only the game-resource keeper is page-scoped; entries in the server keepers are cleared
        // only by ResetCache.
        gameResourceCacheKeeper.StartKeepBundle(pageName);
    }
    /// <summary>
    /// 登録されているページ名のアセット（アセットバンドル）を破棄
    /// </summary>
    public void ReleaseKeepBundle(string pageName)
    {
        gameResourceCacheKeeper.ReleaseKeepBundle(pageName);
    }
    #endregion
    #region アセットバンドルキャッシュ
    /// <summary>
    /// DownloadManagerからキャッシュ情報が必要（アセットバンドルの）
    /// </summary>
    public bool AddResource(bool isServer, Type resourceType, string assetbundleName, string cacheFileUrl, 
                                string cacheFileName, Hash128 hash, string[] dependencies)
    {
        // Server Sprite and Texture2D entries go to the same image keeper, and server entries of
        // any other type are not stored. The method returns true in every case.
        if (isServer)
        {
            if (typeof(Sprite) == resourceType)
            {
                serverImageCacheKeeper.AddCacheData(resourceType, assetbundleName, cacheFileUrl, cacheFileName, hash, dependencies);
            }
            if (typeof(Texture2D) == resourceType)
            {
                serverImageCacheKeeper.AddCacheData(resourceType, assetbundleName, cacheFileUrl, cacheFileName, hash, dependencies);
            }
            if (typeof(AudioClip) == resourceType)
            {
                serverAudioCacheKeeper.AddCacheData(resourceType, assetbundleName, cacheFileUrl, cacheFileName, hash, dependencies);
            }
        }
        else
        {
            // Non-server entries of any type go to the shared game-resource keeper.
            gameResourceCacheKeeper.AddCacheData(resourceType, assetbundleName, cacheFileUrl, cacheFileName, hash, dependencies);
        }
        return true;
    }
    #endregion
    #region 部分ダウンロード対応
    /// <summary>
    /// アセットバンドルごとに生成されたデータを保管する
    /// </summary>
    /// <param name="assetBundleName">アセットバンドル名</param>
    /// <param name="assetName">アセットの実体名</param>
    /// <param name="asset">生成されたアセットの実体</param>
    /// <param name="bundle">アセットバンドルの実体</param>
    /// <param name="pageName">削除用ページ名</param>
    /// <returns></returns>
    public bool KeepBundleData(bool isServer, Type resourceType, string assetBundleName, string assetName,
                                UnityEngine.Object asset, AssetBundle bundle, string pageName)
    {

        // Only Texture2D and AudioClip honour isServer. AnimationClip and Material always go to
        // the game-resource keeper, and any other type is not kept and returns false.
        if (typeof(Texture2D) == resourceType)
        {
            if (isServer)
            {
                serverImageCacheKeeper.KeepBundleData(resourceType, assetBundleName, assetName, (Texture2D)asset, bundle, pageName);
            }
            else
            {
                gameResourceCacheKeeper.KeepBundleData(resourceType, assetBundleName, assetName, (Texture2D)asset, bundle, pageName);
            }

            return true;
        }

        if (typeof(AudioClip) == resourceType)
        {
            if (isServer)
            {
                serverAudioCacheKeeper.KeepBundleData(resourceType, assetBundleName, assetName, (AudioClip)asset, bundle, pageName);
            }
            else
            {
                gameResourceCacheKeeper.KeepBundleData(resourceType, assetBundleName, assetName, (AudioClip)asset, bundle, pageName);
            }

            return true;
        }
        
        if (typeof(AnimationClip) == resourceType)
        {
            gameResourceCacheKeeper.KeepBundleData(resourceType, assetBundleName, assetName, (AnimationClip)asset, bundle, pageName);

            return true;
        }
        
        if (typeof(Material) == resourceType)
        {
            gameResourceCacheKeeper.KeepBundleData(resourceType, assetBundleName, assetName, (Material)asset, bundle, pageName);

            return true;
        }
        
        return false;
    }
    #endregion
    #region スプライト取得
    /// <summary>
    /// スプライト取得
    /// </summary>
    public Sprite GetSprite(string assetBundleName)
    {
        // Tries the server image cache first. An unknown name there is still tried in Resources,
        // and only a null result from both reaches the game cache.
        Sprite sprite = serverSpriteManager.GetAsset(assetBundleName);
        if (null == sprite)
        {
            sprite = spriteManager.GetAsset(assetBundleName);
        }
        return sprite;
    }
    /// <summary>
    /// スプライト取得
    /// </summary>
    public Sprite GetSprite(string assetBundleName, string assetName)
    {
        // Uses only the game-resource sprites; server sprites are not consulted for this overload.
        return spriteManager.GetAsset(assetBundleName, assetName);
    }
    #endregion
    #region オーディオクリップ
    /// <summary>
    /// オーディオクリップ取得
    /// </summary>
    /// <returns></returns>
    public AudioClip GetAudioClip(string assetBundleName)
    {
        // Server audio is tried first, including its Resources fallback, before the game-resource
        // audio cache.
        AudioClip audio = serverAudioManager.GetAsset(assetBundleName);
        if (null == audio)
        {
            audio = audioManager.GetAsset(assetBundleName);
        }
        return audio;
    }
    #endregion
    #region テクスチャ
    /// <summary>
    /// テクスチャ取得
    /// </summary>
    public Texture2D GetTexture(string assetBundleName)
    {
        Texture2D texture = serverTextureManager.GetAsset(assetBundleName);
        if (null == texture)
        {
            texture = textureManager.GetAsset(assetBundleName);
        }

        return texture;
    }
    #endregion
    #region アニメーション
    /// <summary>
    /// アニメーション取得
    /// </summary>
    public AnimationClip GetAnimation(string assetBundleName)
    {
        return animationManager.GetAsset(assetBundleName);
    }
    #endregion
    #region マテリアル
    /// <summary>
    /// マテリアル取得
    /// </summary>
    public Material GetMaterial(string assetBundleName)
    {
        return materialManager.GetAsset(assetBundleName);
    }
    #endregion
    #region メッシュ
    /// <summary>
    /// メッシュ取得
    /// </summary>
    public Mesh GetMesh(string assetBundleName)
    {
        return meshManager.GetAsset(assetBundleName);
    }
    #endregion
    #region プレファブ取得
    /// <summary>
    /// プレハブ取得（アセットバンドルから）
    /// </summary>
    public GameObject GetPrefab(string assetBundleName)
    {
        // In TopScene, or when UseAssetBundle is false, the prefab is loaded from Resources
        // instead.
        if (UseAssetBundle)
        {
            if ("TopScene" != SceneManager.GetActiveScene().name)
            {
                GameObject original = prefabManager.GetAsset(assetBundleName);
                if (null == original)
                {
                    Debug.LogWarning("ResourceManager::GetPrefab() Not Exist File = " + assetBundleName);
                    return null;
                }

                // Instantiates at the prefab's own position and rotation; the cached original
                // stays as it is.
                GameObject instance = (GameObject)Instantiate(original, original.transform.position, original.transform.rotation);
                return instance;
            }
        }

        // Reached only in TopScene or when UseAssetBundle is false. A bundle miss in any other
        // scene returns null rather than falling back here.
        GameObject res = Resources.Load<GameObject>(assetBundleName);
        if (null == res)
        {
            Debug.LogWarning("ResourceManager::GetPrefab() Not Exist File = " + assetBundleName);
            return null;
        }

        return (GameObject)Instantiate(res);
    }

    /// <summary>
    /// プレハブ取得（アセットバンドルから、実体は生成せずデータのみ）
    /// </summary>
    public GameObject GetPrefabOnlyData(string assetBundleName)
    {
        if (UseAssetBundle)
        {
            if ("TopScene" != SceneManager.GetActiveScene().name)
            {
                GameObject original = prefabManager.GetAsset(assetBundleName);
                if (null == original)
                {
                    Debug.LogWarning("ResourceManager::GetPrefab() Not Exist File = " + assetBundleName);
                    return null;
                }
                // Returns the cached original itself, so changes made to it carry into instances
                // created from it later.
                return original;
            }
        }

        return Resources.Load<GameObject>(assetBundleName);
    }

    /// <summary>
    /// プレハブ取得(位置と向きを指定して生成)
    /// </summary>
    public GameObject GetPrefab(string assetBundleName, Vector3 potition, Quaternion rotation)
    {
        if (UseAssetBundle)
        {
            if ("TopScene" != SceneManager.GetActiveScene().name)
            {
                GameObject original = prefabManager.GetAsset(assetBundleName);
                if (null == original)
                {
                    Debug.LogWarning("ResourceManager::GetPrefab() Not Exist File = " + assetBundleName);
                    return null;
                }

                GameObject instance = (GameObject)Instantiate(original, potition, rotation);
                return instance;
            }
        }

        GameObject res = Resources.Load<GameObject>(assetBundleName);
        if (null == res)
        {
            Debug.LogWarning("ResourceManager::GetPrefab() Not Exist File = " + assetBundleName);
            return null;
        }

        return (GameObject)Instantiate(res, potition, rotation);   
    }
    #endregion

    #region メインフロー起動
    #region メインフロー起動用オブジェクトリスト生成
    /// <summary>
    /// メインフロー起動用オブジェクトリスト生成
    /// </summary>
    /// <param name="sceneName"></param>
    public void SetMainScene(string sceneName)
    {
        // Each name is loaded through GetPrefab, so it acts as a bundle name or a Resources path
        // depending on the active scene.
        mainSceneObjectList.Add("SamplePanels/SceneObjects/Easytouch");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/EventSystem");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/Directional light");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/GUICamera");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/ClientPrefs");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/DataContainer");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/GameController");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/PhotonController");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/ConnectionManager");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/TransitionManager");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/TransitionSourceManager");
        mainSceneObjectList.Add("SamplePanels/SceneObjects/MainCanvas");

        mainSceneName = sceneName;
    }

    /// <summary>
    /// メインフローのシーン名を取得
    /// </summary>
    /// <returns></returns>
    public string GetMainScene()
    {
        return mainSceneName;
    }
    #endregion
    #region メインフロー起動
    /// <summary>
    ///メインシーン用のオブジェクトを生成後、メインフローを起動
    ///必ずメインシーンで呼び出すこと
    /// </summary>
    public void StartMainScene()
    {
        // Instantiates every listed object and renames it to its last path segment; for example,
        // "SamplePanels/SceneObjects/GameController" becomes "GameController", which drops the
        // "(Clone)" suffix.
        for (int i = 0; i < mainSceneObjectList.Count; i++)
        {
            GameObject gameObject = GetPrefab(mainSceneObjectList[i]);
            gameObject.name = Path.GetFileNameWithoutExtension(mainSceneObjectList[i]);
        }

        // メインシーンへ移動
        SceneManager.LoadSceneAsync(mainSceneName, LoadSceneMode.Single);
    }
    #endregion
    #endregion
    #endregion
}



/// <summary>
/// Empty component with no behaviour of its own.
/// </summary>
public class ShaderUpdater : MonoBehaviour
{
}
