/*
 * Drives one battle command button in Unity, built from the parts of one SpriteStudio file and
 * placed at one of six fixed slot positions. Create makes the object and calls init, which picks
 * out the parts by animation name and stacks them along z. initStyle must fill the buff tables
 * before SetStyle or a style swap reads them. Other code pushes state in through setters (tension,
 * special count, enable, stun, reorder, shake), and Update turns that state into per-frame motion:
 * touch scaling, sliding between slots with a style swap halfway, shaking and an eased gauge
 * change.
 */
using UnityEngine;

public class BattleButton : MonoBehaviour {
	const float dark = 2 / 3f;	//彩度明度を変更する
	
	/// <summary>
	/// Eighteen values, three (x, y, z) per slot, for six slots: slots 0 to 2 sit at x -130 or -159
	/// and slots 3 to 5 at x 130 or 160, rows at y -230, -331 and -432.
	/// </summary>
	static readonly int[] pos = { -130, -230, 60, -159, -331, 50,	// 0,1,2
									-130, -432, 40, 130, -230, 30,	// 3,4,5
									160, -331, 20, 130, -432, 10 }; // 6.7,8
	readonly Color32 col100 = new Color32( 213, 125, 0 ,255 );
	readonly Color32 col200 = new Color32( 244, 57, 0, 255 );

	readonly Color32 colLight = Color.white;
	/// <summary>
	/// White moved two thirds of the way to black, so a disabled button keeps about a third of its
	/// brightness.
	/// </summary>
	readonly Color32 colDark = Color.Lerp(Color.white, Color.black, dark);
	readonly Color32 colUp = new Color32( 185, 216, 235, 255 );
	readonly Color32 colDown = new Color32( 75, 0, 0, 255 );
	int no;									//配置場所番号
	/// <summary>
	/// Slot the button is in or sliding to; it changes as soon as SetReorder is called, not when
	/// the slide ends.
	/// </summary>
	int order;
	/// <summary>
	/// Target gauge value: 0 to 100 fills the gauge once, and 100 or more switches it to col200.
	/// </summary>
	int tension;
	int spcount;
	int style;
	float totalTime;
	/// <summary>
	/// Value the gauge shows now, eased toward tension by Update.
	/// </summary>
	float tensionNow;
	/// <summary>
	/// Step added to tensionNow each frame; it starts at half the change and halves down to a floor
	/// of 0.5.
	/// </summary>
	float delta;
	/// <summary>
	/// Seconds left before the gauge starts to move after SetTension.
	/// </summary>
	float stay;
	float shaking;
	bool reordering;
	bool ascend;
	/// <summary>
	/// 0 means no style swap, 1 a swap pending until the slide's midpoint, and 2 a swap already
	/// applied.
	/// </summary>
	int skillChange;
	int attackNo;
	float time;
	Vector3 reorderStartPos;

	bool touched;
	float scale;
	
	SpriteStudio ssBg;
	SpriteStudio ssGauge100;
	SpriteStudio ssGaugeCol;
	SpriteStudio ssTop;
	SpriteStudio ssFlash;
	SpriteStudio ssChara;
	SpriteStudio ssCount;
	SpriteStudio ssCount0;
	SpriteStudio ssSkill;
	SpriteStudio ssBuff;
	SpriteStudio ssBuffLv;
	SpriteStudio ssAdd;
	SpriteStudio ssStun;
	SpriteStudio ssMelee;
	SpriteStudio ssProhibition;
	SpriteStudio ssProhibitionSp;
	SpriteStudio ssCountDown;
	SpriteStudio ssCountUp;
	SpriteStudio ssRare;
	SpriteStudio ssMax;
	SpriteStudio ssChain;
	string oldstr;
	/// <summary>
	/// Rows are styles 0 and 1, columns the three buff slots; attackBuff holds icon indexes and
	/// attackPow holds +3, -3 or 0.
	/// </summary>
	int[,] attackBuff;
	int[,] attackPow;

	bool enable;							//ボタンが選択できるか
	/// <summary>
	/// Linear search returning the first part with that animation name, or null.
	/// </summary>
	SpriteStudio selectDss(SpriteStudio[] arr, string animname) {
		foreach (var s in arr) {
			if (s.GetAnimname() == animname) return s;
		}
		return null;
	}

