// Stand-in for the native asset inflate plugin (zlib): Flate inflates the downloaded bundle bytes with
// System.IO.Compression.ZLibStream, at once rather than on a native thread.
using System;
using System.IO;
using System.IO.Compression;

namespace PRIROVEL.Engine
{
	public class AssetInflatePlugin : IDisposable
	{
		public bool IsDone { get; private set; }
		public bool IsFailed { get; private set; }
		public object Error { get; private set; }
		public byte[] Bytes { get; private set; }

		public void Flate(ref byte[] _bytes)
		{
			try
			{
				using (MemoryStream input = new MemoryStream(_bytes))
				using (ZLibStream zlib = new ZLibStream(input, CompressionMode.Decompress))
				using (MemoryStream output = new MemoryStream())
				{
					zlib.CopyTo(output);
					this.Bytes = output.ToArray();
				}
			}
			catch (Exception e)
			{
				this.IsFailed = true;
				this.Error = e.Message;
			}
			this.IsDone = true;
		}

		public void Dispose()
		{
			this.Bytes = null;
		}
	}
}
