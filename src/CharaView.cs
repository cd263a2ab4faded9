/*
 * Creates the character view prefab under a given parent and releases its CharaView resource group
 * when destroyed.
 */
#region Using Statements
using PRIROVEL.Engine;
using UnityEngine;
#endregion // Using Statements

public class CharaView : MonoBehaviour
{
	/// <summary>
	/// 初期化処理
	/// </summary>
	public static CharaView Create( Transform parent = null, bool worldPositionStays = false )
	{
		Object cp = SingletonBehaviour<ResourceManager>.Instance.Load( "CharaView", typeof( GameObject ), "CharaView" );
		Transform obj = ( Instantiate( cp ) as GameObject ).transform;
		obj.gameObject.name = "CharaView";

		obj.SetParent( parent, worldPositionStays );
		// Returns null if the prefab root has no CharaView component.
		return obj.gameObject.GetComponent<CharaView>();
	}

	void OnDestroy()
	{
		if( SingletonBehaviour<ResourceManager>.Instance != null )
		{
			// アセット解放
			SingletonBehaviour<ResourceManager>.Instance.Unload( "CharaView" );
		}
	}
}