	public static BattleButton Create(GameObject parent, int no, int cardNo) {
		GameObject go = new GameObject("BattleButton");
		go.layer = 5;
		// SetParent with worldPositionStays false keeps these values as the local position under
		// the parent.
		go.transform.Translate(pos[no * 3], pos[no * 3 + 1], pos[no * 3 + 2]);
		go.transform.SetParent(parent.transform, false);
		BattleButton ret = go.AddComponent<BattleButton>();
		ret.init(no, cardNo); 
		return ret;
	}

	public void init(int no_, int cardNo) {
		no = no_;
		order = no;
		tension = 0;
		tensionNow = 0f;
		delta = 0f;
		stay = 0f;
		spcount = -1;

		// An empty slot is hidden and gets no sprite parts; GetOrder then reports -1 for it.
		if (cardNo <= 0) {
			gameObject.SetActive(false);
			return;
		}

		float z = 0;
		SpriteStudio[] arr = SpriteStudio.CreateAll("ui_button_01.dss", false, true, "SS");
		foreach (var s in arr) {
			s.gameObject.SetActive(true);
			s.gameObject.layer = 5;
			s.transform.SetParent(transform, false);
		}

		// 上
		ssStun = selectDss(arr, "button_eff_faint");
		ssStun.SetLoop(true);
		// The parts here share z = 1; each later part gets the next z up, so their order below
		// sets the stacking.
		ssStun.transform.Translate(0f, 0f, z += 1);
		ssStun.gameObject.SetActive(false);

		ssMelee = selectDss(arr, "melee");
		ssMelee.transform.Translate(0f, 0f, z);
		ssMelee.gameObject.SetActive(false);

		ssProhibition = selectDss(arr, "prohibition_count0");
		ssProhibition.transform.Translate(0f, 0f, z);
		ssProhibition.gameObject.SetActive(false);

		ssProhibitionSp = selectDss(arr, "prohibition_sp");
		ssProhibitionSp.transform.Translate(0f, 0f, z);
		ssProhibitionSp.gameObject.SetActive(false);
		ssProhibitionSp.SetAutoHide(true);

		ssCountDown = selectDss(arr, "sp_countdown");
		ssCountDown.transform.Translate(0f, 0f, z);
		ssCountDown.gameObject.SetActive(false);
		ssCountDown.SetAutoHide(true);

		ssCountUp = selectDss(arr, "sp_countup");
		ssCountUp.transform.Translate(0f, 0f, z);
		ssCountUp.gameObject.SetActive(false);
		ssCountUp.SetAutoHide(true);

		ssMax = selectDss(arr, "tension_max");
		ssMax.transform.Translate(0f, 0f, z);
		ssMax.gameObject.SetActive(false);
		ssMax.SetAutoHide(true);

		ssRare = selectDss(arr, "rarity_btn");
		ssRare.transform.Translate(0f, 0f, z);
		ssRare.gameObject.SetActive(false);

		selectDss(arr, "gauge_light").gameObject.SetActive(false);

		ssSkill = selectDss(arr, "action");
		ssSkill.transform.Translate(0f, 0f, z += 1);

		ssBuffLv = selectDss(arr, "eff_level");
		ssBuffLv.transform.Translate(0f, 0f, z += 1);

		ssBuff = selectDss(arr, "action_eff");
		ssBuff.transform.Translate(0f, 0f, z += 1);

		ssChara = selectDss(arr, "chara");
		ssChara.transform.Translate(0f, 0f, z += 1);

		ssCount = selectDss(arr, "count");
		ssCount.transform.Translate(0f, 0f, z += 1);

		ssCount0 = selectDss(arr, "count0");
		ssCount0.transform.Translate(0f, 0f, z += 1);
		ssCount0.gameObject.SetActive(false);
		ssCount0.SetLoop(true);

		ssChain = selectDss(arr, "chain_light");
		ssChain.transform.Translate(0f, 0f, z += 1);
		ssChain.gameObject.SetActive(false);

		ssTop = selectDss(arr, "button_frame");
		ssTop.transform.Translate(0f, 0f, z += 1);
		ssTop.transform.SetParent(transform, false);

		ssAdd = selectDss(arr, "button_add");
		ssAdd.transform.Translate(0f, 0f, z += 1);
		ssAdd.transform.SetParent(transform, false);

		ssGauge100 = selectDss(arr, "gauge");
		ssGauge100.gameObject.layer = 5;
		ssGauge100.transform.Translate(0f, 0f, z += 1);
		ssGauge100.transform.SetParent(transform, false);
		ssGauge100.OverrideColor(col100, PRIROVEL.DSS.BLEND_TYPE.NONE);
		// Speed 0 stops playback; the fill level is picked by SetTime from the tension instead.
		ssGauge100.SetSpeed(0);
		
		ssBg = selectDss(arr, "button_bg");
		ssBg.transform.Translate(0f, 0f, z += 1);

		ssFlash = selectDss(arr, "button_light");
		ssFlash.transform.Translate(0f, 0f, z += 1);
		ssFlash.SetLoop(true);
		ssFlash.gameObject.SetActive(false);

		//ゲージ増減時に一時的に上にのぼってくるゲージ
		ssGaugeCol = SpriteStudio.Create("ui_button_01.dss", "gauge", true, "SS");
		ssGaugeCol.gameObject.layer = 5;
		ssGaugeCol.transform.SetParent(transform, false);
		ssGaugeCol.SetSpeed(0f);
		ssGaugeCol.gameObject.SetActive(false);

		// Tension maps linearly onto this time: tension 50 sets the gauge to half of totalTime.
		totalTime = ssGaugeCol.GetTotalTime();

		// tension is already 0, so this only sets the 0.3 s delay.
		SetTension(tension);
		SetEnable(false);
		touched = false;
		scale = 1;
	}

