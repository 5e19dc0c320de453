using UnityEngine;

public class UpdateRequired : MonoBehaviour {

	public string webSiteAndroid = "http://www.google.com";
	public string webSiteIOS = "http://www.google.com";

	/// <summary>
	/// Opens webSiteIOS on an iOS device and webSiteAndroid everywhere else.
	/// </summary>
	public void DownloadUpdate(){
		Application.OpenURL (Application.platform == RuntimePlatform.IPhonePlayer ? webSiteIOS : webSiteAndroid);
	}
}
