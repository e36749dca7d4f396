#if UNITY_ANDROID && !UNITY_EDITOR

using UnityEngine;
using System.Collections.Generic;
using System.IO;
using PlayFab;
using PlayFab.ClientModels;

class InstallerUtils
{
	const string InstallDataPath = "akInstallData";

	static string readInstallData()
	{
		string[] filepath = new string[] {
			Application.persistentDataPath + "/" + InstallDataPath,
			Application.dataPath + "/" + InstallDataPath
		};

		foreach(string path in filepath)
		{
			if(File.Exists(path))
				return File.ReadAllText(path);
		}
		
		return null;
	}

	static public bool IsInstalledMainAssets()
	{
		string data = readInstallData();

		return (data != null) ? data.Contains("installed_main_assets") : false;
	}

	static public bool IsPreloadedMainAssets()
	{
		string data = readInstallData();

		return (data != null) ? data.Contains("preloaded_main_assets") : false;
	}

	static void forgetInstallData()
	{
		string filepath = Application.persistentDataPath + "/" + InstallDataPath;

		// remove install signal from local filesystem
		File.Delete(filepath);
	}

	static public void PreloadAssetBundles(string[] bundles, System.Action fail_callback,ErrorCallback errorCallback)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		int bcount = 0;
		for (; bcount < bundles.Length; bcount++)
			param.Add("_category", Util.EncryptData(bundles[bcount]+"_category"));
		param.Add("DLC_InitialDownload","true");
		var request = new UpdateUserDataRequest
		{
			Data = param
		};

		PlayFabClientAPI.UpdateUserData(request, (result) => {
			// remove install signal from local filesystem
			forgetInstallData();

			fail_callback();

		}, errorCallback, null);
	}

	static public void DownloadAssetBundles(string[] bundles, System.Action fail_callback,ErrorCallback errorCallback)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		int bcount = 0;
		for (; bcount < bundles.Length; bcount++)
				param.Add("_category", Util.EncryptData(bundles[bcount]+"_category"));

		var request = new UpdateUserDataRequest
		{
			Data = param
		};

		PlayFabClientAPI.UpdateUserData(request, (result) => {
			// remove install signal from local filesystem
			forgetInstallData();

			fail_callback();

		}, errorCallback, null);
	}
}
#endif
