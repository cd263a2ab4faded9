/*
 * Runs the character detail frame as a PFScene. On Start it finds its window parts, adds a back
 * button to the Canvas and plays the opening animations as a chain: MainWindow and BgBase1 first,
 * then BgBase2 once BgBase1 finishes, then Menu.LoadEndCallback. The two header gears spin in
 * opposite directions each frame until BgBase1's animation ends. The back key, an outside-frame
 * tap and the back button all lead to OnClose, which runs the chain in reverse and then unloads
 * the scene; OnCloseNow unloads at once. All instances share one static field that holds the back
 * button.
 */
#region Using Statements
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endregion // Using Statements

public class CharaDetailFrame : PFScene
{
	private GameObject	MainWindow;
	private GameObject	BgBase1;
	private GameObject	BgBase2;
	private GameObject	GearLeft;
	private GameObject	GearRight;
	/// <summary>
	/// Degrees added each frame, not scaled by time, so the gear speed follows the frame rate.
	/// </summary>
	private static float rot = 10.0f;
	private GameObject	MarqueeBaseObject;
	/// <summary>
	/// True from Start until BgBase1's opening animation completes; gearRotate does nothing while
	/// it is false.
	/// </summary>
	bool bRot;

	/// <summary>
	/// Shared by all instances; setBackButton sets it and both close paths destroy it.
	/// </summary>
	private static GameObject ButtonBackPrefab = null;

	[SerializeField] private bool enableOutsideFrameTap = true; // 外枠タップの有効無効
	public bool EnableOutsideFrameTap
	{
		get { return this.enableOutsideFrameTap; }
		set { this.enableOutsideFrameTap = value; }
	}

