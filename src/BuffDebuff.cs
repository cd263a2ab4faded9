/*
 * Builds, stores and applies battle buffs and debuffs. It turns style, attack and chain
 * master-table rows into Buff objects, applies immediate effects such as damage, heal, stun and
 * damage over time, and folds standing buffs into damage, heal and UI totals. Throughout, a buff's
 * affected side is the XOR of "caster is enemy" and "Target == 1", and the actors it reaches are
 * decided by GetRangeTarget orders plus isTarget filters. Attack and chain buffs fix their targets
 * at creation as a TargetIdx bitmask. Later checks therefore rely on that mask rather than the
 * original range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIROVEL.Engine;
using UnityEngine;

public class BuffDebuff
{
	/// <summary>
	/// Values are cast directly from the master tables' BuffTypeNo and written to the serialized
	/// stream as ints, so each member's position must stay stable.
	/// </summary>
	public enum BuffId
	{
		None,
		AttackPower,
		xxx_02,
		CoopRate,
		CriticalRate,
		DefensePower,
		xxx_06,
		RecoveryPower,
		TensionBoost,
		Tension,
		xxx_10,
		CureAll,
		Dot,
		CureDot,
		Stun,
		CureStun,
		Damage,
		Heal,
		xxx_18,
		Hot,
		JammingCoop,
		xxx_21,
		DotRate,
		StunRate,
		RecoverDropUp,
		ResistantStun,
		DefenseFromForce,
		xxx_27,
		ResistantDot,
		JammingSpAttack,
		FixHeal,
		InvokeBuffEnemy,
		InvokeBuffFriend
	}

	/// <summary>
	/// NumSource follows the real sources and is not assigned as a buff source by any code shown
	/// here.
	/// </summary>
	public enum BuffSource
	{
		Attack,
		Special,
		Style,
		Coop,
		Area,
		NumSource
	}

	/// <summary>
	/// Intermediate bag filled from a master-table row and turned into a Buff by Create, which
	/// copies each field except Power through getPower.
	/// </summary>
	public class BuffParam
	{
		public BuffId BuffId;

		public int Target;

		public float Rate;

		public float Power;

		public float EffectValue1;

		public int Remain;

		public float ReleseRate;

		public int EffectRange;

		public int[] EffectChara;

		public int[] EffectForce;

		public int[] EffectGroup;

		public int Caster;

		public BuffSource Source;
	}

	/// <summary>
	/// Target is read relative to Caster: Caster is 0 for the player side and 1 for the enemy side,
	/// and Target == 1 flips the affected side. Remain 9999 is passed through unchanged by getTurn
	/// and hides the turn fields in ToString.
	/// </summary>
	public class Buff
	{
		public int Caster;

		public BuffId BuffId;

		public BuffSource Source;

		public int Target;

		public float Power;

		public int Remain;

		public float Rate;

		public float ReleseRate;

		public float EffectValue1;

		public int TargetIdx;

		public int EffectRange;

		public int[] EffectChara;

		public int[] EffectForce;

		public int[] EffectGroup;

		/// <summary>
		/// TargetIdx is a bitmask tested by ActorParam.Idx in isTarget; 63 sets bits 0 through 5,
		/// so by default no actor with Idx 0 to 5 is excluded by the mask.
		/// </summary>
		public Buff()
		{
			TargetIdx = 63;
		}

		/// <summary>
		/// Copies each filter array element by element so the copy can be changed without touching
		/// the source; all three arrays must be non-null because their Length is read.
		/// </summary>
		public Buff DeepCopy()
		{
			Buff buff = new Buff
			{
				Caster = Caster,
				BuffId = BuffId,
				Source = Source,
				Target = Target,
				Power = Power,
				EffectValue1 = EffectValue1,
				Remain = Remain,
				Rate = Rate,
				ReleseRate = ReleseRate,
				TargetIdx = TargetIdx,
				EffectRange = EffectRange,
				EffectChara = new int[EffectChara.Length],
				EffectForce = new int[EffectForce.Length],
				EffectGroup = new int[EffectGroup.Length]
			};
			for (int i = 0; i < EffectChara.Length; i++)
			{
				buff.EffectChara[i] = EffectChara[i];
			}
			for (int j = 0; j < EffectForce.Length; j++)
			{
				buff.EffectForce[j] = EffectForce[j];
			}
			for (int k = 0; k < EffectGroup.Length; k++)
			{
				buff.EffectGroup[k] = EffectGroup[k];
			}
			return buff;
		}

		/// <summary>
		/// Debug text only; Target 1 prints "E" and every other value prints "P", and the range
		/// label switch follows the same groupings GetRangeTarget uses.
		/// </summary>
		public override string ToString()
		{
			string text = "Buff id:" + BuffId;
			text = text + " Source:" + Source;
			text = text + " Target:" + ((Target != 1) ? "P" : "E");
			text = text + " Power:" + Power;
			text = text + " EffectValue1:" + EffectValue1;
			if (Remain != 9999)
			{
				text = text + " Turn:" + Remain;
				text = text + " Rate:" + Rate;
				text = text + " Relese:" + ReleseRate;
			}
			text += " Range:";
			switch (EffectRange)
			{
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
				text = text + "位置" + EffectRange;
				break;
			case 7:
				text += "単体";
				break;
			case 8:
				text += "全体";
				break;
			case 9:
				text += "前列";
				break;
			case 10:
				text += "後列";
				break;
			case 11:
				text += "貫通";
				break;
			case 12:
				text += "ランダム";
				break;
			default:
				text = text + "Unknown(" + EffectRange + ")";
				break;
			}
			if (EffectChara.Length > 0)
			{
				text += " Chara(";
				int[] effectChara = EffectChara;
				foreach (int num in effectChara)
				{
					text = text + " " + num;
				}
				text += ")";
			}
			if (EffectForce.Length > 0)
			{
				text += " Force(";
				int[] effectForce = EffectForce;
				foreach (int num2 in effectForce)
				{
					text = text + " " + num2;
				}
				text += ")";
			}
			if (EffectGroup.Length > 0)
			{
				text += " Group(";
				int[] effectGroup = EffectGroup;
				foreach (int num3 in effectGroup)
				{
					text = text + " " + num3;
				}
				text += ")";
			}
			return text;
		}
	}

	/// <summary>
	/// Merged per-id summary handed to UI code by AnalyzeForUI and AnalyzeForStyleBuff.
	/// </summary>
	public class BuffResult
	{
		public BuffId BuffId;

		public float Power;

		public int Caster;

		public BuffResult(BuffId id, float pow, int caster)
		{
			BuffId = id;
			Power = pow;
			Caster = caster;
		}
	}

	/// <summary>
	/// Field order and the length prefix written before each array must match DeserializeBuff
	/// exactly, or every later value is read shifted.
	/// </summary>
	public static void SerializeBuff(BinaryWriter writer, Buff buff)
	{
		writer.Write(buff.Caster);
		writer.Write((int)buff.BuffId);
		writer.Write((int)buff.Source);
		writer.Write(buff.Target);
		writer.Write(buff.Power);
		writer.Write(buff.EffectValue1);
		writer.Write(buff.Remain);
		writer.Write(buff.Rate);
		writer.Write(buff.ReleseRate);
		writer.Write(buff.TargetIdx);
		writer.Write(buff.EffectRange);
		writer.Write(buff.EffectChara.Length);
		for (int i = 0; i < buff.EffectChara.Length; i++)
		{
			writer.Write(buff.EffectChara[i]);
		}
		writer.Write(buff.EffectForce.Length);
		for (int j = 0; j < buff.EffectForce.Length; j++)
		{
			writer.Write(buff.EffectForce[j]);
		}
		writer.Write(buff.EffectGroup.Length);
		for (int k = 0; k < buff.EffectGroup.Length; k++)
		{
			writer.Write(buff.EffectGroup[k]);
		}
	}

	/// <summary>
	/// TargetIdx is read back explicitly, overriding the constructor's default of 63.
	/// </summary>
	public static Buff DeserializeBuff(BinaryReader reader)
	{
		Buff buff = new Buff();
		buff.Caster = reader.ReadInt32();
		buff.BuffId = (BuffId)reader.ReadInt32();
		buff.Source = (BuffSource)reader.ReadInt32();
		buff.Target = reader.ReadInt32();
		buff.Power = reader.ReadSingle();
		buff.EffectValue1 = reader.ReadSingle();
		buff.Remain = reader.ReadInt32();
		buff.Rate = reader.ReadSingle();
		buff.ReleseRate = reader.ReadSingle();
		buff.TargetIdx = reader.ReadInt32();
		buff.EffectRange = reader.ReadInt32();
		int num = reader.ReadInt32();
		buff.EffectChara = new int[num];
		for (int i = 0; i < num; i++)
		{
			buff.EffectChara[i] = reader.ReadInt32();
		}
		num = reader.ReadInt32();
		buff.EffectForce = new int[num];
		for (int j = 0; j < num; j++)
		{
			buff.EffectForce[j] = reader.ReadInt32();
		}
		num = reader.ReadInt32();
		buff.EffectGroup = new int[num];
		for (int k = 0; k < num; k++)
		{
			buff.EffectGroup[k] = reader.ReadInt32();
		}
		return buff;
	}

	/// <summary>
	/// Looks up the level scaling row for this style effect type. Exactly one match scales the
	/// vector, for example EffectVector 0.1 with EffectRate 1.5 gives 0.15. Zero or several matches
	/// log an error and fall back to the unscaled vector.
	/// </summary>
	public static float CalcStyleBuffPower(StyleBuffDetail sbd, int level)
	{
		Master instance = SingletonBehaviour<Master>.Instance;
		string text = "styleLevelEffectType==" + sbd.StyleLevelEffectType + " , styleLevelEffectNo==" + level;
		List<StyleLevelEffectDetail> list = instance.FindEntity<StyleLevelEffectEntity>().FindCollection(text);
		if (list.Count == 1)
		{
			return sbd.EffectVector * list[0].EffectRate;
		}
		Debug.LogError(text + " count:" + list.Count);
		return sbd.EffectVector * 1f;
	}

	/// <summary>
	/// Style buffs are passive: Rate 1 always passes isSuccess, Remain 9999 marks them as
	/// non-expiring, and Caster 0 puts them on the player side. An empty or null query result
	/// yields an empty array.
	/// </summary>
	public static Buff[] MakeBuffFromStyle(int buffGroup, int margedLevel)
	{
		Master instance = SingletonBehaviour<Master>.Instance;
		string query = "styleBuffGroupNo==" + buffGroup;
		List<StyleBuffDetail> list = instance.FindEntity<StyleBuffEntity>().FindCollection(query);
		List<Buff> list2 = new List<Buff>();
		if (list != null)
		{
			foreach (StyleBuffDetail item in list)
			{
				BuffParam buffParam = new BuffParam();
				buffParam.BuffId = (BuffId)item.BuffTypeNo;
				buffParam.Target = item.EffectTarget;
				buffParam.Rate = 1f;
				buffParam.Power = CalcStyleBuffPower(item, margedLevel);
				buffParam.EffectValue1 = item.EffectValue1;
				buffParam.Remain = 9999;
				buffParam.ReleseRate = 0f;
				buffParam.EffectRange = item.EffectRange;
				buffParam.EffectForce = GetEffectArray(item.EffectForceNo1, item.EffectForceNo2, item.EffectForceNo3);
				buffParam.EffectGroup = GetEffectArray(item.EffectGroupNo1, item.EffectGroupNo2, item.EffectGroupNo3);
				buffParam.Caster = 0;
				buffParam.Source = BuffSource.Style;
				buffParam.EffectChara = GetEffectChara(buffParam);
				Buff item2 = Create(buffParam);
				list2.Add(item2);
			}
		}
		return list2.ToArray();
	}

	/// <summary>
	/// Builds the TargetIdx bitmask by running isTarget over every actor on the affected side.
	/// Target 2 centres the range on the caster's own order, while any other Target uses the order
	/// of the actor at list index target, or -1 when that index is out of range. The &amp; 0x1F
	/// keeps the shift amount within 0..31.
	/// </summary>
	private static int getTargetIdx(BattleController bc, Buff buff, int casterOrder, int target = -1)
	{
		bool flag = buff.Caster != 0 ^ buff.Target == 1;
		List<BattleActor> actorList = bc.GetActorList(flag);
		int num = 0;
		int num2;
		if (buff.Target == 2)
		{
			num2 = casterOrder;
		}
		else
		{
			List<BattleActor> actorList2 = bc.GetActorList(flag);
			num2 = ((target < 0 || target >= actorList2.Count) ? (-1) : actorList2[target].Param.Order);
		}
		foreach (BattleActor item in actorList)
		{
			if (isTarget(buff, item.Param, num2))
			{
				num |= 1 << (item.Param.Idx & 0x1F);
			}
		}
		return num;
	}

	/// <summary>
	/// After the real range and force and group filters are baked into TargetIdx, EffectRange
	/// becomes 8 (every order) and the filters are emptied. From then on only the bitmask and the
	/// side decide who the buff reaches.
	/// </summary>
	public static Buff[] MakeBuffFromAttack(BattleController bc, int buffGroup, BattleActor caster)
	{
		Master instance = SingletonBehaviour<Master>.Instance;
		string query = "attackBuffGroupNo==" + buffGroup;
		List<AttackBuffDetail> list = instance.FindEntity<AttackBuffEntity>().FindCollection(query);
		List<Buff> list2 = new List<Buff>();
		if (list != null)
		{
			foreach (AttackBuffDetail item in list)
			{
				BuffParam buffParam = new BuffParam();
				buffParam.BuffId = (BuffId)item.BuffTypeNo;
				buffParam.Target = item.EffectTarget;
				buffParam.Rate = item.SuccessRate;
				buffParam.Power = item.EffectVector;
				buffParam.EffectValue1 = item.EffectValue1;
				buffParam.Remain = getTurn(item.EffectTurn, caster.Param.IsEnemy);
				buffParam.ReleseRate = item.ReleseRate;
				buffParam.EffectRange = item.EffectRange;
				buffParam.EffectForce = GetEffectArray(item.EffectForceNo1, item.EffectForceNo2, item.EffectForceNo3);
				buffParam.EffectGroup = GetEffectArray(item.EffectGroupNo1, item.EffectGroupNo2, item.EffectGroupNo3);
				// Enemy casters are stored as 1 and player casters as 0, which feeds the side XOR
				// used everywhere else.
				buffParam.Caster = (caster.Param.IsEnemy ? 1 : 0);
				buffParam.Source = ((caster.GetCurrentAttack() != 2) ? BuffSource.Attack : BuffSource.Special);
				buffParam.EffectChara = GetEffectChara(buffParam);
				Buff buff = Create(buffParam);
				buff.TargetIdx = getTargetIdx(bc, buff, caster.Param.Order, caster.TargetNo);
				buff.EffectRange = 8;
				buff.EffectChara = new int[0];
				buff.EffectForce = new int[0];
				buff.EffectGroup = new int[0];
				list2.Add(buff);
			}
		}
		return list2.ToArray();
	}

	/// <summary>
	/// Same construction as MakeBuffFromAttack but reads chain buff rows; the source is still
	/// chosen from the caster's current attack.
	/// </summary>
	public static Buff[] MakeBuffFromCoop(BattleController bc, int buffGroup, BattleActor caster)
	{
		Master instance = SingletonBehaviour<Master>.Instance;
		string query = "chainBuffGroupNo==" + buffGroup;
		List<ChainBuffDetail> list = instance.FindEntity<ChainBuffEntity>().FindCollection(query);
		List<Buff> list2 = new List<Buff>();
		if (list != null)
		{
			foreach (ChainBuffDetail item in list)
			{
				BuffParam buffParam = new BuffParam();
				buffParam.BuffId = (BuffId)item.BuffTypeNo;
				buffParam.Target = item.EffectTarget;
				buffParam.Rate = item.SuccessRate;
				buffParam.Power = item.EffectVector;
				buffParam.EffectValue1 = item.EffectValue1;
				buffParam.Remain = getTurn(item.EffectTurn, caster.Param.IsEnemy);
				buffParam.ReleseRate = item.ReleseRate;
				buffParam.EffectRange = item.EffectRange;
				buffParam.EffectForce = GetEffectArray(item.EffectForceNo1, item.EffectForceNo2, item.EffectForceNo3);
				buffParam.EffectGroup = GetEffectArray(item.EffectGroupNo1, item.EffectGroupNo2, item.EffectGroupNo3);
				buffParam.Caster = (caster.Param.IsEnemy ? 1 : 0);
				buffParam.Source = ((caster.GetCurrentAttack() != 2) ? BuffSource.Attack : BuffSource.Special);
				buffParam.EffectChara = GetEffectChara(buffParam);
				Buff buff = Create(buffParam);
				buff.TargetIdx = getTargetIdx(bc, buff, caster.Param.Order, caster.TargetNo);
				buff.EffectRange = 8;
				buff.EffectChara = new int[0];
				buff.EffectForce = new int[0];
				buff.EffectGroup = new int[0];
				list2.Add(buff);
			}
		}
		return list2.ToArray();
	}

	/// <summary>
	/// Fixed pair of one-turn buffs with Rate 1, so both pass isSuccess, and range 8 with no
	/// filters.
	/// </summary>
	public static Buff[] MakeTutorialBuff()
	{
		List<Buff> list = new List<Buff>();
		Buff item = new Buff
		{
			Caster = 0,
			BuffId = BuffId.CoopRate,
			Source = BuffSource.Style,
			Target = 2,
			Power = 1f,
			EffectValue1 = 0f,
			Remain = 1,
			Rate = 1f,
			ReleseRate = 0f,
			EffectRange = 8,
			EffectChara = new int[0],
			EffectForce = new int[0],
			EffectGroup = new int[0]
		};
		list.Add(item);
		item = new Buff
		{
			Caster = 0,
			BuffId = BuffId.RecoverDropUp,
			Source = BuffSource.Style,
			Target = 1,
			Power = 1f,
			EffectValue1 = 0f,
			Remain = 1,
			Rate = 1f,
			ReleseRate = 0f,
			EffectRange = 8,
			EffectChara = new int[0],
			EffectForce = new int[0],
			EffectGroup = new int[0]
		};
		list.Add(item);
		return list.ToArray();
	}

	/// <summary>
	/// True as soon as any attack-buff row in the group has EffectTarget 2; a null or empty result
	/// gives false.
	/// </summary>
	public static bool IsForAlly(int buffGroup)
	{
		Master instance = SingletonBehaviour<Master>.Instance;
		string query = "attackBuffGroupNo==" + buffGroup;
		List<AttackBuffDetail> list = instance.FindEntity<AttackBuffEntity>().FindCollection(query);
		if (list != null)
		{
			foreach (AttackBuffDetail item in list)
			{
				if (item.EffectTarget == 2)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// With no player, it sums buffs whose Target is 1. Otherwise it sums those isTarget accepts
	/// with order -1, so single-target range 7 buffs match nobody. Optimize without a position
	/// check merges the same id on the same side by adding powers.
	/// </summary>
	public static BuffResult[] AnalyzeForUI(Buff[] buffs, BattleActor.ActorParam player)
	{
		List<Buff> list = new List<Buff>();
		if (player == null)
		{
			foreach (Buff buff in buffs)
			{
				if (buff.Target == 1)
				{
					Optimize(ref list, buff, false);
				}
			}
		}
		else
		{
			foreach (Buff buff2 in buffs)
			{
				if (isTarget(buff2, player, -1))
				{
					Optimize(ref list, buff2, false);
				}
			}
		}
		List<BuffResult> list2 = new List<BuffResult>();
		foreach (Buff item in list)
		{
			list2.Add(new BuffResult(item.BuffId, item.Power, item.Caster));
		}
		return list2.ToArray();
	}

	/// <summary>
	/// Same as AnalyzeForUI but limited to Style-source buffs, and it returns a list.
	/// </summary>
	public static List<BuffResult> AnalyzeForStyleBuff(Buff[] buffs, BattleActor.ActorParam player)
	{
		List<Buff> list = new List<Buff>();
		if (player == null)
		{
			foreach (Buff buff in buffs)
			{
				if (buff.Source == BuffSource.Style && buff.Target == 1)
				{
					Optimize(ref list, buff, false);
				}
			}
		}
		else
		{
			foreach (Buff buff2 in buffs)
			{
				if (buff2.Source == BuffSource.Style && isTarget(buff2, player, -1))
				{
					Optimize(ref list, buff2, false);
				}
			}
		}
		List<BuffResult> list2 = new List<BuffResult>();
		foreach (Buff item in list)
		{
			list2.Add(new BuffResult(item.BuffId, item.Power, item.Caster));
		}
		return list2;
	}

	/// <summary>
	/// Only non-style buffs that have an icon and reach this actor; player must be non-null because
	/// isTarget reads its fields.
	/// </summary>
	public static List<Buff> AnalyzeForBuffIcon(Buff[] buffs, BattleActor.ActorParam player)
	{
		List<Buff> list = new List<Buff>();
		foreach (Buff buff in FilterHaveIcon(buffs))
		{
			if (buff.Source != BuffSource.Style && isTarget(buff, player, -1))
			{
				Optimize(ref list, buff, false);
			}
		}
		return list;
	}

	/// <summary>
	/// Always returns an empty array, so buffs built through it carry no character filter.
	/// </summary>
	private static int[] GetEffectChara(BuffParam param)
	{
		return new int[0];
	}

	/// <summary>
	/// Zero means "unused slot". Example: (5, 0, 2) gives [2, 5] after sorting.
	/// </summary>
	private static int[] GetEffectArray(int p1, int p2, int p3)
	{
		List<int> list = new List<int>();
		if (p1 != 0)
		{
			list.Add(p1);
		}
		if (p2 != 0)
		{
			list.Add(p2);
		}
		if (p3 != 0)
		{
			list.Add(p3);
		}
		list.Sort();
		return list.ToArray();
	}

	/// <summary>
	/// Applies immediate-effect ids right away and returns false. Any other id is treated as a
	/// standing buff: it is added to the controller after one Rate roll, and true is returned
	/// whether or not that roll passed.
	/// </summary>
	public static bool Impact(BattleController bc, BattleActor ba, int target, Buff buff)
	{
		switch (buff.BuffId)
		{
		case BuffId.Damage:
		{
			int num = DamageCalculation.CalcRawDamage(DamageCalculation.DamageType.None, ba, bc.IsPVP(), true);
			buffDamage(bc, buff, target, num, ba);
			ba.AddShownDamage(num);
			break;
		}
		case BuffId.FixHeal:
			buffHeal(bc, buff, target, (int)buff.Power);
			break;
		case BuffId.Heal:
			// RecoverPower is truncated before scaling: Power 1.5 and RecoverPower 100.7 give 1.5
			// * 100 = 150.
			buffHeal(bc, buff, target, (int)(buff.Power * (int)ba.RecoverPower));
			break;
		case BuffId.Tension:
			buffTension(bc, buff, target);
			break;
		case BuffId.Stun:
			buffStun(bc, buff, target, ba);
			break;
		case BuffId.CureStun:
			buffCureStun(bc, buff, target);
			break;
		case BuffId.Dot:
			buffDot(bc, buff, target, ba);
			break;
		case BuffId.CureDot:
			buffCureDot(bc, buff, target);
			break;
		case BuffId.CureAll:
			buffCureDot(bc, buff, target);
			buffCureStun(bc, buff, target);
			break;
		case BuffId.Hot:
			buffHot(bc, buff, target);
			break;
		case BuffId.JammingSpAttack:
			buffJammingSpAttack(bc, buff, target);
			break;
		default:
			if (isSuccess(buff))
			{
				bc.AddBuff(buff);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps buffs whose source differs from src; Filter below keeps the matching ones.
	/// </summary>
	public static Buff[] FilterOut(Buff[] buffs, BuffSource src)
	{
		List<Buff> list = new List<Buff>();
		foreach (Buff buff in buffs)
		{
			if (buff.Source != src)
			{
				list.Add(buff);
			}
		}
		return list.ToArray();
	}

	public static Buff[] Filter(Buff[] buffs, BuffSource src)
	{
		List<Buff> list = new List<Buff>();
		foreach (Buff buff in buffs)
		{
			if (buff.Source == src)
			{
				list.Add(buff);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Any non-zero icon index counts, including negative table entries.
	/// </summary>
	public static Buff[] FilterHaveIcon(Buff[] buffs)
	{
		List<Buff> list = new List<Buff>();
		foreach (Buff buff in buffs)
		{
			if (GetIconIndex(buff.BuffId) != 0)
			{
				list.Add(buff);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Keeps the buffs that reach ap, judged by isTarget with order -1.
	/// </summary>
	public static Buff[] FilterOut(Buff[] buffs, BattleActor.ActorParam ap)
	{
		List<Buff> list = new List<Buff>();
		foreach (Buff buff in buffs)
		{
			if (isTarget(buff, ap, -1))
			{
				list.Add(buff);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Expects at most one buff of this id reaching ap, with the range centred on ap's own order.
	/// Returns null when none match and the first one after logging when several do.
	/// </summary>
	public static Buff FilterOut(Buff[] buffs, BattleActor.ActorParam ap, BuffId id)
	{
		List<Buff> list = new List<Buff>();
		foreach (Buff buff in buffs)
		{
			if (buff.BuffId == id && isTarget(buff, ap, ap.Order))
			{
				list.Add(buff);
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		if (list.Count > 1)
		{
			Debug.LogError("something wrong!");
		}
		return list[0];
	}

	/// <summary>
	/// Sums Power over buffs of this id. A non-zero EffectValue1 narrows the buff to one force
	/// number for DefenseFromForce, or one character number for any other id. Value 9999 and a null
	/// actor only log, and the power is still added. Example: two AttackPower buffs of 0.1 and 0.2,
	/// one restricted to another character, give 0.1.
	/// </summary>
	public static float GetPower(Buff[] buffs, BuffId id, BattleActor actor = null)
	{
		float num = 0f;
		foreach (Buff buff in buffs)
		{
			if (buff.BuffId != id)
			{
				continue;
			}
			if (buff.EffectValue1 != 0f)
			{
				if (buff.EffectValue1 == 9999f)
				{
					Debug.LogWarning("EffectValue1=9999 buffid:" + id);
				}
				else if (actor != null)
				{
					if (id == BuffId.DefenseFromForce)
					{
						if (actor.Param.ForceNo != buff.EffectValue1)
						{
							continue;
						}
					}
					else if (actor.Param.CharaNo != buff.EffectValue1)
					{
						continue;
					}
				}
				else
				{
					Debug.LogError("target null");
				}
			}
			num += buff.Power;
		}
		return num;
	}

	/// <summary>
	/// True if any buff of this id lands on the side given by isEnemy.
	/// </summary>
	public static bool IsBuffed(Buff[] buffs, BuffId id, bool isEnemy)
	{
		foreach (Buff buff in buffs)
		{
			if (buff.BuffId == id)
			{
				bool flag = buff.Caster != 0 ^ buff.Target == 1;
				if (flag == isEnemy)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static int CalcPVPMultiplier(BattleController bc, int val, bool isEnemy)
	{
		if (bc.IsPVP())
		{
			if (isEnemy)
			{
				return (int)((float)val * 1f);
			}
			return (int)((float)val * 1f);
		}
		return val;
	}

	/// <summary>
	/// Critical hits skip all buffs. Otherwise the steps multiply in order. Example: raw 100 with
	/// AttackPower 0.2 gives 120, DefenseFromForce 0.1 gives 108, and target DefensePower 0.5 gives
	/// 54. The result is clamped at zero and truncated.
	/// </summary>
	public static int CalcBufferedDamage(DamageCalculation.DamageType type, BattleActor caster, int rawDamage, BattleActor target, Buff[] buffs)
	{
		if (type == DamageCalculation.DamageType.Critical)
		{
			return rawDamage;
		}
		float num = rawDamage;
		if (caster != null)
		{
			Buff[] buffs2 = FilterOut(buffs, caster.Param);
			num += num * GetPower(buffs2, BuffId.AttackPower, target);
			num -= num * GetPower(buffs2, BuffId.DefenseFromForce, caster);
		}
		Buff buff = FilterOut(buffs, target.Param, BuffId.DefensePower);
		if (buff != null)
		{
			num -= num * buff.Power;
		}
		if (num < 0f)
		{
			num = 0f;
		}
		return (int)num;
	}

	/// <summary>
	/// Scales the raw damage by Power once and truncates it. For ranges 8 to 11 it plays one area
	/// effect before hitting targets. Each valid target then rolls Rate separately, so some may be
	/// missed.
	/// </summary>
	private static void buffDamage(BattleController bc, Buff buff, int target_, int val, BattleActor caster)
	{
		string lastHit = caster.lastHit;
		int num = (int)((float)val * buff.Power);
		if (buff.EffectRange >= 8 && buff.EffectRange <= 11)
		{
			string text;
			string text2;
			// The follow-up effect and sound variant depend on which hit the caster last landed.
			if (lastHit == "echo_02" || lastHit == "echo_04")
			{
				text = "eff_echoL_02.dss";
				text2 = BattleDefaults.HitSE["echoL_02"];
			}
			else
			{
				text = "eff_echoL_01.dss";
				text2 = BattleDefaults.HitSE["echoL_01"];
			}
			SpriteStudio spriteStudio = EffectFactory.Instance.MakeEffect(text, 0, true);
			if (spriteStudio != null)
			{
				CmdParser.callSound(text2);
				spriteStudio.gameObject.layer = 8;
				// The position uses the range, the target and the affected side, then applies the
				// controller's pseudo-perspective so the effect sits over the target area.
				Vector2 basePos = BattleActor.GetBasePos(bc, buff.EffectRange, target_, (buff.Caster != 0 ^ buff.Target == 1) ? true : false);
				Vector3 vector = BattleController.PseudoPerspective(basePos.x, basePos.y);
				float x = basePos.x - basePos.x * (1f - vector.y);
				spriteStudio.transform.localPosition = new Vector3(x, basePos.y + 200f * vector.x, -1f);
				spriteStudio.xofs = 0f;
				spriteStudio.yofs = 0f;
			}
		}
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (!isSuccess(buff))
			{
				continue;
			}
			int val2 = CalcBufferedDamage(DamageCalculation.DamageType.None, caster, num, item, bc.GetBuffs());
			val2 = CalcPVPMultiplier(bc, val2, item.Param.IsEnemy);
			if (item.Param.IsEnemy)
			{
				item.GetEnemy().Damage(val2, true, false);
			}
			else
			{
				item.GetPlayer().Damage(val2, true, false);
			}
			item.ShowDamage(val2, item, false, false);
		}
	}

	/// <summary>
	/// Critical passes the raw value through; otherwise the target's own RecoveryPower buff adds on
	/// top, for example 200 with 0.25 gives 250, clamped at zero.
	/// </summary>
	public static int CalcBufferedHeal(DamageCalculation.DamageType type, BattleActor caster, int rawDamage, BattleActor target, Buff[] buffs)
	{
		if (type == DamageCalculation.DamageType.Critical)
		{
			return rawDamage;
		}
		float num = rawDamage;
		Buff buff = FilterOut(buffs, target.Param, BuffId.RecoveryPower);
		if (buff != null)
		{
			num += num * buff.Power;
		}
		if (num < 0f)
		{
			num = 0f;
		}
		return (int)num;
	}

	private static void buffHeal(BattleController bc, Buff buff, int target_, int rawDamage)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (!isSuccess(buff))
			{
				continue;
			}
			int recover = CalcBufferedHeal(DamageCalculation.DamageType.None, null, rawDamage, item, bc.GetBuffs());
			recover = CalcPVPMultiplier(bc, recover, !item.Param.IsEnemy);
			if (item.Param.IsEnemy)
			{
				item.GetEnemy().Heal(recover);
			}
			else
			{
				item.GetPlayer().Heal(recover, true);
			}
			item.ShowHeal(recover, true);
		}
	}

	/// <summary>
	/// Power is truncated to an int tension amount, so a Power of 0.9 adds nothing.
	/// </summary>
	private static void buffTension(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (isSuccess(buff))
			{
				if (item.Param.IsEnemy)
				{
					item.GetEnemy().AddTension((int)buff.Power);
				}
				else
				{
					item.GetPlayer().AddTension((int)buff.Power);
				}
			}
		}
	}

	/// <summary>
	/// Adds Power to each target's SpCount and clamps it to 0..9, for example 8 + 3 becomes 9. No
	/// Rate roll is made. Player targets also refresh their button, and the effect flag is set when
	/// Power is negative.
	/// </summary>
	private static void buffSpCount(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (item.Param.IsEnemy)
			{
				BattleWork.EnemyWork enemyWork = bc.Work.eWork[item.Param.Idx];
				enemyWork.SpCount = (SecureInt)((int)enemyWork.SpCount + (int)buff.Power);
				if (bc.Work.eWork[item.Param.Idx].SpCount > 9)
				{
					bc.Work.eWork[item.Param.Idx].SpCount = 9;
				}
				if (bc.Work.eWork[item.Param.Idx].SpCount < 0)
				{
					bc.Work.eWork[item.Param.Idx].SpCount = 0;
				}
				continue;
			}
			BattleWork.PlayerWork playerWork = bc.Work.pWork[item.Param.Idx];
			playerWork.SpCount = (SecureInt)((int)playerWork.SpCount + (int)buff.Power);
			if (bc.Work.pWork[item.Param.Idx].SpCount > 9)
			{
				bc.Work.pWork[item.Param.Idx].SpCount = 9;
			}
			if (bc.Work.pWork[item.Param.Idx].SpCount < 0)
			{
				bc.Work.pWork[item.Param.Idx].SpCount = 0;
			}
			item.GetPlayer().button.SetSpCount((int)bc.Work.pWork[item.Param.Idx].SpCount, bc.IsTurnStart());
			item.GetPlayer().button.SetSpEffect(buff.Power < 0f);
		}
	}

	/// <summary>
	/// Adds SP turns and then also adjusts SpCount by the same Power through buffSpCount.
	/// </summary>
	private static void buffSpTurn(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			item.AddSpTurn((int)buff.Power);
		}
		buffSpCount(bc, buff, target_);
	}

	/// <summary>
	/// The caster's StunRate lowers each target's resistance. Example: ResistStun 0.3 plus
	/// ResistantStun 0.2 minus StunRate 0.1 gives 0.4, so the stun lands when the roll is at least
	/// 0.4, about 60% of the time. Enemies that are not alive are skipped before any roll.
	/// </summary>
	private static void buffStun(BattleController bc, Buff buff, int target_, BattleActor caster)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		float num = GetPower(FilterOut(bc.GetBuffs(), caster.Param), BuffId.StunRate);
		foreach (BattleActor item in validTargetList)
		{
			if (item.Param.IsEnemy && !item.GetEnemy().IsLive())
			{
				continue;
			}
			if (!isSuccess(buff))
			{
				continue;
			}
			float num2 = item.ResistStun + GetPower(FilterOut(bc.GetBuffs(), item.Param), BuffId.ResistantStun);
			num2 -= num;
			if (!(UnityEngine.Random.Range(0f, 1f) >= num2))
			{
				continue;
			}
			if (item.Param.IsEnemy)
			{
				item.GetEnemy().Stun(buff.Remain, buff.ReleseRate);
				bc.Work.Stats.giveBadState();
			}
			else
			{
				item.GetPlayer().Stun(buff.Remain, buff.ReleseRate);
				bc.Work.Stats.sufferBadState();
			}
		}
	}

	/// <summary>
	/// Same resistance formula as buffStun using DotRate and ResistantDot; Power is passed on as
	/// the per-tick strength.
	/// </summary>
	private static void buffDot(BattleController bc, Buff buff, int target_, BattleActor caster)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		float num = GetPower(FilterOut(bc.GetBuffs(), caster.Param), BuffId.DotRate);
		foreach (BattleActor item in validTargetList)
		{
			if (!isSuccess(buff))
			{
				continue;
			}
			float num2 = item.ResistDot + GetPower(FilterOut(bc.GetBuffs(), item.Param), BuffId.ResistantDot);
			num2 -= num;
			if (UnityEngine.Random.Range(0f, 1f) >= num2)
			{
				item.Dot(buff.Remain, buff.ReleseRate, buff.Power);
				if (item.Param.IsEnemy)
				{
					bc.Work.Stats.giveBadState();
				}
				else
				{
					bc.Work.Stats.sufferBadState();
				}
			}
		}
	}

	private static void buffJammingSpAttack(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (!isSuccess(buff))
			{
				continue;
			}
			// A threshold of 0 means this second roll always passes, so only the Rate roll
			// decides.
			float num = 0f;
			if (UnityEngine.Random.Range(0f, 1f) >= num)
			{
				if (item.Param.IsEnemy)
				{
					item.GetEnemy().JammingSpAttack(buff.Remain, buff.ReleseRate);
					bc.Work.Stats.giveBadState();
				}
				else
				{
					item.GetPlayer().JammingSpAttack(buff.Remain, buff.ReleseRate);
					bc.Work.Stats.sufferBadState();
				}
			}
		}
	}

	private static void buffHot(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (isSuccess(buff))
			{
				item.Hot(buff.Remain, buff.ReleseRate, buff.Power);
			}
		}
	}

	private static void buffCureStun(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			// Only actors currently in the Stun state are cured and roll for it.
			if (item.state == BattleActor.State.Stun && isSuccess(buff))
			{
				item.CureStun();
			}
		}
	}

	private static void buffCureDot(BattleController bc, Buff buff, int target_)
	{
		List<BattleActor> validTargetList = getValidTargetList(bc, buff, target_);
		foreach (BattleActor item in validTargetList)
		{
			if (isSuccess(buff))
			{
				item.CureDot();
			}
		}
	}

	/// <summary>
	/// The filter arrays are shared with param, not copied, and TargetIdx keeps the constructor
	/// default of 63.
	/// </summary>
	private static Buff Create(BuffParam param)
	{
		return new Buff
		{
			Caster = param.Caster,
			BuffId = param.BuffId,
			Source = param.Source,
			Target = param.Target,
			Power = getPower(param),
			EffectValue1 = param.EffectValue1,
			Remain = param.Remain,
			Rate = param.Rate,
			ReleseRate = param.ReleseRate,
			EffectRange = param.EffectRange,
			EffectChara = param.EffectChara,
			EffectForce = param.EffectForce,
			EffectGroup = param.EffectGroup
		};
	}

	/// <summary>
	/// Maps a range code to formation orders 0 to 5. Codes 1 to 6 give one slot (3 gives order 2),
	/// 9 gives orders 3 to 5, and 10 gives orders 0 to 2. Code 11 pairs the target with the slot
	/// three away, so 1 gives {1, 4} and 4 gives {4, 1}. Code 12 picks one order at random, since
	/// the int Range excludes 6. Unknown codes log and return all six.
	/// </summary>
	public static int[] GetRangeTarget(int effectRange, int target)
	{
		switch (effectRange)
		{
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
			return new int[1] { effectRange - 1 };
		case 7:
			return new int[1] { target };
		case 8:
			return new int[6] { 0, 1, 2, 3, 4, 5 };
		case 9:
			return new int[3] { 3, 4, 5 };
		case 10:
			return new int[3] { 0, 1, 2 };
		case 11:
			if (target < 0)
			{
				Debug.LogError("invalid target");
			}
			return new int[2] { target, (target + 3) % 6 };
		case 12:
			return new int[1] { UnityEngine.Random.Range(0, 6) };
		default:
			Debug.LogError("unknown EffectRange:" + effectRange);
			return new int[6] { 0, 1, 2, 3, 4, 5 };
		}
	}

	/// <summary>
	/// Checks run from cheapest to most specific: side, then the TargetIdx bit, then range
	/// membership, then character, force and group lists. An empty list imposes no restriction.
	/// </summary>
	private static bool isTarget(Buff buff, BattleActor.ActorParam ap, int targetOrder)
	{
		bool flag = buff.Caster != 0 ^ buff.Target == 1;
		if (ap.IsEnemy != flag)
		{
			return false;
		}
		if ((buff.TargetIdx & (1 << (ap.Idx & 0x1F))) == 0)
		{
			return false;
		}
		int[] rangeTarget = GetRangeTarget(buff.EffectRange, targetOrder);
		bool flag2 = false;
		int[] array = rangeTarget;
		foreach (int num in array)
		{
			if (ap.Order == num)
			{
				flag2 = true;
			}
		}
		if (!flag2)
		{
			return false;
		}
		if (buff.EffectChara.Length > 0)
		{
			flag2 = false;
			int[] effectChara = buff.EffectChara;
			foreach (int num2 in effectChara)
			{
				if (num2 == ap.CharaNo)
				{
					flag2 = true;
				}
			}
			if (!flag2)
			{
				return false;
			}
		}
		if (buff.EffectForce.Length > 0)
		{
			flag2 = false;
			int[] effectForce = buff.EffectForce;
			foreach (int num3 in effectForce)
			{
				if (num3 == ap.ForceNo)
				{
					flag2 = true;
				}
			}
			if (!flag2)
			{
				return false;
			}
		}
		if (buff.EffectGroup.Length > 0)
		{
			flag2 = false;
			int[] effectGroup = buff.EffectGroup;
			foreach (int num4 in effectGroup)
			{
				if (num4 == ap.GroupNo)
				{
					flag2 = true;
				}
			}
			if (!flag2)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// target is an index into the affected side's actor list, converted to that actor's Order
	/// before the range is resolved. Out-of-range indices become -1. Missing actors at an order are
	/// skipped, and dead enemies are skipped as well.
	/// </summary>
	public static List<BattleActor> getValidTargetList(BattleController bc, Buff buff, int target)
	{
		bool flag = buff.Caster != 0 ^ buff.Target == 1;
		List<BattleActor> actorList = bc.GetActorList(flag);
		int targetOrder;
		if (target >= 0 && target < actorList.Count)
		{
			targetOrder = actorList[target].Param.Order;
		}
		else
		{
			targetOrder = -1;
		}
		int[] rangeTarget = GetRangeTarget(buff.EffectRange, targetOrder);
		List<BattleActor> list = new List<BattleActor>();
		int[] array = rangeTarget;
		foreach (int num in array)
		{
			BattleActor battleActor;
			if (flag)
			{
				BattleEnemy enemyAtOrder = bc.GetEnemyAtOrder(num);
				if (enemyAtOrder == null || enemyAtOrder.IsDead())
				{
					continue;
				}
				battleActor = enemyAtOrder;
			}
			else
			{
				BattlePlayer playerAtOrder = bc.GetPlayerAtOrder(num);
				if (playerAtOrder == null)
				{
					continue;
				}
				battleActor = playerAtOrder;
			}
			if (isTarget(buff, battleActor.Param, targetOrder))
			{
				list.Add(battleActor);
			}
		}
		return list;
	}

	/// <summary>
	/// Fails only when the roll exceeds Rate, so Rate 1 always succeeds and Rate 0 succeeds only on
	/// an exact 0 roll.
	/// </summary>
	private static bool isSuccess(Buff buff)
	{
		if (UnityEngine.Random.Range(0f, 1f) > buff.Rate)
		{
			return false;
		}
		return true;
	}

	private static float getPower(BuffParam param)
	{
		float result = param.Power;
		return result;
	}

	/// <summary>
	/// 9999 passes through unchanged. Otherwise 0 becomes 5 and enemy casters get one extra turn: 3
	/// for an enemy gives 4, and 0 for a player gives 5.
	/// </summary>
	private static int getTurn(int effectTurn, bool isEnemy)
	{
		if (effectTurn == 9999)
		{
			return effectTurn;
		}
		int num = effectTurn;
		if (num == 0)
		{
			num = 5;
		}
		if (isEnemy)
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Ids that are applied at once by Impact and should never reach the summing done by Optimize.
	/// </summary>
	private static bool isDirect(Buff buff)
	{
		switch (buff.BuffId)
		{
		case BuffId.Tension:
		case BuffId.CureAll:
		case BuffId.Dot:
		case BuffId.CureDot:
		case BuffId.Stun:
		case BuffId.CureStun:
		case BuffId.Damage:
		case BuffId.Heal:
		case BuffId.Hot:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Returns 2 when id and affected side match, and also range when checkPosition is set;
	/// otherwise it returns 0.
	/// </summary>
	private static int isSameBuff(Buff buff, Buff buff2, bool checkPosition = true)
	{
		if (checkPosition && buff.EffectRange != buff2.EffectRange)
		{
			return 0;
		}
		if (buff.BuffId == buff2.BuffId)
		{
			bool flag = buff.Caster != 0 ^ buff.Target == 1;
			bool flag2 = buff2.Caster != 0 ^ buff2.Target == 1;
			if (flag != flag2)
			{
				return 0;
			}
			return 2;
		}
		return 0;
	}

	/// <summary>
	/// Merges newBuff into the list: a matching entry has its power added, for example 0.1 and 0.2
	/// become 0.3. Unmatched buffs are added as deep copies so these sums never change the caller's
	/// buffs.
	/// </summary>
	private static void Optimize(ref List<Buff> optimized, Buff newBuff, bool checkPosition = true)
	{
		if (newBuff == null)
		{
			return;
		}
		if (isDirect(newBuff))
		{
			Debug.LogError("DD found");
		}
		bool flag = false;
		foreach (Buff item in optimized)
		{
			int num = isSameBuff(item, newBuff, checkPosition);
			switch (num)
			{
			case 1:
				if ((newBuff.Power > 0f) ^ (item.Power > 0f))
				{
					continue;
				}
				if (Mathf.Abs(newBuff.Power) > Mathf.Abs(item.Power))
				{
					item.Power = newBuff.Power;
				}
				break;
			case 2:
				item.Power += newBuff.Power;
				break;
			default:
				continue;
			}
			flag = true;
			break;
		}
		if (!flag)
		{
			optimized.Add(newBuff.DeepCopy());
		}
	}

	/// <summary>
	/// Table indexed by BuffId value, one entry per enum member. Values at or past its length fall
	/// back to 0, which FilterHaveIcon treats as "no icon".
	/// </summary>
	public static int GetIconIndex(BuffId id)
	{
		int[] array = new int[33]
		{
			0, 8, -1, 12, 13, 9, -1, 10, 11, 5,
			-1, 2, 7, 3, 6, 4, 0, 1, -1, 0,
			20, -1, 15, 17, 18, 16, 0, -1, 14, 19,
			0, 0, 0
		};
		if (id < (BuffId)array.Length)
		{
			return array[(int)id];
		}
		return 0;
	}
}
