/*
 * Static helpers that look up the cameras named GameCamera, AnimCamera and UICamera and set their
 * depth, clear flags and viewport, plus a component whose Start stores the screen size in the
 * static Width and Height. Each helper uses its Find result unchecked, so it throws if the named
 * object is absent.
 */
using UnityEngine;

public class CameraUtil : MonoBehaviour
{
	public static int Width = 0;
	public static int Height;

	private int editorHeight;
	private int editorWidth;

	void Start () {
		setup();
	}
	
	private void setup () {
		int width  = Screen.width;
		int height = Screen.height;
        
        Width = width;
        Height = height;
	}

	public static void Init() {
		UICamera.Init();
	}
	public static void GameCameraInit() {
		UICamera.Init();

		GameObject obj = GameObject.Find("GameCamera");
		Camera camera = obj.GetComponent<Camera>();
		camera.depth = 0;
		camera.clearFlags = CameraClearFlags.Nothing;
	}
	public static void SetManual(Rect rect) {
		GameObject obj = GameObject.Find("AnimCamera");
		Camera camera = obj.GetComponent<Camera>();
		camera.rect = rect;
	}

	public static void GameCameraSetViewport( int x1, int y1, int x2, int y2 ) {
		GameObject obj = GameObject.Find("GameCamera");
		Camera camera = obj.GetComponent<Camera>();
		camera.rect = new Rect(0,0,1,1);
		// Depth 11 with depth-only clearing draws this camera over lower-depth cameras and keeps
		// their colour; the UI camera also stops clearing.
		camera.depth = 11;
		camera.clearFlags = CameraClearFlags.Depth;
		camera.GetComponent<GameCamera>().SetViewport(x1,y1,x2,y2);

		GameObject cameraUI = GameObject.Find("UICamera");
		Camera cameraUICom = cameraUI.GetComponent<Camera>();
		cameraUICom.clearFlags = CameraClearFlags.Nothing;
	}
}
