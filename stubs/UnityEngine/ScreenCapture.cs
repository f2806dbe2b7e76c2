// Stand-in for the Unity engine: ScreenCapture writes a blank (black) PNG of the screen's size, as nothing is drawn.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename)
		{
			int w = Screen.width, h = Screen.height;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			Put(header, 0, (uint)w); Put(header, 4, (uint)h); header[8] = 8; // 8-bit grayscale, no interlace
			Chunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true)) { byte[] row = new byte[w + 1]; for (int y = 0; y < h; y++) z.Write(row); }
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			// The file is written during this call. Unity takes the shot at the end of the frame
			// and writes it later.
			File.WriteAllBytes(filename, png.ToArray());
			HostLog.Write("screenshot", filename + " (" + w + "x" + h + ")");
		}

		static void Put(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8], tail = new byte[4];
			Put(head, 0, (uint)body.Length); Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + body.Length; i++)
			{
				crc ^= i < 8 ? head[i] : body[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Put(tail, 0, ~crc);
			s.Write(head); s.Write(body); s.Write(tail);
		}
	}
}
