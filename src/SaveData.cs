using System;
using System.IO;

/// <summary>
/// セーブファイルの読み書き。ファイルは Platform.DocumentPath の下に、先頭2バイトのバージョンに続けてデータを置く。
/// </summary>
public static class SaveData
{
	/// <summary>
	/// 保存する。
	/// </summary>
	public static void save(string _fileName, byte[] _buffer, int _version, string _key)
	{
		string path = Platform.DocumentPath + "/" + _fileName;
		Directory.CreateDirectory(Path.GetDirectoryName(path));

		using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			writer.Write((ushort)_version);
			writer.Write(_buffer);
		}
	}

	/// <summary>
	/// 読み込む。ファイルが無いか壊れていれば _buffer は null。
	/// </summary>
	public static void load(string _fileName, out byte[] _buffer, out ushort _version, string _key)
	{
		_buffer = null;
		_version = 0;

		string path = Platform.DocumentPath + "/" + _fileName;
		if (File.Exists(path) == false)
		{
			return;
		}

		byte[] data = File.ReadAllBytes(path);
		if (data.Length < 2)
		{
			return;
		}

		_version = BitConverter.ToUInt16(data, 0);
		_buffer = new byte[data.Length - 2];
		Array.Copy(data, 2, _buffer, 0, _buffer.Length);
	}
}
