/*
 * Creates the evolution info panel under a parent and shows it only for items that have an
 * evolution record, with a fixed label.
 */
#region Using Statements
using PRIROVEL.Engine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
#endregion // Using Statements

public class EvolParam : MonoBehaviour
{
	/// <summary>
	/// 初期化処理
	/// </summary>
	public static EvolParam Create( Transform parent = null, bool worldPositionStays = false )
	{
		Object cp = SingletonBehaviour<ResourceManager>.Instance.Load( "EvolParam", typeof( GameObject ), "EvolParam" );
		Transform obj = ( Instantiate( cp ) as GameObject ).transform;
		obj.gameObject.name = "EvolParam";

		obj.SetParent( parent, worldPositionStays );
		return obj.gameObject.GetComponent<EvolParam>();
	}

	public void SetParam( int itemNo )
	{
		// Any evolution row for this itemNo shows the label; a null or empty result hides the
		// whole panel.
		List<EvolutionDetail> evol = SingletonBehaviour<Master>.Instance.FindEntity<EvolutionEntity>().FindCollection( "itemNo==" + itemNo );
		if( evol != null && evol.Count > 0 )
		{
			transform.FindChild( "Value" ).GetComponent<Text>().text = "1段階V進化可能";
			gameObject.SetActive( true );
		}
		else
		{
			gameObject.SetActive( false );
		}
	}

	void OnDestroy()
	{
		// Runs only while the manager exists, releasing the EvolParam group.
		if( SingletonBehaviour<ResourceManager>.Instance != null )
		{
			// アセット解放
			SingletonBehaviour<ResourceManager>.Instance.Unload( "EvolParam" );
		}
	}
}
