/*
 * Runs Program.Main as if from the command line, each test in a fresh temporary folder made the
 * current directory, with Setting.ini written in UTF-16 beforehand. The first test converts hidden
 * into an output folder, then checks the file names and the rewritten settings. The second runs
 * windowed and checks the per-capture folder at half size.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using ByrToBmp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IfzToBitmap.Tests
{
	/// <summary>
	/// The command line, through Main, in a folder of its own: Setting.ini is read from the
	/// current folder.
	/// </summary>
	public class ProgramTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly string oldDir = Environment.CurrentDirectory;

		public ProgramTests()
		{
			Directory.CreateDirectory(dir);
			Environment.CurrentDirectory = dir;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = oldDir;
			Directory.Delete(dir, true);
		}

		private void WriteSetting(params string[] lines)
		{
			File.WriteAllLines(Path.Combine(dir, "Setting.ini"), lines, Encoding.Unicode);
		}

		[Fact]
		public void HiddenRunConvertsEveryImageIntoTheOutputFolder()
		{
			WriteSetting("Format=bmp");
			RawFile.Write("a.byr", RawFile.Image(1, 1, 8, 6, 200, 100, 50));
			RawFile.Write("b.byr", RawFile.Image(1, 4, 8, 6, 10, 20, 30), RawFile.Image(2, 4, 8, 6, 40, 50, 60));
			Directory.CreateDirectory("out");

			// A single-image file keeps its name, a.bmp, while a file of two images gets
			// zero-based suffixes, b_0 and b_1.
			Program.Main(new[] { "a.byr", "b.byr", "/o:out", "/h" });

			RawFile.AssertUniform(Path.Combine(dir, "out", "a.bmp"), 8, 6, Color.FromArgb(200, 100, 50));
			RawFile.AssertUniform(Path.Combine(dir, "out", "b_0.bmp"), 8, 6, Color.FromArgb(10, 20, 30));
			RawFile.AssertUniform(Path.Combine(dir, "out", "b_1.bmp"), 8, 6, Color.FromArgb(40, 50, 60));
			// The keys that were missing are written with their defaults.
			Assert.Equal(new[] { "Format=bmp", "Ratio=100", "Language=2" }, File.ReadAllLines(Path.Combine(dir, "Setting.ini"), Encoding.Unicode));
		}

		[Fact]
		public void WindowedRunWritesACaptureFolderNamedByCaptureAndCamera()
		{
			WriteSetting("Format=bfz", "Ratio=50", "Language=2");
			RawFile.Write("c.ifz", RawFile.Image(1, 1, 8, 6, 200, 100, 50), RawFile.Image(2, 2, 8, 6, 10, 20, 30));

			// With no /o option, the c.bfz folder lands beside the input, and Ratio=50 halves 8 by
			// 6 to 4 by 3.
			Program.Main(new[] { "c.ifz" });

			RawFile.AssertUniform(Path.Combine(dir, "c.bfz", "Input1_Camera1.bmp"), 4, 3, Color.FromArgb(200, 100, 50));
			RawFile.AssertUniform(Path.Combine(dir, "c.bfz", "Input2_Camera2.bmp"), 4, 3, Color.FromArgb(10, 20, 30));
		}
	}
}
