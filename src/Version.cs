/*
 * Reads the installed app's versionName from Android's package manager through JNI: GetAppVersion
 * delegates to the Android helper, which pulls that field from the PackageInfo object
 * GetPackageInfo builds.
 */
using UnityEngine;

public class Version
{

	public static string GetAppVersion ()
	{
		string appVersion = string.Empty;
		// Androidはビルドを行ったAndroidの
		// AndroidManifest.Xmlを参照します
		appVersion = GetAppVersionName_Android( );

		// アプリバージョンを返します
		return appVersion;
	}

	/// <summary>
	/// Android(端末)からパッケージ情報を取得します
	/// </summary>
	/// <returns>The androif package info.</returns>
	private static string GetAppVersionName_Android ()
	{
		AndroidJavaObject pkgInfo = GetPackageInfo( );
		// パッケージ情報の中の:
		// PackageInfo.versionNameを取得する
		string appVersion = pkgInfo.Get<string>( "versionName" );

		// Androidから設定で指定した
		// バージョンを取得して返す
		return appVersion;
	}

	/// <summary>
	/// Gets the package info.
	/// パッケージ情報を取得します
	/// </summary>
	/// <returns>The package info.</returns>
	private static AndroidJavaObject GetPackageInfo ()
	{
		// 参照元: http://forum.unity3d.com/threads/get-application-version-bundle-version-number-in-unity.313025/#post-2054574
		// パッケージ情報を取得していく
		AndroidJavaClass clsUnity = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
		// Walks from the running Unity activity to its application context, whose package manager
		// and package name the lookup needs.
		AndroidJavaObject objActivity = clsUnity.GetStatic<AndroidJavaObject>( "currentActivity" );
		AndroidJavaObject objContext = objActivity.Call<AndroidJavaObject>( "getApplicationContext" );
		AndroidJavaObject objPackageManager = objContext.Call<AndroidJavaObject>( "getPackageManager" );
		// GET_ACTIVITIES is read as a static int from the PackageManager object and passed as the
		// flags argument.
		AndroidJavaObject objPackageInfo = objPackageManager.Call<AndroidJavaObject>( 
			"getPackageInfo", objContext.Call<string>( "getPackageName" ), 
			objPackageManager.GetStatic<int>( "GET_ACTIVITIES" ) );

		return objPackageInfo;
	}
}
