/*
 * Checks MultiLanguage against the shipped English message file, and checks ProfileMgr's reading
 * and writing of ini-style keys in a temporary file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ByrToBmp;
using Xunit;

namespace IfzToBitmap.Tests
{
	public class LanguageAndProfileTests
	{
		[Fact]
		public void GetTextReadsTheShippedEnglishFile()
		{
			// This process's executable is the test host, not IfzToBitmap.exe: the header climbs
			// from its folder to the message files that the build copies beside the tests.
			string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
			// Each '/' in the folder path adds one climb. For /a/b, Split gives three parts, so
			// two "..\" climb to the root before the base folder, with its leading slash trimmed,
			// is appended.
			string header = string.Concat(Enumerable.Repeat("..\\", exeDir.Split('/').Length - 1))
				+ Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IfzToBitmap").TrimStart('/');

			MultiLanguage lang = new MultiLanguage(header, LanguageMode.English);

			Assert.Equal("Convert all files", lang.GetText("convertAll"));
			// An unknown id yields the placeholder XXXX rather than throwing.
			Assert.Equal("XXXX", lang.GetText("noSuchId"));
		}

		[Fact]
		public void ProfileMgrKeepsEveryKeyAndFallsBackToTheDefault()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			ProfileMgr iniMgr = new ProfileMgr();
			try
			{
				Assert.Equal(1, iniMgr.GetPrivateProfileInt("THUMBNAIL", "DISPIMG", 1, path));

				iniMgr.WritePrivateProfileString("THUMBNAIL", "DISPIMG", "3", path);
				iniMgr.WritePrivateProfileString("OTHER", "DISPIMG", "5", path);
				iniMgr.WritePrivateProfileString("THUMBNAIL", "SIZE", "x", path);
				// The second write to THUMBNAIL/DISPIMG replaces the first, the same key under
				// OTHER stays separate, and the non-numeric SIZE reads back as the default.
				iniMgr.WritePrivateProfileString("THUMBNAIL", "DISPIMG", "4", path);

				Assert.Equal(4, iniMgr.GetPrivateProfileInt("THUMBNAIL", "DISPIMG", 1, path));
				Assert.Equal(5, iniMgr.GetPrivateProfileInt("OTHER", "DISPIMG", 1, path));
				Assert.Equal(1, iniMgr.GetPrivateProfileInt("THUMBNAIL", "SIZE", 1, path));
				Assert.Equal(1, iniMgr.GetPrivateProfileInt("THUMBNAIL", "MISSING", 1, path));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
