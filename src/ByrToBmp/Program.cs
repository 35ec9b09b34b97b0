using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ByrToBmp
{
	internal static class Program
	{
		/// <summary>
		/// No arguments: the thumbnail window on the current folder. /v: the version dialog.
		/// Otherwise the files to convert, with /o:FOLDER for the output folder and /h to run
		/// without a window.
		/// </summary>
		[STAThread]
		internal static void Main(string[] args)
		{
			// 設定ファイル読み込み、ないキーは既定値で書き込む
			Setting setting = new Setting();
			string[,] defaults = { { "Format", "bmp" }, { "Ratio", "100" }, { "Language", ((int)LanguageMode.English).ToString() } };
			for (int i = 0; i < defaults.GetLength(0); i++)
			{
				if (setting.GetString(defaults[i, 0]) == "")
				{
					setting.SetData(defaults[i, 0], defaults[i, 1]);
				}
			}
			string format = setting.GetString("Format");
			int ratio = (int)setting.GetData("Ratio");
			int language = (int)setting.GetData("Language");

			if (args.Length == 0)
			{
				new FormThumbnail(Directory.GetCurrentDirectory(), format, ratio, language).ShowDialog();
				return;
			}
			if (args[0] == "/v")
			{
				new FormVersion().ShowDialog();
				return;
			}

			FormProgress progress = new FormProgress(language, 1);
			List<string> files = new List<string>();
			bool hidden = false;
			foreach (string arg in args)
			{
				if (arg.StartsWith("/o:"))
				{
					progress.OutPutFolder = arg.Substring(3);
				}
				else if (arg == "/h")
				{
					hidden = true;
				}
				else
				{
					files.Add(arg);
				}
			}
			progress.SetChangeFile(files.ToArray());
			progress.ImgFormat = format;
			progress.ratio = ratio;
			if (hidden)
			{
				progress.ErrOutPut = false;
				progress.DoMakeImgFile();
			}
			else
			{
				progress.ShowDialog();
			}
		}
	}
}
