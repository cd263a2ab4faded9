/*
 * Sets up a battle's weather under the battle controller: init picks a particle source and, by
 * type, builds one rain streak system or three snow layers. Only RainLight does work each frame,
 * growing its streak count over time. None builds nothing.
 */
using UnityEngine;
public class Weather : MonoBehaviour
{
	public enum Type {
		None,
		Rain,
		RainLight,
		Snow,
		SnowLight,
	};

	BattleController	bc;
	DumbParticle	dumbParticle;
	WeatherRain		rain;
	WeatherSnow		snow1, snow2, snow3;

	public	const 	float AntiRainDepth = -200;
	
	Type type {get; set;}

	float timer;

	public static Weather Create(BattleController bc_, Type type_)
	{
		var go = new GameObject("weather");
		go.transform.SetParent(bc_.transform, false);
		var w = go.AddComponent<Weather>();
		w.init(bc_, type_);
		return w;
	}

	void init(BattleController bc_, Type type_)
	{
		type = type_;
		bc = bc_;
		timer = 0;
		// Splashes go into the controller's particle source when a controller is given, otherwise
		// into a new one.
		if (bc != null) {
			dumbParticle = bc.GetDumbParticle();
		} else {
			dumbParticle = DumbParticle.Create();
		}

		switch (type) {
		case Type.Rain:
			rain = WeatherRain.Create(300, 600, dumbParticle);
			rain.transform.SetParent(transform, false);
			rain.SetSplashColor(0.9f, 0.9f, 1f, 0.8f);
			break;
		case Type.RainLight:
			rain = WeatherRain.Create(300, 600, dumbParticle);
			rain.numParticle = 10;
			rain.transform.SetParent(transform, false);
			rain.SetSplashColor(0.9f, 0.9f, 1f, 0.8f);
			// These values take effect as streaks respawn, since init already placed the first
			// streaks with the defaults.
			rain.len = 50f;
			rain.vec = new Vector3(-5, -40, 0);
			rain.head.a = 0.4f;
			rain.tail.a = 0.1f;
			break;
		case Type.Snow:
		case Type.SnowLight:
			// Snow and SnowLight build the same three layers, spanning depths 200 to 400, 400 to
			// 500 and 500 to 600.
			snow1 = WeatherSnow.Create(200, 400);
			snow1.transform.SetParent(transform, false);
			snow2 = WeatherSnow.Create(400, 500);
			snow2.transform.SetParent(transform, false);
			snow3 = WeatherSnow.Create(500, 600);
			snow3.transform.SetParent(transform, false);
			break;
		}
	}
	
	void OnDestroy()
	{
	}

	void Update()
	{
		// Starting from zero, the drawn streak count grows by one per second and stops at 99 once
		// the timer reaches 100.
		if (type == Type.RainLight) {
			timer += Time.deltaTime;
			if (timer < 100) {
				rain.SetNumParticle((int)timer);
			}
		}
	}	
}