	//ボタンのレアリティをセット。
	public void SetRarity(int rarity) {
		if (rarity <= 0) return;
		ssRare.gameObject.SetActive(true);
		// Each rarity step shifts the texture 48 pixels: rarity 1 uses offset 0, rarity 3 offset
		// 96.
		ssRare.SetUVOffset("rarity_1", 48 * (rarity - 1), 0);
	}

	public void initStyle(BuffDebuff.Buff[] buff0, BuffDebuff.Buff[] buff1) {
		attackBuff = new int[2, 3];
		attackPow = new int[2, 3];

		for (int no = 0; no < 3; ++no) {
			if (buff0.Length <= no) {
				attackBuff[0, no] = 0;
				attackPow[0, no] = 0;
			} else {
				attackBuff[0, no] = BuffDebuff.GetIconIndex(buff0[no].BuffId);
				// Any non-negative power counts as a raise, so only the sign reaches the icon.
				int value = (int)(buff0[no].Power < 0 ? -3 : 3);
				// An icon index of 0 means no icon, so its level marker is cleared too.
				attackPow[0, no] = attackBuff[0, no] == 0 ? 0 : value;
				Debug.Log("button buff icon " + buff0[no].BuffId + " idx:" + attackBuff[0, no]);
			}
			if (buff1.Length <= no) {
				attackBuff[1, no] = 0;
				attackPow[1, no] = 0;
			} else {
				attackBuff[1, no] = BuffDebuff.GetIconIndex(buff1[no].BuffId);
				int value = (int)(buff1[no].Power < 0 ? -3 : 3);
				attackPow[1, no] = attackBuff[1, no] == 0 ? 0 : value;
				Debug.Log("button buff icon " + buff1[no].BuffId + " idx:" + attackBuff[1, no]);
			}
		}
	}

