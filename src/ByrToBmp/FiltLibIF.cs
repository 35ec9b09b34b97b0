using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using FiltLib.FL;

namespace ByrToBmp
{
	/// <summary>
	/// Interface to the filter library: reads .byr/.ifz files, turns their Bayer images into
	/// bitmaps, reads image files and saves pictures.
	/// A .byr or .ifz file is, little-endian: int32 image count (1 to 9), then for each image
	/// int32 camera number, int32 capture number, int32 width, int32 height and width*height
	/// bytes of 8-bit RGGB Bayer samples, rows top to bottom.
	/// </summary>
	internal class FiltLibIF
	{
		private const int MAX_IMAGE = 9;		// サムネイルのタグは画像番号と画像数を1桁で持つ

		/// <summary>
		/// One Bayer image of a file.
		/// </summary>
		public struct ByrData
		{
			public int camerano;
			public int captureno;
			public int width;
			public int height;
			public byte[] samples;
		}

		/// <summary>
		/// Bayerデータ情報管理構造体: the images of one file.
		/// </summary>
		public struct BayerMaster
		{
			public int camno;
			public ByrData[] ByrArray;
		}

		/// <summary>
		/// Reads the whole file; false, leaving master as it was, when the file can't be read, its
		/// count is out of range or its data is short.
		/// </summary>
		public static bool MakeByrData(string file, ref BayerMaster master)
		{
			BayerMaster read = ReadImageFile(file, true);
			if (read.ByrArray == null)
			{
				return false;
			}
			master = read;
			return true;
		}

		/// <summary>
		/// Reads the image count, camera and capture numbers without the samples; ByrArray is null
		/// when the file can't be read.
		/// </summary>
		public static BayerMaster GetImageFileInfo(string file)
		{
			return ReadImageFile(file, false);
		}

		/// <summary>
		/// True when all images of the file belong to one capture.
		/// </summary>
		public static bool CheckCaptures(string file)
		{
			BayerMaster info = GetImageFileInfo(file);
			if (info.ByrArray == null)
			{
				return false;
			}
			for (int i = 1; i < info.camno; i++)
			{
				if (info.ByrArray[i].captureno != info.ByrArray[0].captureno)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Image index of master as a 24-bit RGB bitmap: 0 when done, -1 with a 1x1 bitmap when the
		/// image isn't there.
		/// </summary>
		public static int ByrtoBmp(BayerMaster master, out Bitmap bmp, int index)
		{
			if (master.ByrArray == null || index < 0 || index >= master.camno)
			{
				bmp = new Bitmap(1, 1, PixelFormat.Format24bppRgb);
				return -1;
			}

			ByrData image = master.ByrArray[index];
			byte[] bgr = BayerFilter.Demosaic(image.samples, image.width, image.height);
			bmp = new Bitmap(image.width, image.height, PixelFormat.Format24bppRgb);
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, image.width, image.height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			for (int y = 0; y < image.height; y++)
			{
				Marshal.Copy(bgr, y * image.width * 3, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), image.width * 3);
			}
			bmp.UnlockBits(data);
			return 0;
		}

		/// <summary>
		/// Image index of a .byr/.ifz file, or a .bmp/.jpg/.tif file, scaled to width x height
		/// unless they are -1. bmp is null, and the result -1, when it can't be read. The file is
		/// closed before it returns.
		/// </summary>
		public static int ImageFiletoBitmap(string file, out Bitmap bmp, int index, int width, int height)
		{
			bmp = null;
			Bitmap image = null;
			string ext = Path.GetExtension(file).ToLower();
			if (ext == ".byr" || ext == ".ifz")
			{
				BayerMaster master = new BayerMaster();
				if (!MakeByrData(file, ref master) || ByrtoBmp(master, out image, index) != 0)
				{
					return -1;
				}
			}
			else
			{
				try
				{
					using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
					using (Image source = Image.FromStream(fs))
					{
						image = new Bitmap(source);
					}
				}
				catch
				{
					return -1;
				}
			}

			if (width == -1 && height == -1)
			{
				bmp = image;
			}
			else
			{
				bmp = new Bitmap(image, width, height);
				image.Dispose();
			}
			return 0;
		}

		/// <summary>
		/// Saves bmp scaled to ratio percent of its size, in its own pixel format, as fmt. The
		/// file is written through a FileStream, so managed path mapping applies to path.
		/// </summary>
		public static void savepicture(Bitmap bmp, string path, ImageFormat fmt, int ratio)
		{
			int width = bmp.Width * ratio / 100;
			int height = bmp.Height * ratio / 100;
			using (Bitmap scaled = new Bitmap(width, height, bmp.PixelFormat))
			{
				using (Graphics g = Graphics.FromImage(scaled))
				{
					g.DrawImage(bmp, 0, 0, width, height);
				}
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					scaled.Save(fs, fmt);
				}
			}
		}

		private static BayerMaster ReadImageFile(string file, bool withSamples)
		{
			BayerMaster master = new BayerMaster();
			try
			{
				using (BinaryReader reader = new BinaryReader(new FileStream(file, FileMode.Open, FileAccess.Read)))
				{
					int count = reader.ReadInt32();
					if (count < 1 || count > MAX_IMAGE)
					{
						return master;
					}

					ByrData[] images = new ByrData[count];
					for (int i = 0; i < count; i++)
					{
						images[i].camerano = reader.ReadInt32();
						images[i].captureno = reader.ReadInt32();
						images[i].width = reader.ReadInt32();
						images[i].height = reader.ReadInt32();
						int size = images[i].width * images[i].height;
						if (!withSamples)
						{
							reader.BaseStream.Seek(size, SeekOrigin.Current);
							continue;
						}
						images[i].samples = reader.ReadBytes(size);
						if (images[i].samples.Length != size)
						{
							return master;
						}
					}
					master.camno = count;
					master.ByrArray = images;
				}
			}
			catch
			{
				// 読めないファイルは ByrArray = null のまま
			}
			return master;
		}
	}
}
