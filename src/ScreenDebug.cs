/*
 * Debug scene that looks up its canvas in Awake and enables it in Start. ChangeMode hides the
 * panel of the current mode, then shows the panel of the new mode. While the mode is BaseInfo,
 * Update rebuilds a report every frame and writes it into the panel's child Text. The report
 * covers screen size, dpi, current resolution, every camera with its viewport rect, and every
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenDebug : PFScene
{
	private Canvas canvas;

	public enum Mode 
	{
		BaseInfo = 0,
	}
	public Mode CurrentMode;

	public GameObject BaseInfo;

	void Awake () {
		// GetComponent is called on the FindChild result, so this throws if no child named
		// "DebugCanvas" exists.
		canvas = transform.FindChild ("DebugCanvas").GetComponent<Canvas> ();
	}

	// Use this for initialization
	void Start () {
		canvas.enabled = true;
	}

	public void OnClose()
	{
		PFSceneManager.Instance.UnloadScene (SceneName);
	}

	public void ChangeMode(string mode)
	{
		switch (CurrentMode) {
			case ScreenDebug.Mode.BaseInfo:
				if (BaseInfo != null) {
					BaseInfo.SetActive (false);
				}
				break;
		}

		// The text is parsed as the enum's integer, so "0" gives BaseInfo. Non-numeric text throws
		// here, after the old panel was already hidden. An unlisted number still casts but matches
		// no case, so no panel is shown.
		CurrentMode = (ScreenDebug.Mode)int.Parse(mode);

		switch (CurrentMode) {
			case ScreenDebug.Mode.BaseInfo:
				if (BaseInfo != null) {
					BaseInfo.SetActive (true);
				}
				break;
		}
	}

	// Update is called once per frame
	public void Update () {
		switch (CurrentMode) {
			case ScreenDebug.Mode.BaseInfo:
				string infoText = string.Empty;


				infoText += "Screen.width : " +Screen.width+"\n";
				infoText += "Screen.height : " +Screen.height+"\n";
				infoText += "Screen.dpi : " +Screen.dpi+"\n";
				infoText += "Screen.currentResolution : \n\t" + "width : " +Screen.currentResolution.width+"\n\t"+"height : " +Screen.currentResolution.height+"\n\t";
				infoText += "refreshRate : " +Screen.currentResolution.refreshRate+"\n\n";

				Camera[] Cameras = FindObjectsOfType (typeof(Camera)) as Camera[];
				infoText += "Camera : \n";
				foreach (Camera camera in Cameras) {
					infoText += "\t" + camera.name + "\n";
					infoText += "\t\t" + "Viewport Rect"+camera.rect+"\n";
				}
				infoText += "\n";

				Canvas[] Canvases = FindObjectsOfType(typeof(Canvas)) as Canvas[];
				infoText += "Canvas : \n";
				foreach (Canvas canvas_ in Canvases) {
					infoText += "\t" + canvas_.name + "\n";
				}

				if (BaseInfo != null) {
					BaseInfo.transform.FindChild ("Contents/Panel/Text").GetComponent<Text> ().text = infoText;
				}
				break;
		}

	}
}