	public void Update() {
		if (touched) {
			// Grows at 2 per second up to 1.1 while touched, then shrinks at 1 per second back to
			// 1.
			if (scale < 1.1f) {
				scale += Time.deltaTime * 2;
				if (scale > 1.1f) scale = 1.1f;
				transform.localScale = new Vector3(scale, scale, 1);
			}
		} else {
			if (scale > 1) {
				scale -= Time.deltaTime;
				if (scale < 1) scale = 1;
				transform.localScale = new Vector3(scale, scale, 1);
			}
		}
		
		if (reordering) {
			time += Time.deltaTime;
			// The slide lasts 0.5 s; the skill block below is skipped on the last frame because
			// skillChange is reset here first.
			if (time >= 0.5f) {
				time = 0.5f;
				reordering = false;
				if (skillChange != 0) {
					skillChange = 0;
					ssSkill.StartLoopAnimation();
				}
			}

			Vector3 start = reorderStartPos;
			Vector3 dest = new Vector3(pos[order * 3], pos[order * 3 + 1], pos[order * 3 + 2]);
			// SmoothStep eases the slide so it starts and ends slowly.
			Vector3 step = Vector3.Lerp(start, dest, Mathf.SmoothStep(0, 1, time / 0.5f));
			transform.localPosition = step;
			if (skillChange > 0) {
				float change = 0.25f;
				// Moving into slots 0 to 2 plays the out animation for 0.25 s, swaps the style,
				// then plays in; ascend plays the same two halves reversed.
				if (!ascend) {
					if (time < change) {
						float i = time / change;
						ssSkill.SetTimeWithState(ssSkill.GetOutTime() + ssSkill.GetOutAnimationTime() * i, SpriteStudio.INOUT.OUT);
					}	else {
						if (skillChange == 1) {
							skillChange = 2;
							// skillChange moves to 2 here, so the swap runs once per slide.
							SetStyle(attackNo);
						}
						float i = (time - change) / change;
						ssSkill.SetTimeWithState(ssSkill.GetInTime() + ssSkill.GetInAnimationTime() * i, SpriteStudio.INOUT.IN);			
					}
				}	else {
					if (time < change) {
						float i = 1-time / change;
						ssSkill.SetTimeWithState(ssSkill.GetInTime() + ssSkill.GetInAnimationTime() * i, SpriteStudio.INOUT.IN);
					}	else {
						if (skillChange == 1) {
							skillChange = 2;
							SetStyle(attackNo);
						}
						float i = 1-(time - change) / change;
						ssSkill.SetTimeWithState(ssSkill.GetOutTime() + ssSkill.GetOutAnimationTime() * i, SpriteStudio.INOUT.OUT);			
					}
				}
			}
		}

		if (shaking > 0) {
			// Shaking jitters 10 units around the slot's home position and snaps back there when
			// time runs out; it overrides the slide's position for that frame.
			Vector3 step = new Vector3(pos[order*3], pos[order*3 + 1], pos[order*3 + 2]);
			shaking -= Time.deltaTime;
			if (shaking > 0) {
				float r = Random.Range(0, Mathf.PI * 2);
				step.x += Mathf.Sin(r) * 10;
				step.y -= Mathf.Cos(r) * 10;
			} else {
				shaking = 0;
			}
			transform.localPosition = step;
		}

		if (stay > 0) {
			stay -= Time.deltaTime;
			if (stay < 0) {
				stay = 0;
			}
		}

		// Not scaled by frame time: a rise from 0 to 60 goes 30, 45, 52.5, 56.25, 58.125, 59.06,
		// 59.56, then clamps to 60 on the next frame.
		if (tension > tensionNow) {
			if (stay == 0) {
				tensionNow += delta;
			}
			if (tensionNow >= tension) {
				tensionNow = tension;
				ssGauge100.SetTime(totalTime * tensionNow / 100f);
				ssGaugeCol.gameObject.SetActive(false);
				if (tension >= 100) {
					ssGauge100.OverrideColor(col200, PRIROVEL.DSS.BLEND_TYPE.NONE);
				}
			}	else {
				if (stay == 0) {
					delta *= 0.5f;
				}
				
				if (delta < 0.5f) {
					delta = 0.5f;
				}

				ssGaugeCol.transform.localPosition = new Vector3(0, 0, ssGauge100.transform.localPosition.z + 0.5f);
				// While rising, the extra gauge marks the new level in colUp and the main gauge
				// trails at the current value.
				ssGaugeCol.SetTime(totalTime * tension / 100f);				
				ssGauge100.SetTime(totalTime * tensionNow / 100f);
				ssGaugeCol.gameObject.SetActive(true);
			}
		} else if (tension < tensionNow) {
			if (stay == 0) {
				tensionNow -= delta;
			}
			if (tensionNow < tension) {
				tensionNow = tension;
				ssGauge100.SetTime(totalTime * tension / 100f);
				ssGaugeCol.gameObject.SetActive(false);
			}	else {
				if (stay == 0) {
					delta *= 0.5f;
				}

				if (delta < 0.5f) {
					delta = 0.5f;
				}

				ssGaugeCol.transform.localPosition = new Vector3(0, 0, ssGauge100.transform.localPosition.z + 0.5f);
				// While falling, the roles swap: the main gauge drops straight to the target and
				// the colDown gauge shrinks from the current value.
				ssGaugeCol.SetTime(totalTime * tensionNow / 100f);				
				ssGauge100.SetTime(totalTime * tension / 100f);
				ssGaugeCol.gameObject.SetActive(true);
			}
		}

		// The flash shows only while the special count is exactly 0; the start value -1 keeps it
		// off.
		if (spcount == 0) {
			ssFlash.gameObject.SetActive(true);
		}	else {
			ssFlash.gameObject.SetActive(false);
		}
	}

	public void SetReorder(int no) {	// リオーダー行動開始
		reorderStartPos = transform.localPosition;
		order = no;
		reordering = true;
		time = 0;
	}

