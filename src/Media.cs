/*
 * Static file helpers that read and write whole files as bytes, or as text in Encoding.Default,
 * check whether a file can be opened, and read file sizes. The text methods wrap the binary ones,
 * so a text load of a missing file ends as an empty string. The binary methods catch only
 * missing-file, missing-directory and isolated-storage errors; they log a warning and return null
 * or false, and other I/O exceptions reach the caller.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
/// <summary>
/// メディア（ファイルorDB）
/// </summary>
public static class Media
{
	/// <summary>
	/// 指定されたファイル、またはディレクトリが存在するかを調べる
	/// </summary>
	/// <param name="filename">調べるファイル名</param>
	/// <returns>ファイルが存在した場合、true を返却する</returns>
	public static bool IsExists(string filename)
	{
		bool result = false;
		StreamReader sr = null;

		try
		{
			// Success means the path could be opened for reading, so a path that exists but cannot
			// be opened, such as a directory, gives false.
			sr = new StreamReader(filename);
			result = true;
		}
		catch
		{
		}

		if(sr != null)
		{
			sr.Close();
			sr = null;
		}
		return result;
	}

	/// <summary>
	/// テキストからロード
	/// </summary>
	/// <param name="filename"></param>
	/// <returns></returns>
	public static string LoadText(string filename)
	{
		byte[] bytes = LoadBinary(filename);
		// LoadText and SaveText both use Encoding.Default, which depends on the platform, so text
		// written in another encoding may decode differently.
		if(bytes != null)
			return Encoding.Default.GetString(bytes);
		else
			return string.Empty;
	}

	/// <summary>
	/// テキストに保存
	/// </summary>
	/// <param name="filename"></param>
	/// <param name="text"></param>
	/// <returns></returns>
	public static bool SaveText(string filename, string text)
	{
		return SaveBinary(filename, Encoding.Default.GetBytes(text));
	}

	/// <summary>
	/// バイナリからロード
	/// </summary>
	/// <param name="filename"></param>
	/// <returns></returns>
	public static byte[] LoadBinary(string filename)
	{
		byte[] result = null;
		FileStream fs = null;
		BinaryReader reader = null;

		try
		{
			fs = new FileStream(filename, FileMode.Open);
			reader = new BinaryReader(fs);
			// Reads the whole file in one call; the length is cast to int, so the file must fit in
			// a single array.
			result = reader.ReadBytes((int)reader.BaseStream.Length);
		}
		catch(FileNotFoundException)
		{
			Debug.LogWarning("File not found.[" + filename + "]");
		}
		catch(DirectoryNotFoundException)
		{
			Debug.LogWarning("Directory not found.[" + filename + "]");
		}
		catch(IsolatedStorageException)
		{
			Debug.LogWarning("Isolated strage.[" + filename + "]");
		}

		if(reader != null)
		{
			reader.Close();
			reader = null;
		}

		if(fs != null)
		{
			fs = null;
		}
		return result;
	}

	/// <summary>
	/// バイナリに保存
	/// </summary>
	/// <param name="filename"></param>
	/// <param name="bytes"></param>
	/// <returns></returns>
	public static bool SaveBinary(string filename, byte[] bytes)
	{
		bool result = false;
		FileStream fs = null;
		BinaryWriter writer = null;

		try
		{
			// Create makes a new file or truncates an existing one, and writing starts at offset
			// 0, so the file ends up holding exactly these bytes.
			fs = new FileStream(filename, FileMode.Create);
			fs.SetLength(0);
			writer = new BinaryWriter(fs);
			writer.Seek(0, SeekOrigin.Begin);
			writer.Write(bytes);
			result = true;
		}
		catch(FileNotFoundException)
		{
			Debug.LogWarning("File not found.[" + filename + "]");
		}
		catch(DirectoryNotFoundException)
		{
			Debug.LogWarning("Directory not found.[" + filename + "]");
		}
		catch(IsolatedStorageException)
		{
			Debug.LogWarning("Isolated strage.[" + filename + "]");
		}

		if(writer != null)
		{
			writer.Close();
			writer = null;
		}

		if(fs != null)
		{
			fs.Close();
			fs = null;
		}
		return result;
	}

	/// <summary>
	/// ファイルサイズを取得
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	public static long GetFileSize(string fileName)
	{
		long result = 0;
		try
		{
			// For a missing file, Length throws FileNotFoundException, which is logged and gives
			// 0, the same result as an empty file.
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileName);
			result = fileInfo.Length;
		}
		catch (System.Exception ex)
		{
			Debug.Log("get file size error. :" + ex.ToString());
		}
		return result;
	}
}
