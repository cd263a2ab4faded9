/*
 * On start, loads the FieldMap scene through the scene manager and asks its FieldMap component to
 * move to the start area.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// 日付またぎ時にかぶせる真っ白画面
/// </summary>
public class DayCrossBlank : PFScene {

    private void Start()
    {
        GameObject fieldMapObj = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
        FieldMap fieldMap = fieldMapObj.GetComponent<FieldMap>();
        fieldMap.MoveRequestStartArea();
    }
}
