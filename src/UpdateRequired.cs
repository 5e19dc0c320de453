using UnityEngine;

public class UpdateRequired : MonoBehaviour {

	public string webSiteAndroid = "http://www.google.com";
	public string webSiteIOS = "http://www.google.com";

	/// <summary>
	/// Opens webSiteAndroid on every platform, and webSiteIOS is not read here.
	/// </summary>
	public void DownloadUpdate(){
		Application.OpenURL (webSiteAndroid);
	}
}
