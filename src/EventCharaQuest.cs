/*
 * Opens the episode list for a field quest event once its demo ends, or on touch when it has no
 * demo, starting the list from the object's on-screen position and then resuming wandering. Each
 * frame it also sets PlayerText to the text Text.GetTimeText builds from EndEventTime while
 * DisplayEventTime is on, and to an empty string otherwise.
 */
using UnityEngine;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using Demo;

public class EventCharaQuest : EventObject
{
    private int areaNo = 0;
    public int AreaNo { get { return areaNo; } set { areaNo = value; } }

    private Camera camera3D = null;
    public Camera Camera3D { get { return camera3D; } set { camera3D = value; } }

    private Camera uiCamera = null;
    public Camera UiCamera { get { return uiCamera; } set { uiCamera = value; } }

    private int episodeNo = 0;                                  //取得したエピソードナンバー
    public int EpisodeNo { get { return episodeNo; } set { episodeNo = value; } }

    private bool displayEventTime = false;
    public bool DisplayEventTime { get { return displayEventTime; } set { displayEventTime = value; } }

    private System.DateTime endEventTime = System.DateTime.Now;
    public System.DateTime EndEventTime { get { return endEventTime; } set { endEventTime = value; } }

    public override void Create(string _fileName, Vector3 _position, bool _showEdge)
    {
        base.Create(_fileName, _position, _showEdge);
        AfterDemoFunc = new AfterDemoFunction(this.afterDemoFunction);
    }

    private void afterDemoFunction()
    {
        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("EpisodeList");

        // Camera3D and UiCamera must be set before this runs: the root's world position is
        // projected to the screen with the 3D camera and back into UI-camera world space, so the
        // list starts where the object appears.
        Vector3 vStart = camera3D.WorldToScreenPoint(rootObject.transform.position);

        vStart = uiCamera.ScreenToWorldPoint(vStart);

        EpisodeList.SetFirstPos(vStart);
        EpisodeList.StartEpisode(episodeNo);

        MoveContinue();
        StateFunc = this.updateWait;
    }

    private void updateEventTime(float _deltaTime)
    {
        if (!displayEventTime)
        {
            PlayerText = string.Empty;
            return;
        }

        string str = PRIROVEL.Utility.Text.GetTimeText(endEventTime);

        PlayerText = str;
    }


    public override void Update(Camera _camera, Camera _uiCamera, float _deltaTime)
    {
        base.Update(_camera, _uiCamera, _deltaTime);

        updateEventTime(_deltaTime);
    }

}
