/*
 * Wraps Unity Ads: Init starts the service once, CheckReady asks whether an ad can play, and Show
 * plays one with callbacks.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

//UnityAdsの導入ユーティリティ
public class UnityAdsUtility
{
    
    public static void Init () 
    {
        if (Advertisement.isInitialized)
		{
			return ;
		}
		
		Debug.Log("UnityAds init");
		
		//初期化
		Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID",false);
    }

    //広告の準備ができているかどうか
    public static bool CheckReady () 
    {
        return Advertisement.isReady();
    }

    public static void Show (Action complete , Action close) 
    {
        ShowOptions options = new ShowOptions ();
        // complete runs only when the ad was watched to the end, not on a skip or failure; close
        // runs after every result.
        options.resultCallback = (result) => {
            if (result == ShowResult.Finished)
            {
                complete ();
            }
            close ();
        };

	    Advertisement.Show(null , options);
    }
}
