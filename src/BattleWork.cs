/*
 * Holds the state of a running battle: team HP, round and turn, tension and special counters for
 * six players and six enemies, their status effects and the active buffs. Saves are built in
 * memory and written through SaveData with SaveVersion, as a round file with the starting
 * parameters and enemy data and a turn file with the changing values. LoadRound has to run first,
 * because LoadTurn compares the stored round with RoundNo and sizes Stats by NumRound.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 戦闘中の状態. 中断しても再開できるよう、ラウンドの始めに SaveRound、ターンの始めに SaveTurn で端末に保存する.
/// 再開は LoadRound, LoadTurn の順に読み、戦闘が終わったら RemoveSaveData で消す.
/// 保存は LocalCache と同じく SaveData を使い、ファイルは Platform.DocumentPath に置かれる.
/// </summary>
public class BattleWork
{
	/// <summary>
	/// 保存ファイル名.
	/// </summary>
	private static string saveRoundFileName = "battleRound.s";
	/// <summary>
	/// Both names are joined to Platform.DocumentPath for the existence checks and deletion;
	/// IsSaveDataExists looks only at the round file.
	/// </summary>
	private static string saveTurnFileName = "battleTurn.s";

	/// <summary>
	/// 保存形式の版(SaveData のバージョン). 違う版のファイルは読まない.
	/// </summary>
	private const int SaveVersion = 1;

	/// <summary>
	/// プレイヤー1人の状態.
	/// </summary>
	public class PlayerWork
	{
		public SecureInt Tension;	// テンション(0～100)
		public SecureInt SpTurn;	// 必殺技のターン数
		public SecureInt SpCount;	// 必殺技までの残りターン
	}

	/// <summary>
	/// 敵1体の状態.
	/// </summary>
	public class EnemyWork
	{
		public int Hp;				// 残りHP
		public int Tension;			// テンション(0～100)
		public int SpTurn;			// 必殺技のターン数
		public int SpCount;			// 必殺技までの残りターン
	}

	/// <summary>
	/// キャラにかかっている状態異常(スタン・毒・継続回復・必殺技封じ).
	/// </summary>
	public struct ActorBuff
	{
		public SecureInt stunTurn;
		public float stunReleseRate;
		public SecureInt dotTurn;
		public float dotReleseRate;
		public float dotPower;
		public SecureInt hotTurn;
		public float hotReleseRate;
		public float hotPower;
		public SecureInt jammingSpTurn;
		public float jammingSpReleseRate;
	}

	public BattleParam param;						// 開始時のパラメータ
	public EnemyParam eParam;						// 敵(クエスト)
	public AsyncPVPParam pvpParam;					// 敵(対人戦)

	public int NumRound;							// ラウンド数
	public int RoundNo;								// 今のラウンド(0から)
	public int TurnNo;								// ラウンド内のターン(0から)
	public SecureInt Hp;							// チームの残りHP
	public SecureInt MaxHp;							// チームの最大HP
	public int Zeni;								// 拾ったゼニー
	public int FeverMode;							// 残りのドライブターン(0はフィーバーしていない)
	public PlayStats Stats;							// 成績
	public List<BuffDebuff.Buff> buffs;				// かかっているバフ

	public PlayerWork[] pWork;						// プレイヤー(6人)
	public EnemyWork[] eWork;						// 敵(6体)
	public ActorBuff[] pBuff;						// プレイヤーの状態異常
	public ActorBuff[] eBuff;						// 敵の状態異常

	/// <summary>
	/// All six player and enemy slots are filled up front so loading can write into existing
	/// objects; status-effect structs start zeroed.
	/// </summary>
	public BattleWork()
	{
		pWork = new PlayerWork[6];
		eWork = new EnemyWork[6];
		for (int i = 0; i < 6; i++)
		{
			pWork[i] = new PlayerWork();
			eWork[i] = new EnemyWork();
		}
		pBuff = new ActorBuff[6];
		eBuff = new ActorBuff[6];
		buffs = new List<BuffDebuff.Buff>();
		// Starts outside fever; FeverMode counts the remaining drive turns.
		FeverMode = BcWork.FEVER_MODE.NON;
	}

	/// <summary>
	/// クエスト番号(対人戦はイベント番号).
	/// </summary>
	public int GetQuestNo()
	{
		return (param != null) ? param.QuestNo : 0;
	}

	/// <summary>
	/// 戦闘番号(開始時にサーバーが発行したチケット).
	/// </summary>
	public int GetBattleNo()
	{
		// The ticket comes from the PvP parameters in an AsyncPVP battle and from the enemy
		// parameters otherwise; a missing source gives 0.
		if (param != null && param.battleMode == BattleParam.BattleMode.AsyncPVP)
		{
			return (pvpParam != null) ? pvpParam.BattleTicket : 0;
		}
		return (eParam != null) ? eParam.BattleTicket : 0;
	}

	/// <summary>
	/// キャラの状態異常を写す.
	/// </summary>
	public void SetActorBuff(BattleController _bc)
	{
		foreach (BattlePlayer player in _bc.GetPlayerList())
		{
			// Characters with no parameter or an index outside 0 to 5 are skipped, so the index
			// always fits the six slots.
			if (player == null || player.Param == null || player.Param.Idx < 0 || player.Param.Idx >= 6)
			{
				continue;
			}
			// Passed by ref so the character writes its effects straight into the stored slot.
			player.SetActorBuff(ref pBuff[player.Param.Idx]);
		}
		foreach (BattleEnemy enemy in _bc.GetEnemyList())
		{
			if (enemy == null || enemy.Param == null || enemy.Param.Idx < 0 || enemy.Param.Idx >= 6)
			{
				continue;
			}
			enemy.SetActorBuff(ref eBuff[enemy.Param.Idx]);
		}
	}

	/// <summary>
	/// 写しておいた状態異常をキャラにかけ直す.
	/// </summary>
	public void GetActorBuff(BattleController _bc)
	{
		foreach (BattlePlayer player in _bc.GetPlayerList())
		{
			if (player == null || player.Param == null || player.Param.Idx < 0 || player.Param.Idx >= 6)
			{
				continue;
			}
			// The reverse of SetActorBuff: the stored struct is handed back by value to the
			// character with that index.
			player.GetActorBuff(pBuff[player.Param.Idx]);
		}
		foreach (BattleEnemy enemy in _bc.GetEnemyList())
		{
			if (enemy == null || enemy.Param == null || enemy.Param.Idx < 0 || enemy.Param.Idx >= 6)
			{
				continue;
			}
			enemy.GetActorBuff(eBuff[enemy.Param.Idx]);
		}
	}

	/// <summary>
	/// 保存データがあるか.
	/// </summary>
	public static bool IsSaveDataExists()
	{
		return File.Exists(Platform.DocumentPath + "/" + saveRoundFileName);
	}

	/// <summary>
	/// 保存データを消す.
	/// </summary>
	public static void RemoveSaveData()
	{
		// Both files are removed, and a file that does not exist is skipped.
		string[] names = { saveRoundFileName, saveTurnFileName };
		foreach (string name in names)
		{
			string path = Platform.DocumentPath + "/" + name;
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}

	/// <summary>
	/// The whole stream is taken as one array, so callers must flush the writer first.
	/// </summary>
	private static void save(string _fileName, MemoryStream _stream)
	{
		byte[] buffer = _stream.ToArray();
		SaveData.save(_fileName, buffer, SaveVersion, string.Empty);
	}

	private static BinaryReader load(string _fileName)
	{
		if (!File.Exists(Platform.DocumentPath + "/" + _fileName))
		{
			return null;
		}
		byte[] buffer;
		ushort version;
		SaveData.load(_fileName, out buffer, out version, string.Empty);
		// A missing file, empty data or another format version all give null, which callers treat
		// as no save.
		if (buffer == null || buffer.Length <= 0 || version != SaveVersion)
		{
			return null;
		}
		return new BinaryReader(new MemoryStream(buffer));
	}

	private static void writeActorBuff(BinaryWriter _writer, ActorBuff _buff)
	{
		// Each SecureInt goes out in its byte form and readActorBuff reads 8 bytes back, so that
		// form must stay 8 bytes long and the field order must match.
		_writer.Write((byte[])_buff.stunTurn);
		_writer.Write(_buff.stunReleseRate);
		_writer.Write((byte[])_buff.dotTurn);
		_writer.Write(_buff.dotReleseRate);
		_writer.Write(_buff.dotPower);
		_writer.Write((byte[])_buff.hotTurn);
		_writer.Write(_buff.hotReleseRate);
		_writer.Write(_buff.hotPower);
		_writer.Write((byte[])_buff.jammingSpTurn);
		_writer.Write(_buff.jammingSpReleseRate);
	}

	private static ActorBuff readActorBuff(BinaryReader _reader)
	{
		ActorBuff buff = new ActorBuff();
		buff.stunTurn = (SecureInt)_reader.ReadBytes(8);
		buff.stunReleseRate = _reader.ReadSingle();
		buff.dotTurn = (SecureInt)_reader.ReadBytes(8);
		buff.dotReleseRate = _reader.ReadSingle();
		buff.dotPower = _reader.ReadSingle();
		buff.hotTurn = (SecureInt)_reader.ReadBytes(8);
		buff.hotReleseRate = _reader.ReadSingle();
		buff.hotPower = _reader.ReadSingle();
		buff.jammingSpTurn = (SecureInt)_reader.ReadBytes(8);
		buff.jammingSpReleseRate = _reader.ReadSingle();
		return buff;
	}

	/// <summary>
	/// ラウンドの始めの保存(開始時のパラメータ・敵・今のラウンド). 前のターンの保存は消す.
	/// </summary>
	public void SaveRound()
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			param.Serialize(writer);
			// The mode stored first decides on load which enemy data follows, so this branch and
			// the one in LoadRound must agree.
			bool isPvp = (param.battleMode == BattleParam.BattleMode.AsyncPVP);
			if (isPvp)
			{
				pvpParam.Serialize(writer);
			}
			else
			{
				eParam.Serialize(writer);
			}
			writer.Write(NumRound);
			writer.Write(RoundNo);
			// Flushed so save sees every byte the writer buffered.
			writer.Flush();
			save(saveRoundFileName, stream);
		}

		// ラウンドの始めからやり直せるよう、この時点の状態をターンの保存にも書く.
		SaveTurn();
	}

	/// <summary>
	/// ラウンドの保存を読む. 読めなければ負の値、読めたらラウンド番号を返す.
	/// </summary>
	public int LoadRound()
	{
		BinaryReader reader = load(saveRoundFileName);
		if (reader == null)
		{
			return -1;
		}
		using (reader)
		{
			try
			{
				param = new BattleParam();
				param.Deserialize(reader);
				if (param.battleMode == BattleParam.BattleMode.AsyncPVP)
				{
					pvpParam = new AsyncPVPParam();
					pvpParam.Deserialize(reader);
				}
				else
				{
					eParam = new EnemyParam();
					eParam.Deserialize(reader);
				}
				NumRound = reader.ReadInt32();
				RoundNo = reader.ReadInt32();
			}
			catch (EndOfStreamException)
			{
				// A file that is cut short returns -1, the same as a missing one.
				return -1;
			}
		}
		// A round outside 0 to NumRound-1 counts as no save; example: NumRound 3 accepts RoundNo
		// 0, 1 or 2.
		if (RoundNo < 0 || RoundNo >= NumRound)
		{
			return -1;
		}
		return RoundNo;
	}

	/// <summary>
	/// ターンの始めの保存(HP・ターン・テンション・状態異常・バフ・成績).
	/// </summary>
	public void SaveTurn()
	{
		using (MemoryStream stream = new MemoryStream())
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			// RoundNo goes first so LoadTurn can reject a turn file left from another round.
			writer.Write(RoundNo);
			writer.Write(TurnNo);
			writer.Write((byte[])Hp);
			writer.Write((byte[])MaxHp);
			writer.Write(Zeni);
			writer.Write(FeverMode);
			// Fixed six slots on each side, matching the loops in LoadTurn.
			for (int i = 0; i < 6; i++)
			{
				writer.Write((byte[])pWork[i].Tension);
				writer.Write((byte[])pWork[i].SpTurn);
				writer.Write((byte[])pWork[i].SpCount);
				writeActorBuff(writer, pBuff[i]);
			}
			for (int i = 0; i < 6; i++)
			{
				writer.Write(eWork[i].Hp);
				writer.Write(eWork[i].Tension);
				writer.Write(eWork[i].SpTurn);
				writer.Write(eWork[i].SpCount);
				writeActorBuff(writer, eBuff[i]);
			}
			writer.Write(buffs.Count);
			foreach (BuffDebuff.Buff buff in buffs)
			{
				// Each buff is written by BuffDebuff.SerializeBuff and read by DeserializeBuff, so
				// the two must keep the same layout.
				BuffDebuff.SerializeBuff(writer, buff);
			}
			writer.Write(Stats != null);
			if (Stats != null)
			{
				Stats.Serialize(writer);
			}
			writer.Flush();
			save(saveTurnFileName, stream);
		}
	}

	/// <summary>
	/// ターンの保存を読む(LoadRound の後に呼ぶ). 別のラウンドの保存なら読まない.
	/// </summary>
	public void LoadTurn()
	{
		// Stats and buffs are reset before reading, so a missing or mismatched turn file still
		// leaves them fresh.
		Stats = new PlayStats(NumRound);
		buffs = new List<BuffDebuff.Buff>();

		BinaryReader reader = load(saveTurnFileName);
		if (reader == null)
		{
			return;
		}
		using (reader)
		{
			try
			{
				// A turn file from another round is ignored, and the other fields keep their
				// values.
				if (reader.ReadInt32() != RoundNo)
				{
					return;
				}
				TurnNo = reader.ReadInt32();
				Hp = (SecureInt)reader.ReadBytes(8);
				MaxHp = (SecureInt)reader.ReadBytes(8);
				Zeni = reader.ReadInt32();
				FeverMode = reader.ReadInt32();
				for (int i = 0; i < 6; i++)
				{
					pWork[i].Tension = (SecureInt)reader.ReadBytes(8);
					pWork[i].SpTurn = (SecureInt)reader.ReadBytes(8);
					pWork[i].SpCount = (SecureInt)reader.ReadBytes(8);
					pBuff[i] = readActorBuff(reader);
				}
				for (int i = 0; i < 6; i++)
				{
					eWork[i].Hp = reader.ReadInt32();
					eWork[i].Tension = reader.ReadInt32();
					eWork[i].SpTurn = reader.ReadInt32();
					eWork[i].SpCount = reader.ReadInt32();
					eBuff[i] = readActorBuff(reader);
				}
				// The count written by SaveTurn decides how many entries are read back.
				int numBuff = reader.ReadInt32();
				for (int i = 0; i < numBuff; i++)
				{
					buffs.Add(BuffDebuff.DeserializeBuff(reader));
				}
				// The flag mirrors the null check on Stats in SaveTurn; when it is false, Stats
				// keeps its fresh default.
				if (reader.ReadBoolean())
				{
					Stats.Deserialize(reader);
				}
			}
			catch (EndOfStreamException)
			{
				Debug.LogError("battle save data is broken");
			}
		}
	}

	/// <summary>
	/// 状態をログに出す.
	/// </summary>
	public void dump()
	{
		// Used only for logging; SecureInt values are cast to int for display.
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("BattleWork quest:" + GetQuestNo() + " round:" + RoundNo + "/" + NumRound + " turn:" + TurnNo);
		sb.Append(" hp:" + (int)Hp + "/" + (int)MaxHp + " zeni:" + Zeni + " fever:" + FeverMode);
		for (int i = 0; i < 6; i++)
		{
			sb.Append(" p" + i + "[t" + (int)pWork[i].Tension + " sp" + (int)pWork[i].SpCount + "/" + (int)pWork[i].SpTurn + "]");
		}
		for (int i = 0; i < 6; i++)
		{
			sb.Append(" e" + i + "[hp" + eWork[i].Hp + " sp" + eWork[i].SpCount + "]");
		}
		Debug.Log(sb.ToString());
	}
}
