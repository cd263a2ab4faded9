/*
 * Holds the setup for an asynchronous PVP battle and writes it to or reads it from a binary
 * stream. Serialize and Deserialize walk the same fields in the same order, so a field added to
 * one must be added to the other at the same position. SecureCode values travel as raw 8-byte
 * blocks, and an empty enemy slot, marked by CardNo 0, stores only its card number. makeDummy
 * builds a six-slot enemy team from a battle's player stats.
 */
using System.IO;
using SecureCode = SecureInt;

public class AsyncPVPParam
{
	public int BattleTicket;
	public int PositionPreset;
	public string Name;
	/// <summary>
	/// The stream always holds exactly six slots; Serialize reads indices 0 to 5, so the array
	/// needs at least six entries.
	/// </summary>
	public PVPEnemyTeam[] Enemies;
	public SecureCode MaxTurn;
	public int Bg;
	public TeamInfo MyTeam;
	public TeamInfo EnemyTeam;

	public struct PVPEnemyTeam
	{
		public SecureCode CardNo;
		public SecureCode Atk;
		public SecureCode Recover;
		public SecureCode Hp;
		public SecureCode AttackSpTurn;
		public SecureCode Style1No;
		public SecureCode Style1Lv;
		public SecureCode Style2No;
		public SecureCode Style2Lv;
		public float RecoverItemRate; // 押した時にアイテムが出る信頼度, ここで回復してたらフラグだす
		public SecureCode DropPoint;
	}

	public struct TeamInfo
	{
		public string Title;
		public string Name;
		public int LeaderCardNo;
	}

	public void Serialize(BinaryWriter writer)
	{
		writer.Write(this.BattleTicket);
		writer.Write(this.PositionPreset);
		// BinaryWriter.Write(string) writes a length prefix and throws on null, so Name and the
		// team strings must be set before serializing.
		writer.Write(this.Name);
		for (int i = 0; i < 6; ++i)
		{
			PVPEnemyTeam t = Enemies[i];
			// Write(byte[]) adds no length prefix and Deserialize reads back exactly 8 bytes, so
			// each SecureCode cast must produce 8 bytes to keep the stream aligned.
			writer.Write((byte[])t.CardNo);
			if ((int)t.CardNo != 0) {
				writer.Write((byte[])t.Atk);
				writer.Write((byte[])t.Recover);
				writer.Write((byte[])t.Hp);
				writer.Write((byte[])t.AttackSpTurn);
				writer.Write((byte[])t.Style1No);
				writer.Write((byte[])t.Style1Lv);
				writer.Write((byte[])t.Style2No);
				writer.Write((byte[])t.Style2Lv);
				writer.Write(t.RecoverItemRate);
				writer.Write((byte[])t.DropPoint);
			}
		}
		writer.Write((byte[])this.MaxTurn);
		writer.Write(this.Bg);

		writer.Write(this.MyTeam.Title);
		writer.Write(this.MyTeam.Name);
		writer.Write(this.MyTeam.LeaderCardNo);

		writer.Write(this.EnemyTeam.Title);
		writer.Write(this.EnemyTeam.Name);
		writer.Write(this.EnemyTeam.LeaderCardNo);
	}

	public void Deserialize(BinaryReader reader)
	{
		this.BattleTicket = reader.ReadInt32();
		this.PositionPreset = reader.ReadInt32();
		this.Name = reader.ReadString();
		this.Enemies = new PVPEnemyTeam[6];
		for (int i = 0; i < 6; ++i) {
			this.Enemies[i] = new PVPEnemyTeam();
			this.Enemies[i].CardNo = (SecureCode)reader.ReadBytes(8);
			// Mirrors the CardNo check in Serialize: for an empty slot nothing more was written,
			// so the remaining fields keep their defaults.
			if ((int)this.Enemies[i].CardNo != 0) {
				this.Enemies[i].Atk = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].Recover = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].Hp = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].AttackSpTurn = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].Style1No = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].Style1Lv = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].Style2No = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].Style2Lv = (SecureCode)reader.ReadBytes(8);
				this.Enemies[i].RecoverItemRate = reader.ReadSingle();
				this.Enemies[i].DropPoint = (SecureCode)reader.ReadBytes(8);
			}
		}
		this.MaxTurn = (SecureCode)reader.ReadBytes(8);
		this.Bg = reader.ReadInt32();
		this.MyTeam.Title = reader.ReadString();
		this.MyTeam.Name = reader.ReadString();
		this.MyTeam.LeaderCardNo = reader.ReadInt32();
		this.EnemyTeam.Title = reader.ReadString();
		this.EnemyTeam.Name = reader.ReadString();
		this.EnemyTeam.LeaderCardNo = reader.ReadInt32();
	}

    static public AsyncPVPParam makeDummy(BattleParam param)
	{
		var ap = new AsyncPVPParam();
		ap.PositionPreset = 0;
		ap.Name = "makeDummyTeam";
		ap.Enemies = new PVPEnemyTeam[6];
		for (int i = 0; i < 6; ++i)
		{
			ap.Enemies[i] = new PVPEnemyTeam();
			// Requires param.players to hold at least six entries; the style fields stay at their
			// defaults, and the fixed item rate and drop point apply to every slot.
			ap.Enemies[i].CardNo = param.players[i].CardNo;
			ap.Enemies[i].Atk = param.players[i].Atk;
			ap.Enemies[i].Recover = param.players[i].Recover;
			ap.Enemies[i].Hp = param.players[i].Hp;
			ap.Enemies[i].AttackSpTurn = param.players[i].AttackSpTurn;
			ap.Enemies[i].RecoverItemRate = 0.2f;
			ap.Enemies[i].DropPoint = (SecureCode)5;
		}
		ap.MaxTurn = (SecureCode)20;
		ap.Bg = 0;
		
		return ap;
	}
}
