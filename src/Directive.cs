using UnityEngine;

/// <summary>
/// The "special" command of an actor's animation (character 310): plays the directive effect on
/// the actor, in front of it; the effect factory takes the effect back when it ends.
/// </summary>
public static class Directive
{
	const string effectFile = "eff_directive.dss";

	public static SpriteStudio Create(BattleActor actor)
	{
		var ss = EffectFactory.Instance.MakeEffect(effectFile, 0, true);
		if (ss == null) {
			Debug.LogError("dss '" + effectFile + "' not found");
			return null;
		}
		var pos = actor.transform.localPosition;
		ss.gameObject.layer = actor.gameObject.layer;
		ss.transform.localPosition = new Vector3(pos.x, pos.y, pos.z - 2f);
		return ss;
	}
}