	/// <summary>
	/// Only a move between the front slots 0 to 2 and the back slots 3 to 5 starts a style swap,
	/// which the next slide plays in Update; moves within a side change nothing.
	/// </summary>
	public void ChangeStyle(BattleParam.PlayerTeam deck, int oldOrder, int newOrder) {
		if ((oldOrder < 3) ^ (newOrder < 3)) {
			// 攻撃スタイル置き換え
			attackNo = newOrder < 3 ? 1 : 0;
			ascend = attackNo == 0;
			skillChange = 1;
		}
	}

	public void SetSpCount(int count, bool spReady = false) {
		// spcount starts at -1, so the first call always draws.
		if (spcount == count) {
			return;
		}
		spcount = count;
		if (count == 0) {
			ssCount.gameObject.SetActive(false);
			SetSpEnable(spReady);
		}	else {
			// Ones digit offset is 20 pixels per digit and the tens part is shown only from 10 up:
			// 23 gives offsets 60 and 40.
			ssCount.SetUVOffset("count_base", (count % 10) * 20, 0);
			if (count < 10) {
				ssCount.SetVisible("count_2digits", false);
			} else {
				ssCount.SetVisible("count_2digits", true);
				ssCount.SetUVOffset("count_2digits", (count / 10) * 20, 0);
			}
			ssCount.gameObject.SetActive(true);
			ssCount0.gameObject.SetActive(false);
			ssProhibition.gameObject.SetActive(false);
		}
	}

	public void SetSpEnable(bool f) {
		// Has an effect only while the count is 0: ready shows count0, otherwise the prohibition
		// mark.
		if (spcount == 0) {
			if (f) {
				ssCount0.gameObject.SetActive(true);
				ssProhibition.gameObject.SetActive(false);
			}	else {
				ssCount0.gameObject.SetActive(false);
				ssProhibition.gameObject.SetActive(true);
			}
		}
	}

	public void SetSpEffect(bool up) {
		if (up) {
			// Rewinds to the start so a repeated effect replays from the beginning.
			ssCountUp.SetTime(0f);
			ssCountUp.gameObject.SetActive(true);
		}	else {
			ssCountDown.SetTime(0f);
			ssCountDown.gameObject.SetActive(true);
		}
	}

	public bool IsSetSpLock() {
		// Stays true after unlocking until the part is deactivated, since SetSpLock(false) only
		// starts the out animation.
		return ssProhibitionSp.gameObject.activeSelf;
	}

	public void SetSpLock(bool f) {
		SetSpEnable(f);

		if (f) {
			ssProhibitionSp.gameObject.SetActive(f);

			ssProhibitionSp.StartInAnimation();
		}	else {
			ssProhibitionSp.StartOutAnimation();
		}
	}

	public void SetTension(int tension_) {
		if (tension != tension_) {
			if (tension >= 100 && tension_ < 100) {
				ssGauge100.OverrideColor(col100, PRIROVEL.DSS.BLEND_TYPE.NONE);
			}
			if (tension < 100 && tension_ >= 100) {
				ssMax.SetTime(0f);
				ssMax.gameObject.SetActive(true);
			}
			// Half the change, so the first eased frame covers half the distance.
			delta = Mathf.Abs(tension_ - tension) / 2f;
			if (tension < tension_) {
				ssGaugeCol.OverrideColor(colUp, PRIROVEL.DSS.BLEND_TYPE.NONE);
			}	else {
				ssGaugeCol.OverrideColor(colDown, PRIROVEL.DSS.BLEND_TYPE.NONE);
			}
			tension = tension_;
		}
		// Set on every call, even with an unchanged value, so each call delays the gauge by
		// another 0.3 s.
		stay = 0.3f;
	}

