/*
 * Keeps key=value settings in a UTF-16 file named Setting.ini, found relative to the current
 * working directory. With OverWriteMode true, which is the default, each get re-reads the file,
 * and each set re-reads the file, updates the entry and rewrites the whole file. With
 * OverWriteMode false, gets and sets work only on the in-memory list, and the caller must call
 * LoadSettingFile and SaveSettingFile.
 */
using System;
using System.Text;
using System.IO;

namespace ByrToBmp
{
	/// <summary>
	/// 設定データクラス
	/// </summary>
	internal class Setting
	{
		private const int MAX_MESSAGE = 1000;
		/// <summary>
		/// Relative path, so it resolves against the current directory and not the executable's
		/// folder.
		/// </summary>
		private const string FILENAME = @".\Setting.ini";

		private const int CAMERA_VGA = 0;
		private const int CAMERA_2M = 1;
		private const int CAMERA_5M = 2;
		private const int CAMERA_FH2M = 3;
		private const int CAMERA_FH4M = 4;
		private const int CAMERA_FREE = 5;			// フリーで設定追加
		private const int CAMERA_TYPE_COUNT = 6;

		private string[] m_ListIdent;
		private string[] m_ListParameter;
		private int m_Count;

		private bool m_OverWriteMode;
		public bool OverWriteMode
		{
			get
			{
				return m_OverWriteMode;
			}
			set
			{
				m_OverWriteMode = value;
			}
		}

		public Setting()
		{
			this.m_ListIdent = new string[MAX_MESSAGE];
			this.m_ListParameter = new string[MAX_MESSAGE];
			this.m_Count = 0;
			this.m_OverWriteMode = true;
		}

		/// <summary>
		/// 設定ファイルを読み込む
		/// </summary>
		/// <returns></returns>
		public bool LoadSettingFile()
		{
			// When the file is missing, the in-memory list is left unchanged.
			if (!File.Exists(Setting.FILENAME))
			{
				return false;
			}

			// 設定ファイルを読み込みリストに格納
			this.m_Count = 0;
			StreamReader streamReader = new StreamReader(Setting.FILENAME, Encoding.Unicode);

			while (!streamReader.EndOfStream)
			{
				string buffer = streamReader.ReadLine();
				int dataSep = buffer.IndexOf("=");
				if (dataSep > 0)
				{
					this.m_ListIdent[m_Count] = buffer.Substring(0, dataSep);
					this.m_ListParameter[m_Count] = buffer.Substring(dataSep + 1, buffer.Length - dataSep - 1);
					this.m_Count++;
				}
			}
			streamReader.Close();

			return true;
		}

		/// <summary>
		/// 設定ファイルを保存する
		/// </summary>
		/// <returns></returns>
		public bool SaveSettingFile()
		{
			if (!File.Exists(Setting.FILENAME))
			{
				// Creates the file first; the writer below opens it with append false, so the file
				// is rewritten from m_Count entries.
				File.Create(Setting.FILENAME).Close();
			}

			StreamWriter streamWriter = new StreamWriter(Setting.FILENAME, false, Encoding.Unicode);
			for (int sum = 0; sum < this.m_Count; sum++)
			{
				streamWriter.WriteLine(this.m_ListIdent[sum] + "=" + this.m_ListParameter[sum]);
			}
			streamWriter.Close();

			return true;
		}

		/// <summary>
		/// 文字データを取得
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetString(string index)
		{
			// A missing key returns an empty string.
			if (this.m_OverWriteMode)
			{
				this.LoadSettingFile();
			}

			string str = "";

			for (int sum = 0; sum < this.m_Count; sum++)
			{
				if (this.m_ListIdent[sum].CompareTo(index) == 0)
				{
					str = m_ListParameter[sum];
					break;
				}
			}

			return str;
		}

		/// <summary>
		/// 数値データを取得
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public double GetData(string index)
		{
			if (this.m_OverWriteMode)
			{
				this.LoadSettingFile();
			}

			double data = 0;

			for (int sum = 0; sum < this.m_Count; sum++)
			{
				if (this.m_ListIdent[sum].CompareTo(index) == 0)
				{
					data = double.Parse(m_ListParameter[sum]);
					break;
				}
			}

			return data;
		}

		/// <summary>
		/// 文字データを設定
		/// </summary>
		/// <param name="index"></param>
		/// <param name="data"></param>
		public void SetData(string index, string data)
		{
			if (this.m_OverWriteMode)
			{
				this.LoadSettingFile();
			}

			bool flg = false;

			for (int sum = 0; sum < this.m_Count; sum++)
			{
				if (this.m_ListIdent[sum].CompareTo(index) == 0)
				{
					m_ListParameter[sum] = data;
					flg = true;
					break;
				}
			}

			// データ追加
			if (!flg)
			{
				m_ListIdent[this.m_Count] = index;
				m_ListParameter[this.m_Count] = data;
				this.m_Count++;
			}

			if (this.m_OverWriteMode)
			{
				this.SaveSettingFile();
			}
		}

		/// <summary>
		/// 数値データを設定
		/// </summary>
		/// <param name="index"></param>
		/// <param name="data"></param>
		public void SetData(string index, double data)
		{
			if (this.m_OverWriteMode)
			{
				this.LoadSettingFile();
			}

			bool flg = false;

			for (int sum = 0; sum < this.m_Count; sum++)
			{
				if (this.m_ListIdent[sum].CompareTo(index) == 0)
				{
					// Written with the current culture, the same culture GetData parses with.
					m_ListParameter[sum] = data.ToString();
					flg = true;
					break;
				}
			}

			// データ追加
			if (!flg)
			{
				m_ListIdent[this.m_Count] = index;
				m_ListParameter[this.m_Count] = data.ToString();
				this.m_Count++;
			}

			if (this.m_OverWriteMode)
			{
				this.SaveSettingFile();
			}
		}
	}
}
