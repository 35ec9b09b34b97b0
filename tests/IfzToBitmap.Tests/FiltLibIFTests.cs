/*
 * Tests FiltLibIF against raw image files that RawFile builds in a fresh temporary folder, which
 * the constructor creates for each test and Dispose deletes with its contents. Each test writes
 * one or more images into a file and reads it back through ImageFiletoBitmap, CheckCaptures, or
 * MakeByrData followed by ByrtoBmp. One test instead saves a bitmap through savepicture and reads
 * the saved file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ByrToBmp;
using Xunit;

namespace IfzToBitmap.Tests
{
	public class FiltLibIFTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public FiltLibIFTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		[Fact]
		public void UniformRggbImageGivesItsColourAtEveryPixel()
		{
			string file = Path.Combine(dir, "a.ifz");
			// The first image, 4 by 2 and black, is a decoy: asking for index 1 must return the
			// second, 6 by 4 image, so the index counts from zero.
			RawFile.Write(file, RawFile.Image(1, 1, 4, 2, 0, 0, 0), RawFile.Image(2, 1, 6, 4, 200, 100, 50));

			Bitmap bmp;
			FiltLibIF.ImageFiletoBitmap(file, out bmp, 1, -1, -1);

			Assert.Equal(PixelFormat.Format24bppRgb, bmp.PixelFormat);
			RawFile.AssertUniform(bmp, 6, 4, Color.FromArgb(200, 100, 50));
		}

		[Fact]
		public void CheckCapturesPassesOneCaptureAndFailsTwo()
		{
			string one = Path.Combine(dir, "one.ifz");
			string two = Path.Combine(dir, "two.ifz");
			// In the file named one, both images share the second argument 3. In the file named
			// two that argument differs, 3 and 4, and CheckCaptures rejects that file.
			RawFile.Write(one, RawFile.Image(1, 3, 2, 2, 1, 1, 1), RawFile.Image(2, 3, 2, 2, 1, 1, 1));
			RawFile.Write(two, RawFile.Image(1, 3, 2, 2, 1, 1, 1), RawFile.Image(1, 4, 2, 2, 1, 1, 1));

			Assert.True(FiltLibIF.CheckCaptures(one));
			Assert.False(FiltLibIF.CheckCaptures(two));
		}

		[Fact]
		public void SavepictureAtHalfRatioHalvesEachSide()
		{
			string file = Path.Combine(dir, "half.bmp");
			using (Bitmap bmp = new Bitmap(8, 6, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.FromArgb(10, 20, 30));
				}
				// At 50, the 8 by 6 bitmap is saved at 4 by 3.
				FiltLibIF.savepicture(bmp, file, ImageFormat.Bmp, 50);
			}

			RawFile.AssertUniform(file, 4, 3, Color.FromArgb(10, 20, 30));
		}

		[Fact]
		public void FileThatIsShortOrOutOfRangeIsNotRead()
		{
			string shortFile = Path.Combine(dir, "short.byr");
			byte[] image = RawFile.Image(1, 1, 4, 4, 1, 1, 1);
			// Dropping the last byte leaves the file one byte short of a whole image.
			byte[] cut = new byte[image.Length - 1];
			Array.Copy(image, cut, cut.Length);
			RawFile.Write(shortFile, cut);
			string tenImages = Path.Combine(dir, "ten.byr");
			RawFile.Write(tenImages, image, image, image, image, image, image, image, image, image, image);

			FiltLibIF.BayerMaster master = new FiltLibIF.BayerMaster();
			Assert.False(FiltLibIF.MakeByrData(shortFile, ref master));
			Assert.False(FiltLibIF.MakeByrData(tenImages, ref master));
			Bitmap bmp;
			FiltLibIF.ImageFiletoBitmap(shortFile, out bmp, 0, -1, -1);
			Assert.Null(bmp);

			// Past the last image there is still a bitmap, which FormProgress disposes.
			string oneImage = Path.Combine(dir, "one.byr");
			RawFile.Write(oneImage, image);
			Assert.True(FiltLibIF.MakeByrData(oneImage, ref master));
			Assert.Equal(-1, FiltLibIF.ByrtoBmp(master, out bmp, 1));
			Assert.NotNull(bmp);
		}
	}
}
