/// <summary>
/// アセットバンドル一覧
/// The server's bundle list split by category: 1 game assets, 2 server images, 3 server sounds.
/// The arrays stay null until DownloadManager fills them.
/// </summary>
public class AssetBundleData
{
	public struct Bundles
	{
		public int id;					//バンドルID(画像・音は番号)
		public int category;			//カテゴリ
		public string bundleName;		//バンドル名
		public string hash;				//ハッシュ
		public int isResident;			//メモリ常駐フラグ
		public string createdAt;		//作成日
		public string updatedAt;		//更新日
	}

	public Bundles[] gameAssets;		//ゲーム内で使用するバンドル
	public Bundles[] serverImages;		//サーバーの画像
	public Bundles[] serverSounds;		//サーバーの音
}
