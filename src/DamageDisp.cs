using UnityEngine;

/// <summary>
/// A damage or heal number over an actor. It rises and fades, then destroys itself; the final
/// total of a hit chain is larger and stays longer. Critical hits are yellow, heals green, damage
/// dealt by an enemy red, other damage white.
/// </summary>
public class DamageDisp : MonoBehaviour
{
	public enum Type {
		Damage,
		Heal,
	};

	const float lifeTime = 0.8f;
	const float finalLifeTime = 1.2f;

	UIFont font;
	Type type;
	int value;
	float time;

	public static DamageDisp Create(Transform parent, Vector2 pos, int value, Type type, bool isFinal, bool isCritical, BattleActor.ActorParam attacker)
	{
		var go = new GameObject("damage");
		go.layer = 8;
		go.transform.SetParent(parent, false);
		// The final total sits a little higher than the single hits.
		go.transform.localPosition = new Vector3(pos.x, pos.y + (isFinal ? 40 : 0), -300);
		var dd = go.AddComponent<DamageDisp>();
		dd.init(value, type, isFinal, isCritical, attacker);
		return dd;
	}

	void init(int value_, Type type_, bool isFinal, bool isCritical, BattleActor.ActorParam attacker)
	{
		type = type_;
		value = value_;
		time = isFinal ? finalLifeTime : lifeTime;

		uint col = 0xffffffff;
		if (type == Type.Heal) {
			col = 0x40ff40ff;
		} else if (isCritical) {
			col = 0xffff00ff;
		} else if (attacker != null && attacker.IsEnemy) {
			col = 0xff4040ff;
		}
		float size = isFinal ? 48 : 32;
		font = UIFont.Create(value.ToString(), size, col, 256, 0, 0, 0, 0);
		font.transform.SetParent(transform, false);
	}

	public int GetValue()
	{
		return value;
	}

	public Type GetDispType()
	{
		return type;
	}

	void Update()
	{
		time -= Time.deltaTime;
		if (time < 0) {
			transform.parent = null;
			Destroy(gameObject);
		} else {
			transform.Translate(0, 1, 0);
		}
	}
}
