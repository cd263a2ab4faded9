/*
 * Carries a battle's mode, quest number, tutorial stage and team, and turns them to and from a
 * binary stream. Each player is written as one 64-bit serial followed by eleven 32-bit values.
 */
using System.IO;

/// <summary>
/// 戦闘開始時に渡すパラメータ(クエスト番号とプレイヤーのチーム).
/// </summary>
public class BattleParam
{
	/// <summary>
	/// 戦闘の種類(BattleDefine.Mode の別名).
	/// </summary>
	public static class BattleMode
	{
		/// <summary>
		/// These constants equal the enum members, so a comparison matches whichever form is used.
		/// </summary>
		public const BattleDefine.Mode Quest = BattleDefine.Mode.Quest;
		public const BattleDefine.Mode AsyncPVP = BattleDefine.Mode.AsyncPVP;
	}

	/// <summary>
	/// チームの1人.
	/// </summary>
	public class PlayerTeam
	{
		public long CardSerial;		// カードシリアル(ヘルパーは負)
		public int CardNo;			// カード番号(0は空き)
		public int Atk;				// 攻撃力
		public int Hp;				// HP
		public int Recover;			// 回復力
		public int Style1No;		// スタイル1
		public int Style1Lv;
		public int Style2No;		// スタイル2
		public int Style2Lv;
		public int AttackSpLevel;	// 必殺技レベル
		public int AttackSpTurn;	// 必殺技ターン
		public int friendStatus;	// フレンドのヘルパーなら1

		/// <summary>
		/// Field order here must match Deserialize exactly; a new field has to go in at the same
		/// place in both.
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			writer.Write(CardSerial);
			writer.Write(CardNo);
			writer.Write(Atk);
			writer.Write(Hp);
			writer.Write(Recover);
			writer.Write(Style1No);
			writer.Write(Style1Lv);
			writer.Write(Style2No);
			writer.Write(Style2Lv);
			writer.Write(AttackSpLevel);
			writer.Write(AttackSpTurn);
			writer.Write(friendStatus);
		}

		public void Deserialize(BinaryReader reader)
		{
			CardSerial = reader.ReadInt64();
			CardNo = reader.ReadInt32();
			Atk = reader.ReadInt32();
			Hp = reader.ReadInt32();
			Recover = reader.ReadInt32();
			Style1No = reader.ReadInt32();
			Style1Lv = reader.ReadInt32();
			Style2No = reader.ReadInt32();
			Style2Lv = reader.ReadInt32();
			AttackSpLevel = reader.ReadInt32();
			AttackSpTurn = reader.ReadInt32();
			friendStatus = reader.ReadInt32();
		}
	}

	public BattleDefine.Mode battleMode = BattleDefine.Mode.Quest;	// 戦闘の種類
	public int QuestNo;											// クエスト番号(対人戦はイベント番号)
	public int Tutorial;										// チュートリアルの段階
	public PlayerTeam[] players;								// チーム(6人)

	/// <summary>
	/// 書き出す. 空きの枠は存在フラグだけを書く.
	/// </summary>
	public void Serialize(BinaryWriter writer)
	{
		// The mode is stored as its int value, so reordering the enum changes what streams that
		// are already saved mean.
		writer.Write((int)battleMode);
		writer.Write(QuestNo);
		writer.Write(Tutorial);
		// A null team is written as a count of 0 and read back as an empty array, not null.
		int num = (players != null) ? players.Length : 0;
		writer.Write(num);
		for (int i = 0; i < num; i++)
		{
			// Each slot gets a presence flag first, so an empty slot takes one byte and comes back
			// as null.
			writer.Write(players[i] != null);
			if (players[i] != null)
			{
				players[i].Serialize(writer);
			}
		}
	}

	public void Deserialize(BinaryReader reader)
	{
		battleMode = (BattleDefine.Mode)reader.ReadInt32();
		QuestNo = reader.ReadInt32();
		Tutorial = reader.ReadInt32();
		int num = reader.ReadInt32();
		players = new PlayerTeam[num];
		for (int i = 0; i < num; i++)
		{
			if (reader.ReadBoolean())
			{
				players[i] = new PlayerTeam();
				players[i].Deserialize(reader);
			}
		}
	}
}
