using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using PRIROVEL.DSS;
using Xunit;

/// <summary>
/// SpriteStudio reads its binary animations (written here in the layout its reader expects: no data of the game),
/// plays them and runs the user-data commands through CmdParser. The files are handed in as the game gets them:
/// text assets that ResourceManager loads by name.
/// </summary>
public class AnimationTests
{
	/// <summary>Writes a small DSS file: one texture, one cell, one animation.</summary>
	sealed class Dss
	{
		readonly MemoryStream body = new MemoryStream();
		readonly BinaryWriter w;
		int numParts;

		public Dss() { w = new BinaryWriter(body); }

		static void str(BinaryWriter _w, string _s)
		{
			byte[] b = Encoding.UTF8.GetBytes(_s + "\0");
			_w.Write((byte)b.Length);
			_w.Write(b);
		}

		public Dss Part(string _name, SSIO_PARTTYPE _type, short _parent, uint _flag, float _posX, params Action<BinaryWriter>[] _tracks)
		{
			w.Write(0f); w.Write(1f);
			w.Write((short)_type); w.Write((short)numParts); w.Write(_parent); w.Write((short)0);
			w.Write(_flag | SpriteStudio.SSA_VER5);
			w.Write((byte)0); w.Write((byte)0); w.Write((byte)0); w.Write((byte)BLEND_TYPE.MIX);
			w.Write((short)0); w.Write((short)0); w.Write((short)8); w.Write((short)8);
			foreach (float f in new float[] { _posX, 0f, 0f, 0f, 1f, 1f, 0f, 1f, 0f }) w.Write(f);
			str(w, _name);
			foreach (Action<BinaryWriter> t in _tracks) t(w);
			numParts++;
			return this;
		}

		/// <summary>A track of numbers: (time, value, curve, start value, end value) per key; ints when _int.</summary>
		public static Action<BinaryWriter> Keys(bool _int, params float[][] _keys)
		{
			return _w =>
			{
				_w.Write((byte)1); _w.Write((byte)(_int ? 1 : 0)); _w.Write((short)_keys.Length); _w.Write(1f);
				foreach (float[] k in _keys)
				{
					_w.Write(k[0]); _w.Write((short)k[2]); _w.Write((short)0);
					_w.Write(0f); _w.Write(k[3]); _w.Write(0f); _w.Write(k[4]);
					if (_int) _w.Write((int)k[1]); else _w.Write(k[1]);
				}
			};
		}

		/// <summary>A user-data track with one string key.</summary>
		public static Action<BinaryWriter> UserData(float _time, string _text)
		{
			return _w =>
			{
				_w.Write((byte)1); _w.Write((byte)4); _w.Write((short)1); _w.Write(0f);
				_w.Write(_time); _w.Write((short)0); _w.Write((short)0);
				_w.Write(0f); _w.Write(0f); _w.Write(0f); _w.Write(0f);
				_w.Write((short)DSS_USERDATA.SSA_UDAT_STR); _w.Write((short)0); _w.Write(0);
				for (int i = 0; i < 6; i++) _w.Write((short)0);
				str(_w, _text);
			};
		}

