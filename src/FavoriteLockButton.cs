/*
 * Creates the favorite-lock button prefab under a given parent and releases its resource group
 * when destroyed.
 */
#region Using Statements
using PRIROVEL.Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#endregion // Using Statements

public class FavoriteLockButton : MonoBehaviour
{
	/// <summary>
	/// 初期化処理
	/// </summary>
	public static FavoriteLockButton Create( Transform parent = null, bool worldPositionStays = false )
	{
		// Loaded into the FavoriteLockButton group, which OnDestroy unloads.
		Object cp = SingletonBehaviour<ResourceManager>.Instance.Load( "FavoriteLockButton", typeof( GameObject ), "FavoriteLockButton" );
		Transform obj = ( Instantiate( cp ) as GameObject ).transform;
		obj.gameObject.name = "FavoriteLockButton";

		obj.SetParent( parent, worldPositionStays );
		return obj.gameObject.GetComponent<FavoriteLockButton>();
	}

	void OnDestroy()
	{
		if( SingletonBehaviour<ResourceManager>.Instance != null )
		{
			// アセット解放
			SingletonBehaviour<ResourceManager>.Instance.Unload( "FavoriteLockButton" );
		}
	}
}
