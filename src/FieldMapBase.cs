/*
 * Base scene for field map overlays. On the first Open, init finds the MOUI and MOUI_Header scenes
 * through PFSceneManager, loading either additively if it is absent, and moves them to the end of
 * the sibling order. The open and close hooks are virtual and empty apart from that init guard.
 * OnDestroy calls final, which drops AssignData.
 */
using UnityEngine;
using PRIROVEL.Engine;

public class FieldMapBase : PFScene {
	
	/// <summary>
	/// Set only by init and never cleared, so Open runs init at most once for each instance.
	/// </summary>
	private bool                    isInit	    = false;
    protected GameObject            mouiObject          = null;
    protected GameObject            mouiHeaderObject    = null;
    protected System.Object         assignData  = null;
    public object AssignData{
        get{ return assignData;}
        set{ assignData = value;}
    }

	// Init scene
    protected virtual void init(){
        // MOUI
        mouiObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI");
        if (mouiObject == null)
        {
            mouiObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("MOUI");
        }

        // MOUI_Header
        mouiHeaderObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI_Header");
        if (mouiHeaderObject == null)
        {
            mouiHeaderObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("MOUI_Header");
        }

        // FieldMap, then MOUI, then MOUI_Header are each moved last, so all three end up at the
        // end of their siblings in that order, with the header last. FieldMap is skipped when it
        // is not found.
        var fieldMapObject      = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");
        if( fieldMapObject != null )    fieldMapObject.transform.SetAsLastSibling();
        mouiObject.transform.SetAsLastSibling();
        mouiHeaderObject.transform.SetAsLastSibling();
        isInit  = true;
	}

    // Final scene
    protected virtual void final()
    {
        assignData = null;
    }
    
    // Use this for initialization
    void Start () {
	
    }
	
    public void OnDestroy()
    {
        final();
    }

    public virtual void Open(FieldMapOverlayRequest _request)
    {
        if( !isInit )       init();
    }

    public virtual bool IsOpen(FieldMapOverlayRequest _request)
    {
        var ret = true;

        return ret;
    }

    public virtual void Opened(FieldMapOverlayRequest _request)
    {
    
    }


    public virtual void Close(FieldMapOverlayRequest _request)
    {
        
        
    }

    public virtual bool IsClose(FieldMapOverlayRequest _request)
    {
        var ret = true;
        return ret;
    }

    public virtual void Closed(FieldMapOverlayRequest _request)
    {

    }
}
