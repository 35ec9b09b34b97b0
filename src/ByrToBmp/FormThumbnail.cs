/*
 * Shows a folder's images as 160×120 thumbnails in a list view and lets the user open one or pass
 * files to FormProgress for conversion. Loading, a radio-button change and a folder change all go
 * through one of three fill methods, which clear the list view and its image list and rebuild them
 * together so that an item's position equals its image index. byr and ifz files give one item per
 * camera, decoded through FiltLibIF; bmp, jpg and tif files give one item per file. The chosen
 * format is stored as a number from 1 to 5 in an ini file beside the executable, read on load and
 * written on close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
namespace ByrToBmp
{
	/// <summary>
	/// FormThumbnail の概要の説明です。
	/// </summary>
	public class FormThumbnail : System.Windows.Forms.Form
	{
		/// <summary>
		/// Key and section under which getCheckedDispImg's number is stored in byrtobmp.ini.
		/// </summary>
		private const string keyName = "DISPIMG";
		private const string sectionName = "THUMBNAIL";
		/// <summary>
		/// Mode values passed to the FormProgress constructor; btnConvertFile sends the second one
		/// when byr or ifz items are chosen.
		/// </summary>
		const int makeImgFlagON = 1;
		const int makeImgFlagIfzThumbnail = 2;	//IFZファイル読み込みでサムネイル用

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listByrImgView;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.Button OKbtn;
		private System.Windows.Forms.GroupBox dispImgGroupBox;
		private System.Windows.Forms.RadioButton jpgFileRBtn;
		private System.Windows.Forms.RadioButton bmpFileRBtn;
		private System.Windows.Forms.RadioButton byrFileRBtn;

		private System.Windows.Forms.FolderBrowserDialog folderBrowserDlg;

		/// <summary>
		/// Folder that every fill method and btnConvertAll scan; btnChangePath replaces it.
		/// </summary>
		private string dispImageDir;
		/// <summary>
		/// When this equals "bfz", the fill methods enable the convert buttons only while ifz is
		/// chosen, byr and ifz files are filtered by FiltLibIF.CheckCaptures, and clicks select
		/// whole ifz groups.
		/// </summary>
		private string saveFormat;
		private int saveRatio;
		private int dispLanguage;
		private System.Windows.Forms.RadioButton ifzFileRBtn;
		private System.Windows.Forms.Button btnConvertAll;
		private System.Windows.Forms.Button btnConvertFile;
		private MultiLanguage lang;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.RadioButton tifFileRBtn;
		/// <summary>
		/// True only during FormThumbnail_Load, so that the CheckedChanged handlers skip their
		/// rebuild while setCheckedDispImg sets the saved button.
		/// </summary>
		private bool loadFlag;
		private System.Windows.Forms.Button btnChangePath;

		public FormThumbnail(string dispDir, string imgFormat,int ratio,int language)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// ディスプレイ格納場所、出力フォーマットを代入
			this.dispImageDir = dispDir;
			this.saveFormat = imgFormat;
			this.saveRatio = ratio;
			this.dispLanguage = language;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.listByrImgView = new System.Windows.Forms.ListView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.OKbtn = new System.Windows.Forms.Button();
			this.dispImgGroupBox = new System.Windows.Forms.GroupBox();
			this.tifFileRBtn = new System.Windows.Forms.RadioButton();
			this.ifzFileRBtn = new System.Windows.Forms.RadioButton();
			this.jpgFileRBtn = new System.Windows.Forms.RadioButton();
			this.bmpFileRBtn = new System.Windows.Forms.RadioButton();
			this.byrFileRBtn = new System.Windows.Forms.RadioButton();
			this.btnConvertAll = new System.Windows.Forms.Button();
			this.btnConvertFile = new System.Windows.Forms.Button();
			this.btnChangePath = new System.Windows.Forms.Button();
			this.folderBrowserDlg = new System.Windows.Forms.FolderBrowserDialog();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.dispImgGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// listByrImgView
			// 
			this.listByrImgView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listByrImgView.BackColor = System.Drawing.SystemColors.Control;
			this.listByrImgView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.listByrImgView.LargeImageList = this.imageList;
			this.listByrImgView.Location = new System.Drawing.Point(0, 70);
			this.listByrImgView.Name = "listByrImgView";
			this.listByrImgView.Size = new System.Drawing.Size(637, 492);
			this.listByrImgView.TabIndex = 0;
			this.listByrImgView.UseCompatibleStateImageBehavior = false;
			this.listByrImgView.DoubleClick += new System.EventHandler(this.listByrImgView_DoubleClick);
			this.listByrImgView.Click += new System.EventHandler(this.listByrImgView_Click);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList.ImageSize = new System.Drawing.Size(160, 120);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// OKbtn
			// 
			this.OKbtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.OKbtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKbtn.Location = new System.Drawing.Point(281, 564);
			this.OKbtn.Name = "OKbtn";
			this.OKbtn.Size = new System.Drawing.Size(75, 23);
			this.OKbtn.TabIndex = 2;
			this.OKbtn.Text = "OK";
			// 
			// dispImgGroupBox
			// 
			this.dispImgGroupBox.Controls.Add(this.tifFileRBtn);
			this.dispImgGroupBox.Controls.Add(this.ifzFileRBtn);
			this.dispImgGroupBox.Controls.Add(this.jpgFileRBtn);
			this.dispImgGroupBox.Controls.Add(this.bmpFileRBtn);
			this.dispImgGroupBox.Controls.Add(this.byrFileRBtn);
			this.dispImgGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.dispImgGroupBox.Location = new System.Drawing.Point(0, 31);
			this.dispImgGroupBox.Name = "dispImgGroupBox";
			this.dispImgGroupBox.Size = new System.Drawing.Size(320, 36);
			this.dispImgGroupBox.TabIndex = 3;
			this.dispImgGroupBox.TabStop = false;
			// 
			// tifFileRBtn
			// 
			this.tifFileRBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.tifFileRBtn.Location = new System.Drawing.Point(260, 8);
			this.tifFileRBtn.Name = "tifFileRBtn";
			this.tifFileRBtn.Size = new System.Drawing.Size(45, 24);
			this.tifFileRBtn.TabIndex = 8;
			this.tifFileRBtn.Text = "tiff";
			this.tifFileRBtn.CheckedChanged += new System.EventHandler(this.tifFileRBtn_CheckedChanged);
			// 
			// ifzFileRBtn
			// 
			this.ifzFileRBtn.Cursor = System.Windows.Forms.Cursors.Default;
			this.ifzFileRBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ifzFileRBtn.Location = new System.Drawing.Point(80, 8);
			this.ifzFileRBtn.Name = "ifzFileRBtn";
			this.ifzFileRBtn.Size = new System.Drawing.Size(45, 24);
			this.ifzFileRBtn.TabIndex = 3;
			this.ifzFileRBtn.Text = "ifz";
			this.ifzFileRBtn.CheckedChanged += new System.EventHandler(this.ifzFileRBtn_CheckedChanged);
			// 
			// jpgFileRBtn
			// 
			this.jpgFileRBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.jpgFileRBtn.Location = new System.Drawing.Point(200, 8);
			this.jpgFileRBtn.Name = "jpgFileRBtn";
			this.jpgFileRBtn.Size = new System.Drawing.Size(45, 24);
			this.jpgFileRBtn.TabIndex = 2;
			this.jpgFileRBtn.Text = "jpeg";
			this.jpgFileRBtn.CheckedChanged += new System.EventHandler(this.jpgFileRBtn_CheckedChanged);
			// 
			// bmpFileRBtn
			// 
			this.bmpFileRBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bmpFileRBtn.Location = new System.Drawing.Point(140, 8);
			this.bmpFileRBtn.Name = "bmpFileRBtn";
			this.bmpFileRBtn.Size = new System.Drawing.Size(45, 24);
			this.bmpFileRBtn.TabIndex = 1;
			this.bmpFileRBtn.Text = "bmp";
			this.bmpFileRBtn.CheckedChanged += new System.EventHandler(this.bmpFileRBtn_CheckedChanged);
			// 
			// byrFileRBtn
			// 
			this.byrFileRBtn.Checked = true;
			this.byrFileRBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.byrFileRBtn.Location = new System.Drawing.Point(20, 8);
			this.byrFileRBtn.Name = "byrFileRBtn";
			this.byrFileRBtn.Size = new System.Drawing.Size(45, 24);
			this.byrFileRBtn.TabIndex = 0;
			this.byrFileRBtn.TabStop = true;
			this.byrFileRBtn.Text = "byr";
			this.byrFileRBtn.CheckedChanged += new System.EventHandler(this.byrFileRBtn_CheckedChanged);
			// 
			// btnConvertAll
			// 
			this.btnConvertAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnConvertAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnConvertAll.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnConvertAll.Location = new System.Drawing.Point(351, 38);
			this.btnConvertAll.Name = "btnConvertAll";
			this.btnConvertAll.Size = new System.Drawing.Size(140, 24);
			this.btnConvertAll.TabIndex = 4;
			this.btnConvertAll.Text = "全ファイル変換";
			this.btnConvertAll.Click += new System.EventHandler(this.btnConvertAll_Click);
			// 
			// btnConvertFile
			// 
			this.btnConvertFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnConvertFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnConvertFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnConvertFile.Location = new System.Drawing.Point(497, 38);
			this.btnConvertFile.Name = "btnConvertFile";
			this.btnConvertFile.Size = new System.Drawing.Size(140, 24);
			this.btnConvertFile.TabIndex = 5;
			this.btnConvertFile.Text = "指定ファイル変換";
			this.btnConvertFile.Click += new System.EventHandler(this.btnConvertFile_Click);
			// 
			// btnChangePath
			// 
			this.btnChangePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChangePath.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnChangePath.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnChangePath.Location = new System.Drawing.Point(497, 4);
			this.btnChangePath.Name = "btnChangePath";
			this.btnChangePath.Size = new System.Drawing.Size(140, 24);
			this.btnChangePath.TabIndex = 6;
			this.btnChangePath.Text = "パス変更";
			this.btnChangePath.Click += new System.EventHandler(this.btnChangePath_Click);
			// 
			// folderBrowserDlg
			// 
			this.folderBrowserDlg.ShowNewFolderButton = false;
			// 
			// txtPath
			// 
			this.txtPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtPath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.txtPath.BackColor = System.Drawing.SystemColors.Window;
			this.txtPath.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txtPath.Location = new System.Drawing.Point(8, 6);
			this.txtPath.Name = "txtPath";
			this.txtPath.ReadOnly = true;
			this.txtPath.Size = new System.Drawing.Size(483, 20);
			this.txtPath.TabIndex = 7;
			// 
			// FormThumbnail
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(637, 589);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.dispImgGroupBox);
			this.Controls.Add(this.btnChangePath);
			this.Controls.Add(this.btnConvertFile);
			this.Controls.Add(this.btnConvertAll);
			this.Controls.Add(this.OKbtn);
			this.Controls.Add(this.listByrImgView);
			this.MinimumSize = new System.Drawing.Size(626, 135);
			this.Name = "FormThumbnail";
			this.ShowInTaskbar = false;
			this.Text = "サムネイル表示";
			this.Load += new System.EventHandler(this.FormThumbnail_Load);
			this.Closed += new System.EventHandler(this.FormThumbnail_Closed);
			this.dispImgGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Fits the image inside w×h with its aspect ratio kept, centred on white. Example: a
		/// 100×400 image in 160×120 gives scale factors 1.6 and 0.3; the smaller one, 0.3, yields a
		/// 30×120 picture drawn at x=65, y=0. The caller disposes the source, and the returned
		/// bitmap is handed to imageList.
		/// </summary>
		private System.Drawing.Image createThumbnail(System.Drawing.Image image, int w,int h)
		{
			Bitmap shrinkImg = new Bitmap(w,h);
			Graphics g = Graphics.FromImage(shrinkImg) ;
			g.FillRectangle(Brushes.White, 0, 0, w, h) ;
			float scalew = (float)w / image.Width;
			float scaleh = (float)h / image.Height;
			float scalemin = Math.Min(scalew,scaleh);
			scalew = image.Width * scalemin;
			scaleh = image.Height * scalemin;
			g.DrawImage(image, (w - scalew)/2, (h - scaleh)/2, scalew, scaleh) ;
			g.Dispose() ;

			return shrinkImg;

		}

		private void FormThumbnail_Load(object sender, System.EventArgs e)
		{
			// Must be set before setCheckedDispImg, which raises CheckedChanged; otherwise the
			// handler would fill the list and the switch below would fill it again.
			loadFlag = true;
			Cursor cur  = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			txtPath.Text = dispImageDir;

			//ディスプレイ言語ファイル読み込み処理
			this.lang = new MultiLanguage("IfzToBitmap", (LanguageMode)this.dispLanguage);
			this.UpdateText();

			setCheckedDispImg();			// 表示するファイル形式のラジオボタンを設定
			listByrImgView.SuspendLayout();

			switch(getCheckedDispImg())
			{
				case 1:							// byrファイルのサムネイル表示
					dispByrThumbnail();
					break;
				case 2:							// bmpファイルのサムネイル表示
					dispImgThumbnail("*.bmp");
					break;
				case 3:							// jpgファイルのサムネイル表示
					dispImgThumbnail("*.jpg");
					break;
				case 4:							// ifzファイルのサムネイル表示
					dispIfzThumbnail();
					break;
				case 5:							// tiffファイルのサムネイル表示
					dispImgThumbnail("*.tif");
					break;
			}

			listByrImgView.ResumeLayout();
			Cursor.Current = cur;
			loadFlag = false;
		}

		/// <summary>
		/// Decodes the double-clicked item's images and shows them modally in FormDisp, opening at
		/// that item's image.
		/// </summary>
		private void listByrImgView_DoubleClick(object sender, System.EventArgs e)
		{
			int		camno;
			System.Drawing.Bitmap[] miniDispBmp;
			FormDisp dispWin;
			FiltLibIF.BayerMaster ByrInfo = new FiltLibIF.BayerMaster();	//Bayerデータ情報管理構造体
			try
			{
				string byrFileName;
				int ImgNumber;
				if(byrFileRBtn.Checked)
				{
					// Tags look like "<path without extension>_n/count.byr". Removing the last 8
					// characters and adding ".byr" restores the file name, and the character 7
					// from the end is n. Example: "C:\d\a_2/3.byr" gives "C:\d\a.byr" and
					// ImgNumber 1. This arithmetic holds only for one-digit n and count.
					byrFileName = listByrImgView.SelectedItems[0].Tag.ToString().Remove(listByrImgView.SelectedItems[0].Tag.ToString().Length-8)+".byr";
					ImgNumber =	Convert.ToInt32(listByrImgView.SelectedItems[0].Tag.ToString().Substring(listByrImgView.SelectedItems[0].Tag.ToString().Length-7,1))-1;
					// Bayerデータ読み込み
					FiltLibIF.MakeByrData(byrFileName,ref ByrInfo);

					// One bitmap per camera, all passed to FormDisp so it can switch between them.
					miniDispBmp = new Bitmap[ByrInfo.camno];			// 配列の設定
					for(camno=0;camno<ByrInfo.camno;camno++)
					{
						FiltLibIF.ByrtoBmp(ByrInfo,out miniDispBmp[camno],camno);	// Bayerから復元した画像データを設定
					}
				}
				else if(ifzFileRBtn.Checked)
				{
					byrFileName = listByrImgView.SelectedItems[0].Tag.ToString().Remove(listByrImgView.SelectedItems[0].Tag.ToString().Length-8)+".ifz";
					ImgNumber =	Convert.ToInt32(listByrImgView.SelectedItems[0].Tag.ToString().Substring(listByrImgView.SelectedItems[0].Tag.ToString().Length-7,1))-1;
					// Bayerデータ読み込み
					FiltLibIF.MakeByrData(byrFileName,ref ByrInfo);

					miniDispBmp = new Bitmap[ByrInfo.camno];			// 配列の設定
					for(camno=0;camno<ByrInfo.camno;camno++)
					{
						FiltLibIF.ByrtoBmp(ByrInfo,out miniDispBmp[camno],camno);	// Bayerから復元した画像データを設定
					}
				}
				else
				{
					// For bmp, jpg and tif items the tag is the full file path, and only one image
					// is shown.
					byrFileName = listByrImgView.SelectedItems[0].Tag.ToString();
					ImgNumber = 0;
					miniDispBmp = new Bitmap[1];			// 配列の設定
					FileStream fs = new FileStream(byrFileName,FileMode.Open,FileAccess.Read);
					try{
						using(System.Drawing.Image image = System.Drawing.Image.FromStream(fs))
						{
							// The copy is made inside the using block so the bitmap stays usable
							// after the stream and the source image are closed.
							miniDispBmp[0] = new Bitmap(image);	// Bitmap画像を設定
						}
					}
					catch
					{
						MessageBox.Show(lang.GetText("ErrMsg_Memory1") + "\n" + lang.GetText("ErrMsg_Memory2"));
						return;
					}
					finally
					{
						fs.Close();
					}
					// ByrArray stays null on this path, so the camera and capture numbers below
					// are skipped.
					ByrInfo.camno = 1;
				}

				dispWin = new FormDisp(ByrInfo.camno,byrFileName,saveFormat,dispLanguage,ImgNumber,saveRatio);
				dispWin.FileName = byrFileName;
				dispWin.DispBmpSet(miniDispBmp);	// 復元した画像データをセット
				if(ByrInfo.ByrArray != null)
				{
					// The viewer names the images of a bfz capture folder by these numbers.
					int[] cameraNo = new int[ByrInfo.camno];
					int[] captureNo = new int[ByrInfo.camno];
					for(camno=0;camno<ByrInfo.camno;camno++)
					{
						cameraNo[camno] = ByrInfo.ByrArray[camno].camerano;
						captureNo[camno] = ByrInfo.ByrArray[camno].captureno;
					}
					dispWin.CameraNoSet(cameraNo);
					dispWin.CaptureNoSet(captureNo);
				}
				dispWin.DispBmp(ImgNumber);
				dispWin.Activate();
				dispWin.ShowInTaskbar = false;
				// Blocks until the viewer closes; the cleanup after the try runs afterwards.
				dispWin.ShowDialog();
			}
			catch
			{
				// Also reached when nothing is selected, because SelectedItems[0] then throws.
				MessageBox.Show(lang.GetText("ErrMsg_ImageOpen"));
			}
			// 変数解放
			ByrInfo.ByrArray = null;
			// Drops the Bayer data reference and forces a collection so the decoded data does not
			// stay in memory between double-clicks.
			GC.Collect();
		}

		// byrファイルのサムネイル表示
		private void dispByrThumbnail()
		{
			if (saveFormat == "bfz")
			{
				btnConvertAll.Enabled = ifzFileRBtn.Checked;
				btnConvertFile.Enabled = ifzFileRBtn.Checked;
			}
			listByrImgView.Items.Clear();		// リスト初期化
			imageList.Images.Clear();			// イメージ初期化
			try
			{
				// Each byr file becomes one list item per camera it holds.
				string[] fileAry = Directory.GetFiles(dispImageDir,"*.byr");

				//最大ライン数を求める
				int cntLine=0;
				for(int i = 0; i < fileAry.Length;i++)
				{
					// Outside bfz mode every byr file is listed; in bfz mode only files that
					// CheckCaptures accepts.
					if (saveFormat != "bfz" || FiltLibIF.CheckCaptures(fileAry[i]))
					{
						//Bayerデータ情報管理構造体
						Bitmap imgbuf = null;
						FiltLibIF.BayerMaster ByrInfo = new FiltLibIF.BayerMaster();	//Bayerデータ情報管理構造体
						FiltLibIF.MakeByrData(fileAry[i],ref ByrInfo);
						int tmpCamno=ByrInfo.camno;
						// Only the camera count is kept; the full data is released before each
						// camera is decoded separately below.
						ByrInfo.ByrArray = null;
						GC.Collect();

						//ファイル情報取得
						FiltLibIF.GetImageFileInfo(fileAry[i]);

						string listName="";
						string tagName="";

						// Bayerデータ復元
						for(int j=0;j<tmpCamno;j++)
						{
							// Decodes camera j of the file; the two -1 arguments are passed
							// unchanged on every call.
							FiltLibIF.ImageFiletoBitmap(fileAry[i],out imgbuf,j,-1,-1);
							listName = Path.GetFileName(fileAry[i]) + "_" + (j+1) + "/" + tmpCamno;
							// Example: camera 1 of 2 in "C:\d\a.byr" gives the text "a.byr_1/2"
							// and the tag "C:\d\a_1/2.byr", which listByrImgView_DoubleClick takes
							// apart again.
							tagName = fileAry[i].Remove(fileAry[i].Length-4)+"_"+(j+1) + "/" + tmpCamno +".byr";
							// A camera that yields no bitmap is skipped without advancing cntLine,
							// so cntLine stays both the next item position and the next image
							// index.
							if(imgbuf != null)
							{
								//サイズ設定のサムネイル作成
								imageList.Images.Add(createThumbnail(imgbuf,160,120));
								listByrImgView.Items.Add(listName,cntLine);
								listByrImgView.Items[cntLine].Tag = tagName;
								listByrImgView.Items[cntLine].ImageIndex = cntLine;
								imgbuf.Dispose();
								cntLine++;
							}
						}
					}
				}
			}
			catch
			{
				// One failure stops the whole scan; items added before it stay listed.
				MessageBox.Show(lang.GetText("ErrMsg_ImageOpen"));
			}
		}

		// ifzファイルのサムネイル表示
		private void dispIfzThumbnail()
		{
			// Same steps as dispByrThumbnail, but for ifz files, with tags ending in ".ifz".
			if (saveFormat == "bfz")
			{
				btnConvertAll.Enabled = ifzFileRBtn.Checked;
				btnConvertFile.Enabled = ifzFileRBtn.Checked;
			}
			listByrImgView.Items.Clear();		// リスト初期化
			imageList.Images.Clear();			// イメージ初期化

			Bitmap imgbuf=null;
			try
			{
				string[] fileAry = Directory.GetFiles(dispImageDir,"*.ifz");

				//最大ライン数を求める
				int cntLine=0;

				for(int i = 0; i < fileAry.Length;i++)
				{
					if (saveFormat != "bfz" || FiltLibIF.CheckCaptures(fileAry[i]))
					{
						// 変数初期化
						imgbuf = null;
					
						//Bayerデータ情報管理構造体
						FiltLibIF.BayerMaster ByrInfo = new FiltLibIF.BayerMaster();

						// Bayerデータ構造体の設定
						FiltLibIF.MakeByrData(fileAry[i],ref ByrInfo);

						int tmpCamno=ByrInfo.camno;
						ByrInfo.ByrArray = null;
						GC.Collect();

						//IFZ情報クリア
						FiltLibIF.GetImageFileInfo(fileAry[i]);

						string listName="";
						string tagName="";
						for(int j=0;j<tmpCamno;j++)
						{
							FiltLibIF.ImageFiletoBitmap(fileAry[i],out imgbuf,j,-1,-1);
							listName = Path.GetFileName(fileAry[i]) + "_" + (j+1) + "/" + tmpCamno;
							tagName = fileAry[i].Remove(fileAry[i].Length-4)+"_"+(j+1) + "/" + tmpCamno + ".ifz";
							if(imgbuf != null)
							{
								//サイズ設定のサムネイル作成
								imageList.Images.Add(createThumbnail(imgbuf,160,120));
								listByrImgView.Items.Add(listName,cntLine);
								listByrImgView.Items[cntLine].Tag = tagName;
								listByrImgView.Items[cntLine].ImageIndex = cntLine;
								imgbuf.Dispose();
								cntLine++;
							}
						}
					}
				}
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_ImageOpen"));
			}
			// Releases the last decoded bitmap reference once every file has been scanned.
			imgbuf = null;
			GC.Collect();
		}

		// bmpファイル、jpgファイルのサムネイル表示
		private void dispImgThumbnail(string dispImgExt)
		{
			if (saveFormat == "bfz")
			{
				btnConvertAll.Enabled = ifzFileRBtn.Checked;
				btnConvertFile.Enabled = ifzFileRBtn.Checked;
			}
			listByrImgView.Items.Clear();		// リスト初期化
			imageList.Images.Clear();			// イメージ初期化
			try
			{
				// One item per file, with the file's full path as its tag.
				string[] fileAry = Directory.GetFiles(dispImageDir,dispImgExt);

				for(int i = 0; i < fileAry.Length;i++)
				{
					//サイズ設定のサムネイル作成
					Bitmap imgbuf;
					try{
						imgbuf = new Bitmap(fileAry[i]);
					}
					catch{
						// Files that Bitmap cannot open are left out of the list.
						continue;
					}
					Image img = createThumbnail(imgbuf,160,120);

					imageList.Images.Add(img);
					// The index i passed here can run ahead of the image list once a file is
					// skipped; the next two lines set the tag and ImageIndex by the item's real
					// position instead.
					listByrImgView.Items.Add(Path.GetFileName(fileAry[i]),i);
					listByrImgView.Items[listByrImgView.Items.Count-1].Tag = fileAry[i];
					listByrImgView.Items[listByrImgView.Items.Count-1].ImageIndex = listByrImgView.Items.Count-1;
					imgbuf.Dispose();
				}
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_ImageOpen"));
			}
		}

		// ラジオボタンが選択されていた時の処理
		private void byrFileRBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			// Skips events raised while FormThumbnail_Load sets the saved button.
			if(loadFlag == true)
				return;

			// CheckedChanged fires on the button losing the check as well; only the button gaining
			// it rebuilds, so each switch rebuilds once.
			if(byrFileRBtn.Checked)			// Checkedが有効ならば
			{
				Cursor cur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				listByrImgView.SuspendLayout();
				dispByrThumbnail();
				listByrImgView.ResumeLayout();
				Cursor.Current = cur;

			}
		}
		private void bmpFileRBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if(loadFlag == true)
				return;

			if(bmpFileRBtn.Checked)			// Checkedが有効ならば
			{
				Cursor cur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				listByrImgView.SuspendLayout();
				dispImgThumbnail("*.bmp");		// bmpファイルの変換して表示する
				listByrImgView.ResumeLayout();
				Cursor.Current = cur;
			}
		}
		private void jpgFileRBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if(loadFlag == true)
				return;

			if(jpgFileRBtn.Checked)			// Checkedが有効ならば
			{
				Cursor cur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				listByrImgView.SuspendLayout();
				dispImgThumbnail("*.jpg");		// jpgファイルの変換して表示する
				listByrImgView.ResumeLayout();
				Cursor.Current = cur;
			}
		}
		private void ifzFileRBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if(loadFlag == true)
				return;

			if(ifzFileRBtn.Checked)			// Checkedが有効ならば
			{
				Cursor cur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				listByrImgView.SuspendLayout();
				dispIfzThumbnail();
				listByrImgView.ResumeLayout();
				Cursor.Current = cur;
			}
		}

		private void tifFileRBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if(loadFlag == true)
				return;

			if(tifFileRBtn.Checked)			// Checkedが有効ならば
			{
				Cursor cur = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				listByrImgView.SuspendLayout();
				dispImgThumbnail("*.tif");		// tiffファイルの変換して表示する
				listByrImgView.ResumeLayout();
				Cursor.Current = cur;
			}
		}

		private void FormThumbnail_Closed(object sender, System.EventArgs e)
		{
			// ini操作クラス宣言
			ProfileMgr iniMgr = new ProfileMgr();
			// ini書き込み
			string inipath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath)+"\\\\byrtobmp.ini";
			// Saves the chosen format as a number from 1 to 5; setCheckedDispImg reads it back
			// when the form next loads.
			iniMgr.WritePrivateProfileString(sectionName,keyName,getCheckedDispImg().ToString(),inipath);	//lpString
		}

		private void setCheckedDispImg()
		{
			int		disp_img;			// サムネイル表示
			// ini操作クラス宣言
			ProfileMgr iniMgr = new ProfileMgr();
			// ini読み込み
			string inipath	=	System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath)+"\\\\byrtobmp.ini";
			// Defaults to 1 (byr) when the key is missing; any value outside 1 to 5 leaves the
			// designer default, byr, checked.
			disp_img		= iniMgr.GetPrivateProfileInt(sectionName,keyName,1,inipath);	//lpString
			switch(disp_img)
			{
				case 1:
					this.byrFileRBtn.Checked = true;
					break;
				case 2:
					this.bmpFileRBtn.Checked = true;
					break;
				case 3:
					this.jpgFileRBtn.Checked = true;
					break;
				case 4:
					this.ifzFileRBtn.Checked = true;
					break;
				case 5:
					this.tifFileRBtn.Checked = true;
					break;
			}
		}

		private int getCheckedDispImg()
		{
			// Later checks would override earlier ones, but the buttons share one group box, so
			// only one of them is checked at a time.
			int rbtnState = 0;		// 0...FORMへ戻る 1...表示ファイルはbyrファイル 2...表示ファイルはbmpファイル 3...表示ファイルはjpgファイル 4...表示ファイルはifzファイル 5...表示ファイルはtiffファイル
			if(byrFileRBtn.Checked)			// 表示するファイルがbyrファイルならば
				rbtnState = 1;

			if(bmpFileRBtn.Checked)			// 表示するファイルがbmpファイルならば
				rbtnState = 2;

			if(jpgFileRBtn.Checked)			// 表示するファイルがjpgファイルならば
				rbtnState = 3;

			if(ifzFileRBtn.Checked)			// 表示するファイルがifzファイルならば
				rbtnState = 4;

			if(tifFileRBtn.Checked)			// 表示するファイルがtiffファイルならば
				rbtnState = 5;

			return rbtnState;
		}

		/// <summary>
		/// 端末言語情報に応じてUI文字列の言語修正を行います
		/// </summary>
		private void UpdateText()
		{
			//FORM
			this.Text = this.lang.GetText("thumbnail");
			this.btnConvertAll.Text = this.lang.GetText("convertAll");
			this.btnConvertFile.Text = this.lang.GetText("convertFile");
			this.btnChangePath.Text = this.lang.GetText("changePath");
		}

		//全ファイル変換
		private void btnConvertAll_Click(object sender, System.EventArgs e)
		{
			// Runs only when the list has items, but then re-reads the folder by extension, so
			// FormProgress also gets files that produced no thumbnail.
			if (this.listByrImgView.Items.Count > 0)
			{
				string extention = "*.bmp";

				DirectoryInfo d = new DirectoryInfo(this.dispImageDir);
				if (this.byrFileRBtn.Checked) { extention = "*.byr"; }
				if (this.bmpFileRBtn.Checked) { extention = "*.bmp"; }
				if (this.jpgFileRBtn.Checked) { extention = "*.jpg"; }
				if (this.ifzFileRBtn.Checked) { extention = "*.ifz"; }
				if (this.tifFileRBtn.Checked) { extention = "*.tif"; }

				//全ファイル配列
				FileInfo[] fileAry = d.GetFiles(extention);

				FormProgress fp = new FormProgress(this.dispLanguage, makeImgFlagON);

				fp.SetChangeFile(fileAry);
				fp.ImgFormat = this.saveFormat;
				fp.ratio = this.saveRatio;

				//変換実行
				fp.ShowDialog();
				fp.Dispose();
				fp = null;
			}
		}

		//指定ファイル変換
		private void btnConvertFile_Click(object sender, System.EventArgs e)
		{
			if (this.listByrImgView.SelectedIndices.Count > 0)
			{
				//処理画面
				FormProgress fp=null;
				// The ifz thumbnail mode is used for both byr and ifz items.
				if (this.ifzFileRBtn.Checked || this.byrFileRBtn.Checked)
				{
					fp = new FormProgress(this.dispLanguage, makeImgFlagIfzThumbnail);
				}
				else
				{
					fp = new FormProgress(this.dispLanguage, makeImgFlagON);
				}

				//変換対象ファイル配列
				string[] tgtAry = new string[this.listByrImgView.SelectedIndices.Count];

				//対象ファイルを列挙
				string mtFileName = "";
				for(int i = 0;i < this.listByrImgView.SelectedIndices.Count;i ++)
				{
					// For byr and ifz items the text carries the "_n/count" suffix, so the path
					// built here is the file name followed by that suffix, not a bare file name.
					mtFileName = this.listByrImgView.Items[this.listByrImgView.SelectedIndices[i]].Text;
					//対象ファイル一覧に追加
					tgtAry[i] = this.dispImageDir + "\\" + mtFileName;
				}

				fp.SetChangeFile(tgtAry);
				fp.ImgFormat = this.saveFormat;
				fp.ratio = this.saveRatio;

				//変換実行
				fp.ShowDialog();
				fp.Dispose();
				fp = null;
			}
		}

		//表示パス変更
		private void btnChangePath_Click(object sender, System.EventArgs e)
		{
			// After the user picks a folder, the list is refilled for the current format, as in
			// FormThumbnail_Load, but without the wait cursor.
			DialogResult rResult =this.folderBrowserDlg.ShowDialog();
			if (rResult == DialogResult.OK)
			{
				this.dispImageDir = this.folderBrowserDlg.SelectedPath;
				this.txtPath.Text = this.dispImageDir;
				
				this.listByrImgView.SuspendLayout();

				switch(this.getCheckedDispImg())
				{
					//byrファイルのサムネイル表示
					case 1:
						this.dispByrThumbnail();
						break;
					//bmpファイルのサムネイル表示
					case 2:
						this.dispImgThumbnail("*.bmp");
						break;
					//jpgファイルのサムネイル表示
					case 3:
						this.dispImgThumbnail("*.jpg");
						break;
					//ifzファイルのサムネイル表示
					case 4:
						this.dispIfzThumbnail();
						break;
					//tiffファイルのサムネイル表示
					case 5:
						this.dispImgThumbnail("*.tif");
						break;
				}

				this.listByrImgView.ResumeLayout();
			}
		}

		//サムネイル選択
		private void listByrImgView_Click(object sender, System.EventArgs e)
		{
			//IFZ以外 制御処理をそのまま終了
			if (this.saveFormat != "bfz")
			{
				// Group selection applies only in bfz mode; every other format keeps the plain
				// selection.
				return;
			}

			#region IFZのキャプチャ回数表示
			//IFZは同一フレーム選択・解除
			int rCnt = 0;

			//選択されたIFZキャプチャ一覧
			string[] ifzName = new string[this.listByrImgView.SelectedItems.Count];

			// Collects the distinct ifz names among the selected items; ifzName is sized to the
			// selection count, and rCnt counts the distinct names found so far.
			for (int i = 0; i < this.listByrImgView.SelectedItems.Count; i ++)
			{
				// ListViewItem.ToString gives "ListViewItem: {text}", so tgtPos is always above 0
				// when "ifz" occurs. Example: "ListViewItem: {A.ifz_2/3}" lowercases and cuts to
				// "listviewitem: {a.ifz".
				string oMsg = this.listByrImgView.SelectedItems[i].ToString().ToLower();
				int tgtPos = oMsg.IndexOf("ifz");

				if (tgtPos > 0)
				{
					//対象名称 xxxx.ifzが残る
					string tgtName = oMsg.Substring(0,tgtPos+3);
					bool flgExist = false;

					//存在チェック
					for (int j = 0; j < rCnt; j ++)
					{
						if (ifzName[j] == tgtName)
						{
							flgExist = true;
							break;
						}
					}

					//切り出してない場合は追加
					if (!flgExist)
					{
						ifzName[rCnt] = tgtName;
						rCnt ++;
					}
				}
			}

			//表示ファイル名
			for (int i = 0; i < this.listByrImgView.Items.Count;i ++)
			{
				// Selects every item whose cut name matches a collected name, so clicking one
				// camera of an ifz file selects all its cameras. An item without "ifz" cuts to
				// "li", which never matches.
				string oMsg = this.listByrImgView.Items[i].ToString().ToLower();
				int tgtPos = oMsg.IndexOf("ifz");
				//対象名称 xxxx.ifzが残る
				string tgtName = oMsg.Substring(0,tgtPos+3);
				
				//存在チェック
				for (int j = 0; j < rCnt; j ++)
				{
					if (ifzName[j] == tgtName)
					{
						this.listByrImgView.Items[i].Selected = true;
						break;
					}
				}
			}
			#endregion
		}
	}
}
