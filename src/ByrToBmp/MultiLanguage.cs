/*
 * Loads a table of ident=message lines from a UTF-16 file beside the executable, named from a
 * header and a language code. For example, header IfzToBitmap and English give
 * IfzToBitmap_eng.msg. GetText looks up an ident in that table and falls back to a placeholder
 * when the ident is not found.
 */
using System;
using System.IO;
using System.Text;

namespace ByrToBmp
{
	/// <summary>
	/// FormDisp casts an int setting to this enum, so the numeric values matter.
	/// </summary>
	public enum LanguageMode
	{
		None = 0,
		Japanese = 1,
		English = 2,
		ChineseSimple = 3,
		ChineseComplex = 4,
	}

	internal class MultiLanguage
	{
		/// <summary>
		/// Fixed capacity of both lists.
		/// </summary>
		private const int MAX_MESSAGE = 1000;		// MAXメッセージ数

		/// <summary>
		/// Returned by GetText for any ident that is not loaded.
		/// </summary>
		private const string NONE_TEXT = "XXXX";	// データなし	

		private string		m_FileHeader;			// ファイル名先頭
		private LanguageMode m_Mode;				// 使用言語

		private string[] m_ListIdent;				// IDリスト
		private string[] m_ListMessage;				// IDリストに対応するメッセージ
		private int m_Count;						// リスト数

		/// <summary>
		/// 現在の使用言語を返す
		/// </summary>
		public LanguageMode Mode
		{
			get
			{
				return m_Mode;
			}
		}

		/// <summary>
		/// モード暗号変換
		/// </summary>
		private string GetModeIndex
		{
			get
			{
				string code;

				switch (m_Mode)
				{
					case LanguageMode.Japanese:
						code = "jpn";
						break;

					case LanguageMode.English:
						code = "eng";
						break;

					case LanguageMode.ChineseSimple:
						code = "chs";
						break;

					case LanguageMode.ChineseComplex:
						code = "cht";
						break;

					default:
						code = "";
						break;
				}

				return code;
			}
		}

		/// <summary>
		/// 使用言語未選択で初期化
		/// </summary>
		/// <param name="fileHeader"></param>
		public MultiLanguage(string fileHeader)
		{
			this.m_FileHeader = fileHeader;
			this.m_Mode = LanguageMode.None;

			this.m_ListIdent = new string[MAX_MESSAGE];
			this.m_ListMessage = new string[MAX_MESSAGE];
			this.m_Count = 0;
		}

		/// <summary>
		/// 使用言語を指定して初期化
		/// </summary>
		/// <param name="fileHeader"></param>
		/// <param name="mode"></param>
		public MultiLanguage(string fileHeader, LanguageMode mode)
		{
			this.m_FileHeader = fileHeader;
			this.m_Mode = mode;

			this.m_ListIdent = new string[MAX_MESSAGE];
			this.m_ListMessage = new string[MAX_MESSAGE];
			this.m_Count = 0;
			this.UpdateMessageList();
		}

		/// <summary>
		/// 使用言語変更
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public bool ChangeMode(LanguageMode mode)
		{
			if (m_Mode != mode)
			{
				m_Mode = mode;
				this.UpdateMessageList();
			}

			return true;
		}

		/// <summary>
		/// 対応テキスト文字取得
		/// </summary>
		/// <param name="ident"></param>
		/// <returns></returns>
		public string GetText(string ident)
		{
			string str = MultiLanguage.NONE_TEXT;

			for (int i = 0; i < this.m_Count; i++)
			{
				if (this.m_ListIdent[i].CompareTo(ident) == 0)
				{
					str = this.m_ListMessage[i];
					break;
				}
			}

			return str;
		}

		/// <summary>
		/// 言語リスト更新
		/// </summary>
		/// <returns></returns>
		private bool UpdateMessageList()
		{
			string fileName;
			StreamReader streamReader;
			string buffer;
			int dataSep;

			if (this.m_Mode == LanguageMode.None)
			{
				return false;
			}

			fileName = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\" + 
                this.m_FileHeader + "_" + this.GetModeIndex + ".msg";

			if (!File.Exists(fileName))
			{
				return false;
			}

			this.m_Count = 0;
			streamReader = new StreamReader(fileName, Encoding.Unicode);

			while (!streamReader.EndOfStream)
			{
				buffer = streamReader.ReadLine();
				// Splits at the first '=', so a=b=c gives ident a and message b=c. Lines with no
				// '=', or with '=' first, are skipped.
				dataSep = buffer.IndexOf("=");

				if (dataSep > 0)
				{
					this.m_ListIdent[this.m_Count] = buffer.Substring(0, dataSep);
					this.m_ListMessage[this.m_Count] = buffer.Substring(dataSep + 1, buffer.Length - dataSep - 1);
					this.m_Count++;
				}
			}

			streamReader.Close();

			return true;
		}
	}
}
