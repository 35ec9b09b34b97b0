using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace IfzToBitmap.Tests
{
	/// <summary>
	/// Writes .byr/.ifz files in the program's layout, and checks the pictures it writes.
	/// </summary>
	internal static class RawFile
	{
		/// <summary>
		/// One image of uniform colour: every R sample r, every G g and every B b of the RGGB
		/// pattern.
		/// </summary>
		public static byte[] Image(int camera, int capture, int width, int height, byte r, byte g, byte b)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(camera);
			writer.Write(capture);
			writer.Write(width);
			writer.Write(height);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					writer.Write((x & 1) != (y & 1) ? g : (y & 1) == 0 ? r : b);
				}
			}
			return stream.ToArray();
		}

		public static void Write(string path, params byte[][] images)
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				writer.Write(images.Length);
				foreach (byte[] image in images)
				{
					writer.Write(image);
				}
			}
		}

		public static void AssertUniform(Bitmap bmp, int width, int height, Color colour)
		{
			Assert.Equal(new Size(width, height), bmp.Size);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					Assert.Equal(colour.ToArgb(), bmp.GetPixel(x, y).ToArgb());
				}
			}
		}

		public static void AssertUniform(string path, int width, int height, Color colour)
		{
			using (Bitmap bmp = new Bitmap(path))
			{
				AssertUniform(bmp, width, height, colour);
			}
		}
	}
}
