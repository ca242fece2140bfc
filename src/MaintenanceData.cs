/*
 * MaintenanceStatus holds the per-area maintenance flags as ints along with their messages.
 * MaintenanceData keeps boolean stop flags, a skip counter and version lists. maintenanceStatus is
 * created inline, so it is never null on a new object, while the version arrays start null.
 */
using UnityEngine;

public class MaintenanceStatus {
    public int allFlg;						//!< 全体フラグ
    public int purchaseFlg;					//!< 課金フラグ
    public int gachaFlg;					//!< ガチャフラグ
    public string allMessage;				//!< 全体メンテナンスメッセージ
    public string purchaseMessage;			//!< 課金メンテナンスメッセージ
    public string gachaMessage;				//!< ガチャメンテナンスメッセージ
}

#region NetworkGameData
public class MaintenanceData {

    public bool isGacha;		                                //!< ガチャが止まっているかどうかの確認フラグ
    public bool isPurchase;	                                    //!< 課金が止まっているかどうかの確認フラグ
    public int allMaintenanceSkipCount = 0;	                    //!< 全体メンテナンスがいる状態でスキップされる回数
    public MaintenanceStatus maintenanceStatus = new MaintenanceStatus();	//!< 取得したメンテナンス情報
    public string[] needAppVersionList;	                        //!< アプリに必要なバージョン一覧
    public string[] nowAppVersionList;	                        //!< 現在のアプリのバージョン一覧
    public bool isNeedVersionUpdate;                            //!< アプリアップデートを求めるかどうか
}
#endregion
