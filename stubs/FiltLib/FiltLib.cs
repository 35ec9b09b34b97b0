// Stand-in for the filter library FiltLib that IfzToBitmap interfaces to through FiltLibIF.
// The real library can't be had; this holds only what FiltLibIF calls of it: the Bayer demosaic.
using System;

namespace FiltLib.FL
{
	/// <summary>
	/// Bayer filter operations on 8-bit samples in the RGGB pattern (even rows R G R G ...,
	/// odd rows G B G B ...).
	/// </summary>
	public static class BayerFilter
	{
		/// <summary>
		/// Bilinear demosaic: each pixel keeps its own sample, and each missing colour is the mean
		/// of the samples of that colour among its eight neighbours. At the edges only the
		/// neighbours inside the image count. The result has width*height pixels of 3 bytes in
		/// B, G, R order, rows top to bottom.
		/// </summary>
		public static byte[] Demosaic(byte[] bayer, int width, int height)
		{
			byte[] bgr = new byte[width * height * 3];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					for (int channel = 0; channel < 3; channel++)
					{
						bgr[(y * width + x) * 3 + channel] = Interpolate(bayer, width, height, x, y, channel);
					}
				}
			}
			return bgr;
		}

		/// <summary>
		/// The colour that the site (x, y) samples: 0 blue, 1 green, 2 red.
		/// </summary>
		private static int SiteChannel(int x, int y)
		{
			if ((x & 1) != (y & 1))
			{
				return 1;
			}
			return (y & 1) == 0 ? 2 : 0;
		}

		private static byte Interpolate(byte[] bayer, int width, int height, int x, int y, int channel)
		{
			if (SiteChannel(x, y) == channel)
			{
				return bayer[y * width + x];
			}

			int sum = 0;
			int count = 0;
			for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, height - 1); ny++)
			{
				for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, width - 1); nx++)
				{
					if (SiteChannel(nx, ny) == channel)
					{
						sum += bayer[ny * width + nx];
						count++;
					}
				}
			}
			return count == 0 ? (byte)0 : (byte)((sum + count / 2) / count);
		}
	}
}