	/// <summary>
	/// no is a style row, 0 or 1; each style shifts the skill image 145 pixels.
	/// </summary>
	public void SetStyle(int no) {
		ssSkill.SetUVOffset("action_01", 145 * no, 0);
		ssSkill.SetUVOffset("action_02", 145 * no, 0);

		if (attackBuff[no, 0] == 0 && attackBuff[no, 1] == 0 && attackBuff[no, 2] == 0) {
			ssBuff.gameObject.SetActive(false);
			ssBuffLv.gameObject.SetActive(false);
		}	else {
			ssBuff.gameObject.SetActive(true);
			ssBuffLv.gameObject.SetActive(true);

			// Icons sit in a grid of 11 per row in 45-pixel cells: index 25 gives offset (135,
			// 90).
			ssBuff.SetUVOffset("eff1", attackBuff[no, 0] % 11 * 45, attackBuff[no, 0] / 11 * 45);
			ssBuff.SetUVOffset("eff2", attackBuff[no, 1] % 11 * 45, attackBuff[no, 1] / 11 * 45);
			ssBuff.SetUVOffset("eff3", attackBuff[no, 2] % 11 * 45, attackBuff[no, 2] / 11 * 45);

			// 上下
			int value = 0;	
			// Level offsets are 0 for none, 18 for a raise and 36 for a drop.
			if (attackPow[no, 0] > 0) {
				value = 18;
			} else if (attackPow[no, 0] < 0) {
				value = 36;
			}
			ssBuffLv.SetUVOffset("eff_level1", value, 0);	//なし　強化　弱体で値をかえる
			value = 0;	
			if (attackPow[no, 1] > 0) {
				value = 18;
			} else if (attackPow[no, 1] < 0) {
				value = 36;
			}
			ssBuffLv.SetUVOffset("eff_level2", value, 0);	//なし　強化　弱体で値をかえる
			value = 0;	
			if (attackPow[no, 2] > 0) {
				value = 18;
			} else if (attackPow[no, 2] < 0) {
				value = 36;
			}
			ssBuffLv.SetUVOffset("eff_level3", value, 0);	//なし　強化　弱体で値をかえる
		}
	}

	public void SetTexture(SpriteStudio.TexInfo tinfo) {
		ssSkill.ReplaceTextureNoUV("action_01", tinfo, 0, 0);
		ssSkill.ReplaceTextureNoUV("action_02", tinfo, 0, 0);
		ssChara.ReplaceTextureNoUV("chara_01", tinfo, 0, 0);
	}

	public bool GetEnable() {
		return enable;
	}

	/// <summary>
	/// Tints the main parts light or dark; the gauges, flash and status effects keep their own
	/// colours.
	/// </summary>
	public void SetEnable(bool f) {
		enable = f;
		if (f) {
			ssTop.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssBg.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssChara.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssCount.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssCount0.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssSkill.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssBuff.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssBuffLv.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssRare.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
		} else {
			ssTop.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssBg.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssChara.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssCount.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssCount0.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssSkill.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssBuff.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssBuffLv.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			ssRare.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
		}
	}

	//ボタンがY位置より上にいるかどうか
	//-1 下  0　当たり判定内　1 上
	public int IsUpper(float x, float y)
	{
		// Example with the button at y -230: y -290 gives -1, y -200 gives 0 and y -100 gives 1.
		if(Mathf.Abs(transform.localPosition.x - x) >= 130){
			return -1;
		}
		if(transform.localPosition.y - 50 >= y){
			return -1;
		}
		if(transform.localPosition.y + 100 < y){
			return 1;
		}
		return 0;
	}

	public bool Contains(float x, float y) {
		// touched is cleared on every call and set only on a hit, so Update's scaling follows the
		// latest hit test.
		touched = false;
		if (reordering) {
			return false;
		}
		if (!enable) {
			return false;
		}
		// The hit box is 260 by 100 around the current position, so a shaking button's box moves
		// with it.
		if (Mathf.Abs(transform.localPosition.x - x) < 130)
		{
			if (Mathf.Abs(transform.localPosition.y - y) < 50)
			{
				touched = true;
				return true;
			}
		}
		return false;
	}

	public void Shake(float val) {
		shaking = val;
	}

	public void SetStun(bool f) {
		ssStun.gameObject.SetActive(f);
		// Always disables, even when the stun mark is removed.
		SetEnable(false);
	}

	public void SetChain(bool f) {
		if (ssChain != null) {
			ssChain.gameObject.SetActive(f);
		}
	}

	public void TutorialLightSpCount(bool f) {
		if (f) {
			// Only the counter part that is showing for the current count is relit or dimmed.
			if (spcount == 0) {
				ssCount0.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			} else {
				ssCount.OverrideColor(colLight, PRIROVEL.DSS.BLEND_TYPE.MIX);
			}
		} else {
			if (spcount == 0) {
				ssCount0.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			} else {
				ssCount.OverrideColor(colDark, PRIROVEL.DSS.BLEND_TYPE.MIX);
			}
		}
	}

	public int GetOrder() {
		// Empty slots, hidden in init, report -1 instead of their slot.
		if (!gameObject.activeSelf) {
			return -1;
		}
		return order;
	}
}
