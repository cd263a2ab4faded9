/*
 * Fills a debug scene's scroll panel with one CharaFrame for each card record whose itemNo is
 * above zero. The close button unloads the scene by the name DebugCharaList.
 */
using UnityEngine;

using PRIROVEL.Engine;

using System.Collections.Generic;

public class DebugCharaList : PFScene 
{
	void Start () 
	{
		GameObject objClose = base.gameObject.transform.FindChild ("ButtonClose").gameObject;
		objClose.GetComponent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
		{
			SingletonBehaviour< PFSceneManager >.Instance.UnloadScene( "DebugCharaList" );
		});

		GameObject bg = base.gameObject.transform.FindChild ("ImageBgBase").gameObject;
		GameObject scroll = bg.transform.FindChild ("ScrollRect").gameObject;
		GameObject panel = scroll.transform.FindChild ("PanelBase").gameObject;

		Master master = SingletonBehaviour< Master >.Instance;	//マスターデータ
		// Counts from 0 in the order FindCollection returns the cards and is passed as SetParam's
		// first argument, so the third card gets 2.
		int arrayNo = 0;
		// If the Master singleton is missing or destroyed, Unity's bool conversion is false and
		// the panel stays empty.
		if (master) 
		{
            List<CardDetail> list = master.FindEntity<CardEntity>().FindCollection("itemNo > 0");
            foreach (var it in list)
			{
				GameObject obj = GameObject.Instantiate( ResourceManager.Instance.Load("CharaFrame",typeof( GameObject ),"CharaFrame") ) as GameObject;
				string kind = "Member.";
				// The image name is the card's base name with "_th" appended.
				obj.GetComponent< CharaFrame >().SetParam( arrayNo , it.ImageBaseName +"_th" , it.ForceNo , it.RareNo , kind , 0, "CharaFrame", 0);
				obj.transform.SetParent( panel.transform );
				arrayNo++;
			}
		}
	}
	
	void Update () 
	{
	
	}
}
