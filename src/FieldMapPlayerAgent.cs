/*
 * Owns at most one field map player character and runs its per-frame updates with the map and UI
 * cameras from FieldMapCameraAgent. Create builds the Player hidden, using the leader card's
 * animation file, and registers it on the minimap. Change rebuilds it at the old position and
 * location. GetActivePlayer drops the player when its root has been destroyed with the map, and
 * Update and LateUpdate both reach the player through it.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップのプレイヤー(リーダーのキャラ)を作って動かすクラス.
/// </summary>
public class FieldMapPlayerAgent : SingletonBehaviour<FieldMapPlayerAgent>
{
	/// <summary>
	/// プレイヤーの歩く速さ(1秒あたり).
	/// </summary>
	private const float PlayerMoveSpeed = 200f;

	/// <summary>
	/// ミニマップでの色.
	/// </summary>
	private static readonly Color MiniMapColor = new Color(1f, 0.94f, 0f);

	/// <summary>
	/// Null when there is no player or after delete.
	/// </summary>
	private Player activePlayer = null;

	protected override void initialize()
	{
		base.initialize();
		activePlayer = null;
	}

	protected override void OnDestroy()
	{
		delete();
		base.OnDestroy();
	}

	/// <summary>
	/// リーダーのキャラのアニメーションファイル名.
	/// </summary>
	private string getLeaderFileName()
	{
		string dssName = string.Empty;
		PlayerParameterClass param = PlayerParameterCache.GetAll();
		if (param != null)
		{
			CardClass card = CardCache.Find(param.LeaderSerial);
			if (card != null)
			{
				CardDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(card.ItemNo);
				if (detail != null)
				{
					dssName = detail.DssBaseName;
				}
			}
		}
		// If the parameters, card or card detail are missing, the base name stays empty and the
		// result is just "_m.dss".
		return dssName + "_m.dss";
	}

	/// <summary>
	/// プレイヤーを作る(作ったプレイヤーは表示しない. 拠点に置いた時に表示する).
	/// </summary>
	public void Create(GameObject _parent, GameObject _canvasRoot, FieldMapScroller _scroller, Vector3 _position, Vector3 _targetAt)
	{
		// Removes any earlier player from the minimap and finalises it first, so only one player
		// exists.
		delete();

		Player player = new Player();
		player.Init("Player", _parent);
		player.CanvasRoot = _canvasRoot;
		player.Scroller = _scroller;
		player.TargetAt = _targetAt;
		player.DefaultMoveSpeed = PlayerMoveSpeed;
		player.MoveSpeedValue = PlayerMoveSpeed;
		player.Create(getLeaderFileName(), _position, false);
		// Hidden until it is placed at a location.
		player.RootObject.SetActive(false);
		activePlayer = player;

		if (SingletonBehaviour<MiniMap>.Instance != null)
		{
			SingletonBehaviour<MiniMap>.Instance.AddObject(player.RootObject, MiniMapObjectType.Player, MiniMapColor);
		}
	}

	/// <summary>
	/// プレイヤーを作り直す(リーダーの変更). 今いる拠点に置き直す.
	/// </summary>
	public void Change(GameObject _parent, GameObject _canvasRoot, FieldMapScroller _scroller, Vector3 _targetAt)
	{
		// With no live player, the rebuild uses the origin and location 0.
		Vector3 position = Vector3.zero;
		int locationNo = 0;
		if (activePlayer != null && activePlayer.RootObject != null)
		{
			position = activePlayer.RootObject.transform.localPosition;
			locationNo = activePlayer.GetLastLocationNo();
		}

		// Create replaces activePlayer, so the old position and location must be read before this
		// call.
		Create(_parent, _canvasRoot, _scroller, position, _targetAt);
		// Puts the new player back at the location and position the old one had.
		activePlayer.MoveRequest(locationNo, position, true, null, null);
	}

	/// <summary>
	/// 今のプレイヤー.
	/// </summary>
	public Player GetActivePlayer()
	{
		// A null root means Unity destroyed the object. delete finalises it and clears the field,
		// so null is returned.
		if (activePlayer != null && activePlayer.RootObject == null)
		{
			// マップごと壊された.
			delete();
		}
		return activePlayer;
	}

	/// <summary>
	/// 今のプレイヤーが移動中か.
	/// </summary>
	public bool IsMovingActivePlayer()
	{
		Player player = GetActivePlayer();
		if (player == null)
		{
			return false;
		}
		return player.IsMoving();
	}

	private void delete()
	{
		if (activePlayer == null)
		{
			return;
		}
		// The root is the minimap key, so removal is tried only while the root still exists.
		if (activePlayer.RootObject != null && SingletonBehaviour<MiniMap>.Instance != null)
		{
			SingletonBehaviour<MiniMap>.Instance.RemoveObject(activePlayer.RootObject);
		}
		activePlayer.Final();
		activePlayer = null;
	}

	private void Update()
	{
		Player player = GetActivePlayer();
		if (player == null || SingletonBehaviour<FieldMapCameraAgent>.Instance == null)
		{
			return;
		}
		// Skipped while the camera agent is missing, because both cameras come from it.
		player.Update(SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera, SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera, Time.deltaTime);
	}

	private void LateUpdate()
	{
		Player player = GetActivePlayer();
		if (player == null || SingletonBehaviour<FieldMapCameraAgent>.Instance == null)
		{
			return;
		}
		player.LateUpdate(SingletonBehaviour<FieldMapCameraAgent>.Instance.MapCamera, SingletonBehaviour<FieldMapCameraAgent>.Instance.UiCamera, Time.deltaTime);
	}
}
