/*
 * Lets a field event do nothing of its own beyond its demo: after the demo, or on touch when it
 * has none, it simply resumes wandering.
 */
using UnityEngine;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using Demo;

public class EventCharaLine : EventObject
{
    public override void Create(string _fileName, Vector3 _position, bool _showEdge)
    {
        base.Create(_fileName, _position, _showEdge);
        AfterDemoFunc = new AfterDemoFunction(this.afterDemoFunction);
    }

    private void afterDemoFunction()
    {
        MoveContinue();
        StateFunc = this.updateWait;
    }
}