	[SerializeField] private bool enableBackButton = true;		// 戻るボタンの有効無効
	public bool EnableBackButton
	{
		get { return this.enableBackButton; }
		set { this.enableBackButton = value; }
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	void init()
	{
		// Paths are relative to this frame's prefab, so renaming or moving a child breaks the
		// .gameObject access here.
		MainWindow = transform.FindChild( "MainWindow" ).gameObject;
		BgBase1 = transform.FindChild( "MainWindow/ImageBgMask/BgBase2/BgBase1" ).gameObject;
		BgBase2 = transform.FindChild( "MainWindow/ImageBgMask/BgBase2" ).gameObject;
		GearLeft = transform.FindChild( "MainWindow/HeaderBase/ImageGearLeft" ).gameObject;
		GearRight = transform.FindChild( "MainWindow/HeaderBase/ImageGearRight" ).gameObject;

		// Needs an object named Canvas in the scene, because the button is parented to it.
		this.setBackButton();
	}

	private void gearRotate()
	{
		if( bRot ){
			Vector3 vec = new Vector3( 0, 0, rot );
			// Same amount with the opposite sign, so each frame the left gear turns +10 and the
			// right gear -10 degrees about Z.
			Vector3 rev = new Vector3( 0, 0, -rot );;
			GearLeft.transform.Rotate( vec );
			GearRight.transform.Rotate( rev );
		}
	}
	private void subCallBack()
	{
		// Runs when BgBase1 has finished opening: the gears stop and BgBase2 starts, and its
		// completion calls startCallBack.
		bRot = false;
		BgBase2.GetComponent<WindowAnimation>().PosStartAnimation( new UnityEngine.Events.UnityAction( startCallBack ) );
	}

	private void startCallBack()
	{
		// Reached only after both opening stages, so the menu is told loading ended once the frame
		// is fully shown.
		Menu.LoadEndCallback();
	}

	// Use this for initialization
	public virtual void Start ()
	{
		// Without a scene name no lookups or animations run and bRot stays false, so the gear step
		// in Update does nothing.
		if( string.IsNullOrEmpty( this.SceneName ) ){
			return;
		}

		this.init();
		bRot = true;

		// MainWindow has no callback; only BgBase1's completion moves the chain to its next stage.
		this.MainWindow.GetComponent<WindowAnimation>().PosStartAnimation( null, 0 );
		this.BgBase1.GetComponent<WindowAnimation>().PosStartAnimation( new UnityEngine.Events.UnityAction( subCallBack ), 0 );
	}

	// Update is called once per frame
	public virtual void Update ()
	{
		// Both the scene manager's back check for this object and enableBackButton must hold;
		// OnClose clears the flag, so the close is not started again.
		if( SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed( this.gameObject ) && this.enableBackButton == true )
		{
			Debug.Log( "Back key pressed in " + SceneName );
			this.OnClose();
		}

		this.gearRotate();
	}

	/// <summary>
	/// 破棄処理
	/// </summary>
	void OnDestroy()
	{
		// The manager may already be gone during shutdown, so the unload runs only when it exists.
		if( SingletonBehaviour<ResourceManager>.Instance != null )
		{
			// アセット解放
			SingletonBehaviour<ResourceManager>.Instance.Unload( "CharaDetailFrame" );
		}
	}

	/// <summary>
	/// 外枠タップ
	/// </summary>
	public void OnOutsideFrameTap()
	{
		if( this.enableOutsideFrameTap == true )
		{
			this.OnClose();
		}
	}

	/// <summary>
	/// シーンクローズ
	/// </summary>
	public void OnClose()
	{
		PRIROVEL.CharaDetail.CharaDetail.OnClose();

		// Cleared before the animation starts, so a second tap or back press during the close is
		// ignored.
		this.enableOutsideFrameTap = false;
		this.enableBackButton = false;
		playSe();
		GameObject.Destroy( ButtonBackPrefab );

		// Reverse order of opening: BgBase2 closes first, then subEndCallback closes the other
		// two.
		BgBase2.GetComponent<WindowAnimation>().PosEndAnimation( new UnityEngine.Events.UnityAction( subEndCallback ) );
	}

	/// <summary>
	/// シーンクローズ(即時終了、アニメなし)
	/// </summary>
	public void OnCloseNow()
	{
		// Leaves the flags as they are and skips all animations; the scene unloads within this
		// call.
		PRIROVEL.CharaDetail.CharaDetail.OnClose();

		playSe();
		GameObject.Destroy( ButtonBackPrefab );

		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene( "CharaDetailFrame" );
	}

	private void subEndCallback()
	{
		MainWindow.GetComponent<WindowAnimation>().PosEndAnimation( null, 0);
		// Only BgBase1's completion leads to closeCallback, so the unload waits for that
		// animation.
		BgBase1.GetComponent<WindowAnimation>().PosEndAnimation( new UnityEngine.Events.UnityAction( () => { closeCallback(); } ) );
	}

	private void closeCallback()
	{
		CameraUtil.Init();
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene( "CharaDetailFrame" );
	}

	void showChara( long serial )
	{
		// A positive serial for which GetNum gives -1 is logged and rejected; a serial of 0 or
		// below skips the check and still opens the dialog.
		int num = CardCache.GetNum( serial );
		if( serial > 0 && num == -1 )
		{
			Debug.LogError( "Serial Error. " + serial );
			return;
		}

		PRIROVEL.CharaDetail.CharaDetail.OpenDialog( serial );
	}
	
	/// <summary>
	/// 戻るボタン作る.
	/// </summary>
	public void setBackButton(){
		GameObject canvas = GameObject.Find("Canvas");
		// Loaded into the CharaDetailFrame group, which OnDestroy unloads.
		ButtonBackPrefab = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "CharaDetailFrame")) as GameObject;
		ButtonBackPrefab.transform.SetParent( canvas.transform );
		RectTransform rect = ButtonBackPrefab.GetComponent<RectTransform>();
		Vector3 pos = (Vector3)rect.anchoredPosition;

		// The net shift is (40 - x, 40 - y) of the prefab's anchored position; for example,
		// anchored (100, -50) moves the button by (-60, 90).
		ButtonBackPrefab.transform.localPosition -= pos;
		ButtonBackPrefab.transform.localPosition += new Vector3( 40.0f, 40.0f, 0.0f );

		// Renamed so that lookups by the name ButtonBack, such as the one in CharaDetailGacha that
		// hides it, find this instance.
		ButtonBackPrefab.name = "ButtonBack";
		// GetComponentInParent checks the object itself before its parents, so a Button on the
		// root is used.
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener( () => OnClose());
	}


	private static void playSe(){
		// Plays on both close paths.
		SoundManager.Play( 275, -1, 100, false );
	}


}
