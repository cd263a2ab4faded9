/*
 * Holds a battle's enemy setup per round, six enemy slots each with an optional drop list, and
 * converts it to and from a binary stream. Serialize and Deserialize share one layout, so a change
 * to one must be made in the other. MakeDummy builds a filler setup in which every slot is enemy 1
 * with no drops.
 */
using System.IO;

public class EnemyParam
{
    public struct DropItem
    {
        public SecureInt itemNo;
        public SecureInt cardLevel;
        public SecureInt charaStyleNo1;
        public SecureInt charaStyleNo2;
        public SecureInt itemCnt;
    }

    public struct EnemyTeam
    {
        public SecureInt EnemyNo;
        public DropItem[] DropList;
    }

    public struct RoundParam
    {
        public int PositionPreset;
        public EnemyTeam[] Enemies;
    }

    public int BattleTicket;
    public RoundParam[] Rounds;

    /// <summary>
    /// Builds round entries with six enemies each, all enemy number 1 and with DropList left null;
    /// Serialize writes those null lists as a drop count of 0.
    /// </summary>
    public static EnemyParam MakeDummy(int round)
    {
        EnemyParam param = new EnemyParam();
        param.BattleTicket = 573;
        param.Rounds = new RoundParam[round];
        for (int i = 0; i < round; i++)
        {
            param.Rounds[i] = new RoundParam();
            param.Rounds[i].PositionPreset = 0;
            param.Rounds[i].Enemies = new EnemyTeam[6];
            for (int j = 0; j < 6; j++)
            {
                param.Rounds[i].Enemies[j] = new EnemyTeam();
                param.Rounds[i].Enemies[j].EnemyNo = (SecureInt)1;
            }
        }
        return param;
    }

    /// <summary>
    /// Layout: the ticket, the round count, then for each round its preset and exactly six enemies.
    /// Each enemy is its SecureInt bytes, followed, only when the number is not 0, by a drop count
    /// and five SecureInt values per drop. Enemies must hold at least six entries.
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write(BattleTicket);
        writer.Write(Rounds.Length);
        for (int i = 0; i < Rounds.Length; i++)
        {
            writer.Write(Rounds[i].PositionPreset);
            for (int j = 0; j < 6; j++)
            {
                EnemyTeam team = Rounds[i].Enemies[j];
                // Write(byte[]) adds no length prefix; Deserialize reads each SecureInt back as
                // exactly 8 bytes.
                writer.Write((byte[])team.EnemyNo);
                if ((int)team.EnemyNo != 0)
                {
                    if (team.DropList != null)
                    {
                        writer.Write(team.DropList.Length);
                        for (int k = 0; k < team.DropList.Length; k++)
                        {
                            writer.Write((byte[])team.DropList[k].itemNo);
                            writer.Write((byte[])team.DropList[k].cardLevel);
                            writer.Write((byte[])team.DropList[k].charaStyleNo1);
                            writer.Write((byte[])team.DropList[k].charaStyleNo2);
                            writer.Write((byte[])team.DropList[k].itemCnt);
                        }
                    }
                    else
                    {
                        writer.Write(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors Serialize. Slots whose enemy number is 0 keep a null DropList, while a written count
    /// of 0 produces an empty array, so a null list comes back from a round trip as an empty one.
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        BattleTicket = reader.ReadInt32();
        int numRound = reader.ReadInt32();
        Rounds = new RoundParam[numRound];
        for (int i = 0; i < numRound; i++)
        {
            Rounds[i] = new RoundParam();
            Rounds[i].PositionPreset = reader.ReadInt32();
            Rounds[i].Enemies = new EnemyTeam[6];
            for (int j = 0; j < 6; j++)
            {
                Rounds[i].Enemies[j] = new EnemyTeam();
                Rounds[i].Enemies[j].EnemyNo = (SecureInt)reader.ReadBytes(8);
                if ((int)Rounds[i].Enemies[j].EnemyNo != 0)
                {
                    int numDrop = reader.ReadInt32();
                    DropItem[] dropList = new DropItem[numDrop];
                    for (int k = 0; k < numDrop; k++)
                    {
                        dropList[k] = new DropItem();
                        dropList[k].itemNo = (SecureInt)reader.ReadBytes(8);
                        dropList[k].cardLevel = (SecureInt)reader.ReadBytes(8);
                        dropList[k].charaStyleNo1 = (SecureInt)reader.ReadBytes(8);
                        dropList[k].charaStyleNo2 = (SecureInt)reader.ReadBytes(8);
                        dropList[k].itemCnt = (SecureInt)reader.ReadBytes(8);
                    }
                    Rounds[i].Enemies[j].DropList = dropList;
                }
            }
        }
    }
}
