/*
 * Interprets text commands fired from SpriteStudio animations during battle and turns them into
 * effects, hits, cut-ins, pauses and sounds. actorDelegate splits a command into
 * whitespace-separated tokens and dispatches on the first one. Effect and hit commands share
 * createEffect, which resolves the anchor part, scale and offset and spawns the effect file named
 * by the second token. Option tokens a handler consumes, such as se: and dam:, are blanked in the
 * shared token array so createEffect skips them. Sounds play only once an effect was actually
 * created.
 */
using UnityEngine;


public static class CmdParser {

	public static void actorDelegate(SpriteStudio ss, string cmd) {

		string[] ops = cmd.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);

		// While the source is playing its rampage animation, nine commands in ten are dropped at
		// random.
		if (ss.GetAnimname() == "rampage" && Random.Range(0.0f, 1.0f) < 0.9f) return;

		if (ops.Length >= 2) {
			if (ops[0] == "eff") {
				parseEffect(ss, ops);
			} else if (ops[0] == "hit") {
				// The component that receives the hit is looked up on the parent in the order
				// player, enemy, minion, and the second token is stored as its last hit name.
				var bp = ss.transform.parent.GetComponent<BattlePlayer>();
				if (bp != null) {
					bp.hit(parseHit(ss, ops));
					bp.lastHit = ops[1];
				} else {
					var be = ss.transform.parent.GetComponent<BattleEnemy>();
					if (be != null) {
						be.hit(parseHit(ss, ops));
						be.lastHit = ops[1];
					} else {
						var bm = ss.transform.parent.GetComponent<BattleMinion>();
						if (bm != null) {
							bm.hit(parseHit(ss, ops));
							bm.lastHit = ops[1];
						}
					}
				}
			} else if (ops[0] == "cutin") {
				var ba = ss.transform.parent.GetComponent<BattleActor>();
				bool isSp2 = false;
				// An enemy's special-attack cut-in outside PVP switches to the alternate cut-in,
				// and isSp2 later skips the attack texture swap and picks the enemy telop sound.
				if (ops[1] == "cutin_attacksp" && ba.Param.IsEnemy && !ba.GetBattleController().IsPVP()) {
					ops[1] = "cutin_attacksp2";
					isSp2 = true;
				}
				var ss2 = parseScreen(ss, ops);
				if (ss2 == null) return;
				// The source animation is held at speed 0 for the whole length of the cut-in.
				ss.SetSpeed(0, ss2.GetTotalTime());
				if (ss2.GetAnimname() == "cutin_illust") {
					ss2.ReplaceTextureNoUV("chara", ba.GetTexInfo(1));
					ss2.ReplaceTextureNoUV("chara_2", ba.GetTexInfo(1));
					ss2.transform.localPosition = new Vector3(0, 0, 0);
					SoundManager.Play("SE_BA_KIME_PRE");
				} else if (ss2.GetAnimname() == "cutin_attacksp_a") {
					ss2.ReplaceTextureNoUV("cut1_1", ss.GetTexInfo(0));
					ss2.ReplaceTextureNoUV("cut1_2", ss.GetTexInfo(0));
					ss2.ReplaceTextureNoUV("cut2_1", ss.GetTexInfo(0));
					ss2.ReplaceTextureNoUV("cut2_2", ss.GetTexInfo(0));
					if (!isSp2) {
						ss2.ReplaceTextureNoUV("attack_sp_1", ss.GetTexInfo(0));
						ss2.ReplaceTextureNoUV("attack_sp_2", ss.GetTexInfo(0));
						ss2.ReplaceTextureNoUV("attack_sp_3", ss.GetTexInfo(0));
						SoundManager.Play("SE_BA_KIME_TELOP");
					} else {
						SoundManager.Play("SE_BA_KIME_TELOP_TEKI");
					}
				}
			} else if (ops[0] == "screen") {
				parseScreen(ss, ops);
			} else if (ops[0] == "stop") {
				parseStop(ss, ops);
			} else {
				Debug.LogError("unknown cmd '" + cmd + "'");
			}
		} else if (ops.Length == 1) {
			if (ops[0] == "special") {
				var ba = ss.transform.parent.GetComponent<BattleActor>();
				// Only this one character number reacts to the single-token special command; any
				// other single token is ignored without a log.
				if (ba.Param.CharaNo == 310) {
					Directive.Create( ba );
				}
			}
		} else {
			Debug.LogError("strange cmd '" + cmd + "'");
		}
	}

	private static string randomSuffix(int numRandom) {
		// Random.Range with ints excludes the upper bound, so numRandom 3 picks _A, _B or _C.
		return "_" + "ABCDEFGHIJ"[Random.Range(0, numRandom)];
	}

	public static void callSound(string se) {

		if (string.IsNullOrEmpty(se)) return;
		if (se == "blank") return;
		// A leading @ asks for a random variant: @SE_DAM_PUNCH may play SE_DAM_PUNCH_B, while an @
		// name outside both lists plays with just the @ removed.
		if (se[0] == '@') {
			se = se.Substring(1);
			switch (se) {
			case "SE_DAM_PUNCH":
			case "SE_DAM_KICK":
			case "SE_DAM_HEAD":
				se += randomSuffix(3);
				break;
			case "SE_DAM_TETSU_BOU":
			case "SE_DAM_ADD_TOBI":
			case "SE_DAM_ADD_TUYO":
				se += randomSuffix(2);
				break;
			}
		}
		SoundManager.Play(se);
	}

	private static void parseStop(SpriteStudio ss, string[] ops) {

		// The defaults give scale 0 for 1.0, so a bare stop freezes the animation; a token ending
		// in % sets the scale (50% gives 0.5), any other token sets the duration, and later tokens
		// override earlier ones.
		float Duration = 1.0f;
		float mScale = 0;
		for (int i=1; i<ops.Length; ++i) {
			if (ops[i] == string.Empty) continue;		// ダメーズ
			if (ops[i].EndsWith("%")) {
				int scale;
				if (int.TryParse(ops[i].Substring(0, ops[i].Length-1), out scale)) {
					mScale = scale / 100.0f;
				} else {
					Debug.LogError("scale format error '" + ops[i] + "'");
				}
			} else {
				float t;
				if (float.TryParse(ops[i], out t)) {
					Duration = t;
				} else {
					Debug.LogError("time format error '" + ops[i] + "'");
				}
			}
		}

		ss.SetSpeed(mScale, Duration);
	}

	private static SpriteStudio parseScreen(SpriteStudio ss, string[] ops) {
		float scale = 1f;
        float offsetX = 0;
        float offsetY = 0;
		// The second token names the effect, loaded as eff_<name>.dss, so options start at index
		// 2.
		string screen = ops[1];	// dss名
		string voice = string.Empty;

		for (int i=2; i<ops.Length; ++i) {
			if (ops[i] == string.Empty) continue;		// フィールド部分は除外
			if (ops[i].StartsWith("se:")) {
				voice = ops[i].Substring("se:".Length);
				ops[i] = string.Empty;		// ダメーズ
			} else if (ops[i].EndsWith("%")) {
				int t;
				if (int.TryParse(ops[i].Substring(0, ops[i].Length-1), out t)) {
					scale = t / 100.0f;
				} else {
					Debug.LogError("scale format error '" + ops[i] + "'");
				}
			} else if (ops[i].Contains(",")) {
				string[] offsets = ops[i].Split(new char[] {','});
				if (offsets.Length == 2) {
					float.TryParse(offsets[0], out offsetX);
					float.TryParse(offsets[1], out offsetY);
				} else if (offsets.Length == 3) {
					float.TryParse(offsets[0], out offsetX);
					float.TryParse(offsets[1], out offsetY);
					Debug.LogWarning("Z offset not supported");
				} else {
					Debug.LogError("invalid offset '" + ops[i] + "'");
				}
				// The Y part is negated after parsing, so an offset of 0,10 gives offsetY -10 and
				// later yofs -190 - 10 = -200.
				offsetY *= -1.0f;
			} else {
				Debug.LogWarning("Unknown parameter '" + ops[i] + "'");
			}
		}

		string ssae = "eff_" + screen + ".dss";

		var ssRet = EffectFactory.Instance.MakeEffect(ssae, 0, true);
		if (ssRet == null) {
			Debug.LogError("dss '" + ssae + "' not found");
			return null;
		}

		callSound(voice);

		// z:-210にする
		ssRet.transform.localPosition = new Vector3(0, 0, -210);
		// Layer 5 is Unity's built-in UI layer, whereas createEffect copies the source's layer.
		ssRet.gameObject.layer = 5;

		ssRet.xofs = offsetX;
		ssRet.yofs = -190+offsetY;
		ssRet.SetScale(scale);

		return ssRet;

	}

	private static SpriteStudio parseEffect(SpriteStudio ss, string[] ops) {

		#region 前準備
		string voice = string.Empty;
		// The default sound comes from BattleDefaults.HitSE keyed by effect name, and an se: token
		// overrides it.
		if (BattleDefaults.HitSE.ContainsKey(ops[1])) {
			voice = BattleDefaults.HitSE[ops[1]];
		}
		for (int i=2; i<ops.Length; ++i) {
			if (ops[i].StartsWith("se:")) {
				voice = ops[i].Substring("se:".Length);
				ops[i] = string.Empty;		// ダメーズ
			}
		}
		#endregion

		var ba = ss.transform.parent.GetComponent<BattleActor>();
		SpriteStudio ssnew;
		// While the actor is moving, walking in or reordering, the effect is anchored at the
		// foot_p part and kept at the actor's own depth.
		if (ba.state == BattleActor.State.MoveF || ba.state == BattleActor.State.MoveB
			|| ba.state == BattleActor.State.WalkIn || ba.state == BattleActor.State.Reorder) {

			// With X scale 1 the correction baofs is 0; with X scale -1 it is 2 * basex, so basex
			// 100 and an effect xofs of 30 give x = 100 + 30 - 200 = -70.
			var basex = ss.transform.parent.transform.localPosition.x;
			var baofs = (1 - ss.GetXScale()) * basex; // プレイヤの位置による反転をキャンセル
			int weather = ba.GetBattleController().GetWaether();
			// Weather values 1 and 2 swap the smoke effects for splash ones.
			if (weather == 1 || weather == 2) {
				if (ops[1] == "smoke_01") {
					ops[1] = "splash_01";
				}
				if (ops[1] == "smoke_02") {
					ops[1] = "splash_02";
				}
			}
			ssnew = createEffect(ss, ops, "foot_p");
			// createEffect may return null, in which case nothing is placed.
			if (ssnew == null) return null;
			ssnew.transform.localPosition = new Vector3(ss.transform.parent.transform.localPosition.x + ssnew.xofs - baofs, ss.transform.parent.transform.localPosition.y - ssnew.yofs, ss.transform.parent.transform.localPosition.z);
			// xofs and yofs only carried the computed offset, so they are zeroed once it is baked
			// into the position.
			ssnew.xofs = 0;
			ssnew.yofs = 0;

			if (ss.transform.parent.GetComponent<BattleActor>().Param.IsEnemy) {
				ssnew.SetMasterHFlip(true);
			}

		} else {
			// Here the base X is the actor position plus the enemy_p part's displayed X, scaled by
			// the source scale.
			var enemyx = ss.GetPartsDispX("enemy_p") * ss.GetScale();
			var basex = ss.transform.parent.transform.localPosition.x + enemyx;
			var baofs = (1 - ss.GetXScale()) * basex; // プレイヤの位置による反転をキャンセル

			ssnew = createEffect(ss, ops, "effect_p");
			if (ssnew == null) return null;
			// The charge effect takes the source's texture and is placed at z -210 like screen
			// effects; other effects go 2 below the actor's z.
			if (ops[1] == "sp_charge") {
				// 特殊
				ssnew.ReplaceTextureNoUV("eff_charge_fukidashi", ss.GetTexInfo(0));
                ssnew.SetPseudoPerspective(1.0f, 1.0f);
				ssnew.transform.localPosition = new Vector3(ss.transform.parent.transform.localPosition.x + ssnew.xofs - baofs, ss.transform.parent.transform.localPosition.y - ssnew.yofs, -210f);
			} else {
                ssnew.transform.localPosition = new Vector3(ss.transform.parent.transform.localPosition.x + ssnew.xofs - baofs, ss.transform.parent.transform.localPosition.y - ssnew.yofs, ss.transform.parent.transform.localPosition.z - 2f);
            }

			ssnew.xofs = 0;		// fx初期化忘れまくり
			ssnew.yofs = 0;		//
		}

		if (ssnew == null) return null;

		callSound(voice);

        return ssnew;
    }

    private static int parseHit(SpriteStudio ss, string[] ops) {

		int baseDamage = 0;

		string voice = string.Empty;
		if (BattleDefaults.HitSE.ContainsKey(ops[1])) {
			voice = BattleDefaults.HitSE[ops[1]];
		}
		for (int i=2; i<ops.Length; ++i) {
			if (ops[i].StartsWith("se:")) {
				voice = ops[i].Substring("se:".Length);
				ops[i] = string.Empty;		// ダメーズ
			} else if (ops[i].StartsWith("dam:")) {
				// The damage must be written as dam:<number>%: dam:120% yields 120, while dam:% or
				// a missing % is logged as invalid, and the token is blanked either way.
				int len = ops[i].IndexOf('%');
				if (len > "dam:".Length) {
					int dam;
					if (int.TryParse(ops[i].Substring("dam:".Length, len - "dam:".Length), out dam)) {
						baseDamage = dam;
					} else {
						Debug.LogError("dam format error '" + ops[i] + "'");
					}
				} else {
					Debug.LogError("invalid format '" + ops[i] + "'");
				}
				ops[i] = string.Empty;
			}
		}

		var ss2 = createEffect(ss, ops, "effect_p");
		// Unity's object bool check treats a missing effect as false, so without an effect no
		// sound plays, but the parsed damage is still returned.
		if (ss2) {
			var enemyx = ss.GetPartsDispX("enemy_p") * ss.GetScale();
			var basex = ss.transform.parent.transform.localPosition.x + enemyx;
			var baofs = (1 - ss.GetXScale()) * basex; // プレイヤの位置による反転をキャンセル
			// Hit effects sit 1 below the actor's z, and effects from enemies are flipped
			// horizontally.
			ss2.transform.localPosition = new Vector3(ss.transform.parent.transform.localPosition.x + ss2.xofs - baofs, ss.transform.parent.transform.localPosition.y - ss2.yofs, ss.transform.parent.transform.localPosition.z - 1f);
			ss2.xofs = 0;		// fx初期化忘れまくり
			ss2.yofs = 0;		//

			if (ss.transform.parent.GetComponent<BattleActor>().Param.IsEnemy) {
				ss2.SetMasterHFlip(true);
			}
			callSound(voice);
		}

		return baseDamage;
	}

	private static SpriteStudio createEffect(SpriteStudio ss, string[] ops, string defParts) {

		float fxofs = 0;    // オフセット指定
		float fyofs = 0;    // オフセット指定
		float scale = 1.0f;

		string parts = defParts;
		bool haveParts = false;

		string effect = ops[1];
		// A blank effect yields null, which callers take as nothing to place and no sound to play.
		if (effect == "blank") return null;

		if (effect.StartsWith("echo_")) {
			parts = "echo_p";
		}


		for (int i=2; i<ops.Length; ++i) {
			if (ops[i] == string.Empty) continue;		// ダメーズ
			// S, M and L are preset scales; a % token gives an exact one, so 150% gives 1.5.
			if (ops[i] == "S") {
				scale = 0.25f;
			} else if (ops[i] == "M") {
				scale = 0.75f;
			} else if (ops[i] == "L") {
				scale = 2.0f;
			} else if (ops[i].EndsWith("%")) {
				int t;
				if (int.TryParse(ops[i].Substring(0, ops[i].Length-1), out t)) {
					scale = t / 100.0f;
				} else {
					Debug.LogError("scale format error '" + ops[i] + "'");
				}
			} else if (ops[i].Contains(",")) {
				string[] offsets = ops[i].Split(new char[] {','});
				if (offsets.Length == 2) {
					float.TryParse(offsets[0], out fxofs);
					float.TryParse(offsets[1], out fyofs);
				} else if (offsets.Length == 3) {
					float.TryParse(offsets[0], out fxofs);
					float.TryParse(offsets[1], out fyofs);
					Debug.LogWarning("Z offset not supported");
				} else {
					Debug.LogError("invalid offset '" + ops[i] + "'");
				}
				fyofs *= -1.0f;
			} else if (!haveParts) {
				parts = ops[i];
				haveParts = true;
			} else {
				Debug.LogWarning("Unknown parameter '" + ops[i] + "'");
			}
		}

		int partIdx = ss.GetPartsID(parts);
		if (partIdx < 0) {
			Debug.LogError("parts '" + parts + "' not found");
			return null;
		}

		// The part's displayed position is added before scaling, then the sum is multiplied by the
		// source scale: part X 40 with offset 10 at scale 0.5 gives xofs 25.
		fxofs += ss.GetPartsDispX(partIdx);
		fyofs += ss.GetPartsDispY(partIdx);

		string ssae = "eff_" + effect + ".dss";

		var ssRet = EffectFactory.Instance.MakeEffect(ssae, 0, true);
		if (ssRet == null) {
			Debug.LogError("dss '" + ssae + "' not found");
			return null;
		}

		ssRet.gameObject.layer = ss.gameObject.layer;

		ssRet.xofs = fxofs * ss.GetScale();
		ssRet.yofs = fyofs * ss.GetScale();
		// The final size is the source scale times the option scale, so 0.5 with M gives 0.375.
		ssRet.SetScale(ss.GetScale() * scale);

		return ssRet;

	}

}
