/*
 * Builds and fills the character summary panel. Create instantiates the prefab under a parent. The
 * SetParam overloads go from a card serial to an item number, then to the card, force and group
 * master records, and write their names into child texts. Rarity is shown through star children
 * under Rarity. The force icon is picked from the common sprite group, loaded asynchronously and
 * applied in LoadCharaForceIcon.
 */
#region Using Statements
using PRIROVEL.Engine;
using UnityEngine;
using UnityEngine.UI;
#endregion // Using Statements

public class CharaParam : MonoBehaviour
{

	public static CharaParam Create( Transform parent = null, bool worldPositionStays = false )
	{
		// Loaded into the CharaParam group, which OnDestroy releases.
		Object cp = SingletonBehaviour<ResourceManager>.Instance.Load( "CharaParam", typeof( GameObject ), "CharaParam" );
		Transform obj = ( Instantiate( cp ) as GameObject ).transform;
		obj.gameObject.name = "CharaParam";

		obj.SetParent( parent, worldPositionStays );
		return obj.gameObject.GetComponent<CharaParam>();
	}

	public void SetParam( string chara_name = "", string chara_nickname = "", string force_name = "", string group_name = "" )
	{
		transform.FindChild( "Name" ).GetComponent<Text>().text = chara_name;
		transform.FindChild( "NickName" ).GetComponent<Text>().text = chara_nickname;
		transform.FindChild( "ForceInfo/ForceName" ).GetComponent<Text>().text = force_name;
		transform.FindChild( "ForceInfo/GroupName" ).GetComponent<Text>().text = group_name;
	}

	public void SetParam( long serial )
	{
		// Maps the cached card to its item number and hands it to the int overload.
		CardClass cc = CardCache.Find( serial );

		Master md = SingletonBehaviour<Master>.Instance;
		if( md == null )
		{
			return;
		}

		int id = cc.ItemNo;

		SetParam( id );
	}

	public void SetParam( int itemNo )
	{
		Master md = SingletonBehaviour<Master>.Instance;
		if( md == null )
		{
			return;
		}

		int id = itemNo;
		CardDetail cd = md.FindEntity<CardEntity>().Find( id );
		ForceDetail fd = md.FindEntity<ForceEntity>().Find( cd.ForceNo );
		GroupDetail gd = md.FindEntity<GroupEntity>().Find( cd.GroupNo );

		// Force and group names get fixed label prefixes before they are written.
		SetParam( cd.Name, cd.NickName, "勢力　" + fd.Name, "GRP　" + gd.Name );

		SetForceIcon( cd.ForceNo );
		SetRarity( cd.RareNo );
	}

	public void SetRarity( int rare_no )
	{
		Object obj = SingletonBehaviour<ResourceManager>.Instance.Load( "Star", typeof( GameObject ), "CharaParam" );
		// Each call adds eight inactive stars; the loop below then shows the first rare_no
		// children, so rare_no 3 shows children 1 to 3 and hides the rest.
		for( int i = 0; i < 8; i++ )
		{
			GameObject r_obj = ( Instantiate( obj ) as GameObject );
			r_obj.transform.SetParent( transform.FindChild( "Rarity" ) );
			r_obj.SetActive( false );
		}

		int count = 0;
		foreach( Transform trans in transform.FindChild( "Rarity" ) )
		{
			count++;
			if( count > rare_no )
			{
				trans.gameObject.SetActive( false );
			}
			else
			{
				trans.gameObject.SetActive( true );
			}
		}
	}

	public void SetForceIcon( int force_no )
	{
		string forceName;
		// Force numbers 0 to 3 give two-digit names such as _02; 4 and above all use _04.
		if( force_no < 4 )
		{
			forceName = "ui_charalist_filterbutton_" + force_no.ToString( "00" );
		}
		else
		{
			forceName = "ui_charalist_filterbutton_04";
		}

		System.Collections.Hashtable param = new System.Collections.Hashtable();
		param.Add( "force", forceName );

		// The chosen name travels in the Hashtable to LoadCharaForceIcon, which matches it against
		// the loaded sprites.
		SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync( "common", typeof( Sprite ), "CharaParam", LoadCharaForceIcon, param );
	}

	public void AddOffset( float xofs, float yofs )
	{
		this.GetComponent<RectTransform>().anchoredPosition += new Vector2( xofs, yofs );
	}

	public void LoadCharaForceIcon( LoadParameter _parameter )
	{
		if( _parameter.IsFailed ) return;

		var param = _parameter.Data as System.Collections.Hashtable;

		int count = 0;

		// Sets the primary result first, then replaces it with the sprite whose name matches the
		// chosen force; if none matches, the primary sprite stays.
		transform.FindChild( "ForceInfo/ForceIcon" ).GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;

		foreach( Object c in _parameter.ResultObjects )
		{
			if( c.name.Equals( param["force"] ) )
			{
				transform.FindChild( "ForceInfo/ForceIcon" ).GetComponent<Image>().sprite = _parameter.ResultObjects[count] as Sprite;
			}
			count++;
		}

	}

	/// <summary>
	/// 破棄処理
	/// </summary>
	void OnDestroy()
	{
		if( SingletonBehaviour<ResourceManager>.Instance != null )
		{
			// アセット解放
			SingletonBehaviour<ResourceManager>.Instance.Unload( "CharaParam" );
		}
	}

}