		public byte[] Bytes(float _totalTime)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter o = new BinaryWriter(ms);
			o.Write(Encoding.ASCII.GetBytes("DSS")); o.Write((byte)52);
			o.Write((short)1); o.Write((short)1); o.Write((short)1); o.Write((short)0);
			o.Write((ushort)64); o.Write((ushort)64); o.Write((byte)0); o.Write((byte)1); o.Write((byte)0); o.Write((byte)0);
			str(o, "anim_tex.png");
			// cell 0: 24x16 at (8, 4) of texture 0
			o.Write((short)0); o.Write((short)0); o.Write((short)8); o.Write((short)4); o.Write((short)24); o.Write((short)16);
			o.Write((ushort)0); o.Write((short)0); o.Write(0f); o.Write(0f);
			str(o, "anim0");
			byte[] parts = body.ToArray();
			o.Write(4 + 4 + 1 + 1 + 2 + parts.Length);
			o.Write(_totalTime); o.Write((byte)30); o.Write((byte)0); o.Write((short)numParts);
			o.Write(parts);
			return ms.ToArray();
		}
	}

	const float LINEAR = (float)SSIO_CURVE.LINEAR;
	const float HERMITE = (float)SSIO_CURVE.HERMITE;

	static string useFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "prirovel_anim_tests");
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		EngineHost.ResourcesPath = dir;
		return dir;
	}

	[Fact]
	public void AnimationFileIsReadPlayedAndItsCommandMakesAnEffect()
	{
		using (new GameSession(false))
		{
			string dir = useFolder();
			// a: shown, cell 0, x from 0 to 30 over the second; b: child of a at +5, says "cmd screen flash 50%" at 0.3 s
			File.WriteAllBytes(Path.Combine(dir, "eff_test.dss.bytes"), new Dss()
				.Part("root", SSIO_PARTTYPE.ROOT, -1, 0, 0f)
				.Part("a", SSIO_PARTTYPE.NORMAL, -1, SpriteStudio.HAVE_CELL | SpriteStudio.HAVE_POSX | SpriteStudio.HAVE_HIDE, 0f,
					Dss.Keys(true, new float[] { 0f, 0f, 0f, 0f, 0f }),
					Dss.Keys(false, new float[] { 0f, 0f, LINEAR, 0f, 0f }, new float[] { 1f, 30f, LINEAR, 0f, 0f }),
					Dss.Keys(true, new float[] { 0f, 0f, 0f, 0f, 0f }))
				.Part("b", SSIO_PARTTYPE.NULL, 0, SpriteStudio.HAVE_UDAT, 5f, Dss.UserData(0.3f, "cmd screen flash 50%"))
				.Bytes(1f));
			File.WriteAllBytes(Path.Combine(dir, "eff_flash.dss.bytes"), new Dss().Part("root", SSIO_PARTTYPE.ROOT, -1, 0, 0f).Bytes(0.5f));

			SpriteStudio ss = SpriteStudio.Create("eff_test.dss");
			ss.CommandDelegate = CmdParser.actorDelegate;
			Assert.Equal(new List<string> { "screen flash 50% " }, ss.GetCmdEvents());
			EngineHost.Step(15);

			float t = ss.GetTime();
			Assert.InRange(t, 0.45f, 0.55f);
			Assert.Equal(30f * t, ss.GetPartsDispX("a"), 3);
			Assert.Equal(30f * t + 5f, ss.GetPartsDispX("b"), 3);
			Assert.Equal(24f, ss.GetPartsRect("a").width);
			Assert.Equal(16f, ss.GetPartsRect("a").height);

			SpriteStudio effect = EffectFactory.Instance.GetComponentInChildren<SpriteStudio>();
			Assert.NotNull(effect);
			Assert.Equal("eff_flash.dss", effect.gameObject.name);
			Assert.Equal(0.5f, effect.GetScale());
			Assert.Equal(-190f, effect.yofs);
			Assert.Equal(1, EffectFactory.Instance.GetActiveCount());
		}
	}

	[Fact]
	public void HermiteCurveBetweenKeysAndStopCommandAtItsTime()
	{
		using (new GameSession(false))
		{
			string dir = useFolder();
			// y: 0 -> 100 over the second on a Hermite curve with tangents 200 and 0; the root stops playback at 0.4 s for 0.2 s
			File.WriteAllBytes(Path.Combine(dir, "act_test.dss.bytes"), new Dss()
				.Part("root", SSIO_PARTTYPE.ROOT, -1, SpriteStudio.HAVE_UDAT, 0f, Dss.UserData(0.4f, "cmd stop 0% 0.2"))
				.Part("a", SSIO_PARTTYPE.NULL, -1, SpriteStudio.HAVE_POSY, 0f,
					Dss.Keys(false, new float[] { 0f, 0f, HERMITE, 200f, 100f }, new float[] { 1f, 100f, HERMITE, 0f, 0f }))
				.Bytes(2f));

			SpriteStudio ss = SpriteStudio.Create("act_test.dss");
			ss.CommandDelegate = CmdParser.actorDelegate;
			ss.SetTime(0.5f);
			ss.UpdateWithDelta(0f);
			Assert.Equal(75f, ss.GetPartsDispY("a"), 3);
			ss.SetTime(0f);

			GameSession.Until(() => ss.IsSpeedEffect(), 30);
			float stopped = ss.GetTime();
			Assert.InRange(stopped, 0.4f, 0.4f + 1.5f / 30f);
			EngineHost.Step(3);
			Assert.Equal(stopped, ss.GetTime());
			EngineHost.Step(6);
			Assert.False(ss.IsSpeedEffect());
			Assert.True(ss.GetTime() > stopped);
		}
	}

	[Fact]
	public void FileWithoutTheMagicIsRefused()
	{
		using (new GameSession(false))
		{
			string dir = useFolder();
			byte[] data = new Dss().Part("root", SSIO_PARTTYPE.ROOT, -1, 0, 0f).Bytes(1f);
			data[0] = (byte)'X';
			File.WriteAllBytes(Path.Combine(dir, "eff_bad.dss.bytes"), data);

			Assert.Null(SpriteStudio.Create("eff_bad.dss"));
		}
	}

	/// <summary>The battle acts on what the shipped actor placeholders hold: each attack a player or an enemy plays has its hit with the
	/// whole damage (BattleActor.InitActor counts hits and shares), a player's special its pause before (SpEffect waits for it), and every
	/// motion has the parts the battle reads by name.</summary>
	[Fact]
	public void EachShippedActorsAttacksHoldTheirHitAndThePartsTheBattleReads()
	{
		using (GameSession session = new GameSession(false))
		{
			string[] files = Directory.GetFiles(EngineHost.ResourcesPath, "act_ch*_?.dss.bytes");
			Assert.NotEmpty(files);
			foreach (string file in files)
			{
				if (file.EndsWith("_m.dss.bytes")) continue;	// the field map's walkers
				SpriteStudio[] motions = SpriteStudio.CreateAll(Path.GetFileName(file).Replace(".bytes", ""));
				foreach (string motion in new[] { "attack1", "attack2", "attacksp", "rampage" })
				{
					SpriteStudio ss = Array.Find(motions, m => m.GetAnimname() == motion);
					Assert.True(ss.GetTotalTime() > 0f, file + " " + motion);
					// a member's special first holds still, as its cut-in would (the special's effect waits for that)
					List<string> commands = new List<string> { "hit hit_01 dam:100% " };
					if (motion == "attacksp" && file.EndsWith("_p.dss.bytes")) commands.Insert(0, "stop 0.5 ");
					Assert.Equal(commands, ss.GetCmdEvents());
				}
				foreach (SpriteStudio ss in motions)
				{
					foreach (string part in new[] { "foot_p", "effect_p", "enemy_p" }) Assert.True(ss.GetPartsID(part) >= 0, file + " " + ss.GetAnimname() + " " + part);
				}
			}
			Assert.NotNull(SpriteStudio.Create("eff_hit_01.dss"));
		}
	}
}
