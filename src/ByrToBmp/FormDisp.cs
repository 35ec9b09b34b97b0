/*
 * Shows a set of bitmaps one at a time, lets the user step through them, and saves either the
 * shown image or every image to disk. The caller builds the form with an image count, a path, a
 * save format, a language, a start index and a ratio, then hands over the bitmaps through
 * DispBmpSet and the per-image numbers through CameraNoSet and CaptureNoSet. FormDisp_Load creates
 * the text table that every message and caption lookup uses. The index imgDispNo is shared by
 * navigation, display and both save handlers. Opening another file replaces the images, numbers
 * and count together, and frees the previous bitmaps.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;

namespace ByrToBmp
{
	public class FormDisp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button chgImgBackbtn;
		private System.Windows.Forms.Button chgImgNextbtn;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// Number of images in dispBmp; the Next button stops at imgNum - 1.
		/// </summary>
		private int imgNum;				//画像数
		/// <summary>
		/// Index of the shown image into dispBmp, camerano and captureno; it is kept within 0 to
		/// imgNum - 1 by the button enabling.
		/// </summary>
		private int imgDispNo;			//表示画像番号
		private string fileName;		//入力ファイル名
		/// <summary>
		/// Holds the input path at first and after a file change, but both save handlers overwrite
		/// it with the output file path.
		/// </summary>
		private string dispImageDir;
		private string saveFormat;		//保存ファイルのフォーマット
		private int dispLanguage;		//表示言語

		/// <summary>
		/// Created in FormDisp_Load, not in the constructor.
		/// </summary>
		private MultiLanguage lang;
		/// <summary>
		/// The array is a copy made by DispBmpSet, but its elements are the caller's Bitmap
		/// objects.
		/// </summary>
		private Bitmap[] dispBmp;
		/// <summary>
		/// Parallel to dispBmp; used only to build the bfz output names. It stays null after
		/// opening a file that is not .byr or .ifz.
		/// </summary>
		private int[] camerano;
		private int[] captureno;
		private System.Windows.Forms.Button btnSaveFile;
		private System.Windows.Forms.Button btnSaveAll;
		private System.Windows.Forms.Button btnChangePath;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.TextBox txtPath;
		/// <summary>
		/// Passed unchanged to FiltLibIF.savepicture on every save.
		/// </summary>
		private int saveRatio;
		private System.Windows.Forms.OpenFileDialog openImgFileDlg;

		public string FileName
		{
			set { fileName = value; }
		}

		/// <summary>
		/// For example, with dispImgNum 3 and dispImgNo 2, Next is disabled and Back is enabled;
		/// with dispImgNum 1, both are disabled.
		/// </summary>
		public FormDisp(int dispImgNum, string dispDir, string imgFormat, int language, int dispImgNo, int ratio)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			this.dispImageDir = dispDir;
			this.saveFormat = imgFormat;
			this.dispLanguage = language;
			this.saveRatio = ratio;

			this.imgNum = dispImgNum;
			this.imgDispNo = dispImgNo;

			if( imgNum < 2 || this.imgDispNo == imgNum-1 )
			{ 
				this.chgImgNextbtn.Enabled = false;
			}
			else
			{
				this.chgImgNextbtn.Enabled = true;
			}

			if( imgNum< 2 || this.imgDispNo == 0 )
			{ 
				this.chgImgBackbtn.Enabled = false;
			}
			else
			{
				this.chgImgBackbtn.Enabled = true;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chgImgBackbtn = new System.Windows.Forms.Button();
			this.chgImgNextbtn = new System.Windows.Forms.Button();
			this.btnSaveFile = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.btnSaveAll = new System.Windows.Forms.Button();
			this.btnChangePath = new System.Windows.Forms.Button();
			this.openImgFileDlg = new System.Windows.Forms.OpenFileDialog();
			this.txtPath = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.Location = new System.Drawing.Point(8, 70);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(640, 480);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("MS UI Gothic", 9.75F);
			this.label1.Location = new System.Drawing.Point(5, 44);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "No.0";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chgImgBackbtn
			// 
			this.chgImgBackbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chgImgBackbtn.Location = new System.Drawing.Point(53, 44);
			this.chgImgBackbtn.Name = "chgImgBackbtn";
			this.chgImgBackbtn.Size = new System.Drawing.Size(24, 23);
			this.chgImgBackbtn.TabIndex = 2;
			this.chgImgBackbtn.Text = "<";
			this.chgImgBackbtn.Click += new System.EventHandler(this.chgImgBackbtn_Click);
			// 
			// chgImgNextbtn
			// 
			this.chgImgNextbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chgImgNextbtn.Location = new System.Drawing.Point(77, 44);
			this.chgImgNextbtn.Name = "chgImgNextbtn";
			this.chgImgNextbtn.Size = new System.Drawing.Size(24, 23);
			this.chgImgNextbtn.TabIndex = 3;
			this.chgImgNextbtn.Text = ">";
			this.chgImgNextbtn.Click += new System.EventHandler(this.chgImgNextbtn_Click);
			// 
			// btnSaveFile
			// 
			this.btnSaveFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSaveFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSaveFile.Location = new System.Drawing.Point(508, 44);
			this.btnSaveFile.Name = "btnSaveFile";
			this.btnSaveFile.Size = new System.Drawing.Size(140, 23);
			this.btnSaveFile.TabIndex = 4;
			this.btnSaveFile.Text = "指定画像保存";
			this.btnSaveFile.Click += new System.EventHandler(this.btnSaveFile_Click);
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "BMP - Windows Bitmap(*.bmp)|*.bmp|JPG - JPEGファイル(*.jpg)|*.jpg|TIF - Tagged Im" + 
				"age File Format(*.tif)|*.tif";
			// 
			// btnSaveAll
			// 
			this.btnSaveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSaveAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSaveAll.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnSaveAll.Location = new System.Drawing.Point(362, 44);
			this.btnSaveAll.Name = "btnSaveAll";
			this.btnSaveAll.Size = new System.Drawing.Size(140, 23);
			this.btnSaveAll.TabIndex = 5;
			this.btnSaveAll.Text = "全画像保存";
			this.btnSaveAll.Click += new System.EventHandler(this.btnSaveAll_Click);
			// 
			// btnChangePath
			// 
			this.btnChangePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChangePath.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnChangePath.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnChangePath.Location = new System.Drawing.Point(508, 9);
			this.btnChangePath.Name = "btnChangePath";
			this.btnChangePath.Size = new System.Drawing.Size(140, 23);
			this.btnChangePath.TabIndex = 7;
			this.btnChangePath.Text = "ファイル変更";
			this.btnChangePath.Click += new System.EventHandler(this.btnChangePath_Click);
			// 
			// txtPath
			// 
			this.txtPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtPath.BackColor = System.Drawing.SystemColors.Window;
			this.txtPath.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.txtPath.Location = new System.Drawing.Point(8, 10);
			this.txtPath.Name = "txtPath";
			this.txtPath.ReadOnly = true;
			this.txtPath.Size = new System.Drawing.Size(494, 20);
			this.txtPath.TabIndex = 6;
			// 
			// FormDisp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(656, 562);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.btnChangePath);
			this.Controls.Add(this.btnSaveAll);
			this.Controls.Add(this.btnSaveFile);
			this.Controls.Add(this.chgImgNextbtn);
			this.Controls.Add(this.chgImgBackbtn);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.MinimumSize = new System.Drawing.Size(415, 120);
			this.Name = "FormDisp";
			this.Text = "画像表示画面";
			this.Load += new System.EventHandler(this.FormDisp_Load);
			this.Closed += new System.EventHandler(this.FormDisp_Closed);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Shows the given bitmap directly without storing it in dispBmp, so the navigation buttons
		/// still page through dispBmp.
		/// </summary>
		public void DispBmpFile(Bitmap bmp)
		{
			try
			{
				pictureBox1.Image = bmp;
				pictureBox1.Refresh();
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_Memory1") + "\n" + 
					lang.GetText("ErrMsg_Memory2"));
			}
		}
		/// <summary>
		/// Set Camera's dispBmp
		/// </summary>
		/// <param name="bmp"></param>
		public void DispBmpSet(Bitmap[] bmp)
		{
			try
			{
				// Copies the array so that later changes to the caller's array do not change which
				// images this form pages through.
				dispBmp = new Bitmap[bmp.Length];
				bmp.CopyTo(dispBmp, 0);
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_Memory1") + "\n" + 
					lang.GetText("ErrMsg_Memory2"));
			}
		}

		/// <summary>
		/// Shows dispBmp[imgDispNo], so imgDispNo must be set before the call, as
		/// btnChangePath_Click does by resetting it to 0.
		/// </summary>
		public void DispBmp(int no)
		{
			try
			{
				pictureBox1.Image = dispBmp[imgDispNo];
				pictureBox1.Refresh();
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_Memory1") + "\n" + 
					lang.GetText("ErrMsg_Memory2"));
			}
		}
		public void CameraNoSet(int[] setcamerano)
		{
			try
			{
				camerano = new int[setcamerano.Length];
				setcamerano.CopyTo(camerano, 0);
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_Memory1") + "\n" +
					lang.GetText("ErrMsg_Memory2"));
			}
		}
		public void CaptureNoSet(int[] setcaptureno)
		{
			try
			{
				captureno = new int[setcaptureno.Length];
				setcaptureno.CopyTo(captureno, 0);
			}
			catch
			{
				MessageBox.Show(lang.GetText("ErrMsg_Memory1") + "\n" + 
					lang.GetText("ErrMsg_Memory2"));
			}
		}
		/// <summary>
		/// Relies on Back being enabled only while imgDispNo &gt; 0. Moving back always leaves a
		/// later image, so Next is re-enabled.
		/// </summary>
		private void chgImgBackbtn_Click(object sender, System.EventArgs e)
		{
			//前画像表示
			imgDispNo--;
			label1.Text = "No." + imgDispNo.ToString();
			pictureBox1.Image = dispBmp[imgDispNo];
			pictureBox1.Refresh();
			chgImgNextbtn.Enabled = true;
			if(imgDispNo==0)
			{
				chgImgBackbtn.Enabled = false;
			}
		}

		private void chgImgNextbtn_Click(object sender, System.EventArgs e)
		{
			//次画像表示
			imgDispNo++;
			label1.Text = "No." + imgDispNo.ToString();
			pictureBox1.Image = dispBmp[imgDispNo];
			pictureBox1.Refresh();
			chgImgBackbtn.Enabled = true;
			// For example, with imgNum 3, the step from 1 to 2 disables Next.
			if(imgDispNo>= imgNum - 1)
			{
				chgImgNextbtn.Enabled = false;
			}
		}

		/// <summary>
		/// A bfz save names its files by camera and capture number, so the single-image save is
		/// turned off for that format.
		/// </summary>
		private void FormDisp_Load(object sender, System.EventArgs e)
		{
			//保存ファイルがbfzの場合は無効
			if (saveFormat == "bfz")
			{
				btnSaveFile.Enabled = false;
			}

			txtPath.Text = dispImageDir;

			this.label1.Text = "No." + imgDispNo.ToString();

			// The int language from the constructor is cast straight to LanguageMode, for example
			// 2 becomes English.
			lang = new MultiLanguage("IfzToBitmap", (LanguageMode)this.dispLanguage);
			this.UpdateText();
		}

		private void btnSaveFile_Click(object sender, System.EventArgs e)
		{
			// Only bmp, jpg and tif select a format; any other value, including bfz, keeps
			// ImageFormat.Bmp.
			string ext = "." + saveFormat;
			ImageFormat fmt = ImageFormat.Bmp;
			if (ext == ".bmp")
			{
				fmt = ImageFormat.Bmp;
			}
			if (ext == ".jpg")
			{
				fmt = ImageFormat.Jpeg;
			}
			if (ext == ".tif")
			{
				fmt = ImageFormat.Tiff;
			}

			// The output folder is the folder of the path shown in txtPath.
			saveFileDialog.InitialDirectory = Path.GetDirectoryName(txtPath.Text);

			// imgNumが２枚以上の場合は画像番号も保存ファイルに付加する。
			if (imgNum > 1)
			{
				// For example, input a.ifz with imgDispNo 2 and format jpg gives a_2.jpg; with a
				// single image it gives a.jpg.
				dispImageDir = Path.GetFileNameWithoutExtension(txtPath.Text) + "_" + imgDispNo.ToString();
			}
			else
			{
				dispImageDir = Path.GetFileNameWithoutExtension(txtPath.Text);
			}

			try
			{
				// bfz output goes into a folder named after the input with a .bfz extension,
				// beside the input. Each file is named from the parallel arrays, for example
				// capture 1 and camera 0 give Input1_Camera0.bmp.
				if (saveFormat == "bfz")
				{
					string fileFolder = saveFileDialog.InitialDirectory + "\\" + Path.GetFileNameWithoutExtension(txtPath.Text) + ".bfz";

					//BFZフォルダが存在しない場合、新規BFZフォルダを作成する
					if (!Directory.Exists(fileFolder))
					{
						Directory.CreateDirectory(fileFolder);
					}

					dispImageDir = fileFolder + "\\Input" + captureno[imgDispNo] + "_Camera" + camerano[imgDispNo] + ".bmp";
				}
				else
				{
					dispImageDir = saveFileDialog.InitialDirectory + "\\" + dispImageDir + ext;
				}


				// Redraws the image into a new 24bpp RGB bitmap, so the saved file has that pixel
				// format whatever the source format is.
				using (Bitmap outBmp = new Bitmap(dispBmp[imgDispNo].Width, dispBmp[imgDispNo].Height,PixelFormat.Format24bppRgb))
				{
					using (Graphics g = Graphics.FromImage(outBmp))
					{
						g.DrawImage(dispBmp[imgDispNo], 0, 0);
						FiltLibIF.savepicture(outBmp, dispImageDir, fmt, saveRatio);
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(lang.GetText("ErrMsg_FileSave") + ex.ToString());
			}

			GC.Collect();
		}

		/// <summary>
		/// Unlike the single save, every name gets the _i suffix, even when there is only one
		/// image. A failure on one image shows a message and the loop goes on with the next one.
		/// </summary>
		private void btnSaveAll_Click(object sender, System.EventArgs e)
		{
			string ext = "." + saveFormat;
			ImageFormat fmt = ImageFormat.Bmp;
			if (ext == ".bmp")
			{
				fmt = ImageFormat.Bmp;
			}
			if (ext == ".jpg")
			{
				fmt = ImageFormat.Jpeg;
			}
			if (ext == ".tif")
			{
				fmt = ImageFormat.Tiff;
			}

			saveFileDialog.InitialDirectory = Path.GetDirectoryName(txtPath.Text);

			for (int i = 0; i < imgNum; i++)
			{
				// ファイル名を設定する
				dispImageDir = Path.GetFileNameWithoutExtension(txtPath.Text) + "_" + i.ToString();

				try
				{
					if (saveFormat == "bfz")
					{
						string fileFolder = saveFileDialog.InitialDirectory + "\\" + Path.GetFileNameWithoutExtension(txtPath.Text) + ".bfz";

						//BFZフォルダが存在しない場合、新規BFZフォルダを作成する
						if (!Directory.Exists(fileFolder))
						{
							Directory.CreateDirectory(fileFolder);
						}

						dispImageDir = fileFolder + "\\Input" + captureno[i] + "_Camera" + camerano[i] + ".bmp";
					}
					else
					{
						dispImageDir = saveFileDialog.InitialDirectory + "\\" + dispImageDir + ext;
					}

					using (Bitmap outBmp = new Bitmap(dispBmp[i].Width, dispBmp[i].Height, PixelFormat.Format24bppRgb))
					{
						using (Graphics g = Graphics.FromImage(outBmp))
						{
							g.DrawImage(dispBmp[i], 0, 0);
							FiltLibIF.savepicture(outBmp, dispImageDir, fmt, saveRatio);
						}
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(lang.GetText("ErrMsg_FileSave") + ex.ToString());
				}
				GC.Collect();
			}
		}


		/// <summary>
		/// 保存ファイルのフォーマットが.bfzの場合は指定画像保存ボタンは無効、
		/// それ以外は有効にする。
		/// </summary>
		/// <param name="enable"></param>
		public void saveFilebtnEnableChg(bool enable)
		{
			btnSaveFile.Enabled = enable;
		}

		/// <summary>
		/// Drops the array reference and disposes the form; the bitmaps in the array are not
		/// disposed here.
		/// </summary>
		private void FormDisp_Closed(object sender, System.EventArgs e)
		{
			dispBmp = null;
			GC.Collect();
			this.Dispose();
		}

		/// <summary>
		/// Any key missing from the message file shows as the placeholder text from MultiLanguage.
		/// </summary>
		private void UpdateText()
		{
			this.Text = lang.GetText("imgDisp");
			this.btnSaveAll.Text = lang.GetText("saveAll");
			this.btnSaveFile.Text = lang.GetText("saveFile");
			this.btnChangePath.Text = lang.GetText("changeFile");
		}

		/// <summary>
		/// Loads a new file chosen by the user. .byr and .ifz files are turned into one bitmap per
		/// camera through FiltLibIF, and any other file is read as a single image. The form's state
		/// is switched only after every image has been built.
		/// </summary>
		private void btnChangePath_Click(object sender, System.EventArgs e)
		{
			this.openImgFileDlg.Filter = lang.GetText("ImageFiles");

			if (this.openImgFileDlg.ShowDialog() == DialogResult.OK)
			{
				FiltLibIF.BayerMaster MasterByr = new FiltLibIF.BayerMaster();

				try
				{
					Bitmap[] dispBmps;
					int[] cameraNos = null;
					int[] captureNos = null;

					// The extension is compared in lower case, so .IFZ and .ifz are treated the
					// same.
					if ((Path.GetExtension(this.openImgFileDlg.FileName).ToLower() == ".byr") ||
						(Path.GetExtension(this.openImgFileDlg.FileName).ToLower() == ".ifz"))
					{
						// The capture check runs only for non-bfz formats; if it fails, the method
						// returns and the current images stay.
						if (this.saveFormat != "bfz")
						{
							if (!FiltLibIF.CheckCaptures(this.openImgFileDlg.FileName))
							{
								MessageBox.Show(lang.GetText("ErrMsg_Capture"));
								return;
							}
						}

						FiltLibIF.MakeByrData(this.openImgFileDlg.FileName, ref MasterByr);

						cameraNos = new int[MasterByr.camno];
						captureNos = new int[MasterByr.camno];

						dispBmps = new Bitmap[MasterByr.camno];

						for (int i = 0; i < (MasterByr.camno); i++)
						{
							FiltLibIF.ByrtoBmp(MasterByr, out dispBmps[i], i);
							cameraNos[i] = MasterByr.ByrArray[i].camerano;
							captureNos[i] = MasterByr.ByrArray[i].captureno;
						}
					}
					else
					{
						// 入力が *.ifz ではない
						dispBmps = new Bitmap[1];

						using (FileStream fs = new FileStream(this.openImgFileDlg.FileName, FileMode.Open, FileAccess.Read))
						using (Image image = Image.FromStream(fs))
						{
							dispBmps[0] = new Bitmap(image);
						}

						MasterByr.camno = 1;
					}

					// 画像がすべて揃ってから、番号も新しいファイルのものにする (画像ファイルには番号がない)
					this.camerano = cameraNos;
					this.captureno = captureNos;
					this.imgNum = MasterByr.camno;
					this.imgDispNo = 0;

					this.label1.Text = "No." + imgDispNo.ToString();

					this.chgImgBackbtn.Enabled = false;

					if (this.imgNum < 2)
					{
						this.chgImgNextbtn.Enabled = false;
					}
					else
					{
						this.chgImgNextbtn.Enabled = true;
					}

					this.dispImageDir = this.openImgFileDlg.FileName;
					this.txtPath.Text = this.dispImageDir;

					// 入力ファイル名を管理用に保存
					this.FileName = this.openImgFileDlg.FileName;
					// The old array is kept so that its bitmaps can be disposed after the new
					// image is shown; the one still held by pictureBox1 is skipped.
					Bitmap[] oldBmps = this.dispBmp;
					this.DispBmpSet(dispBmps);

					this.DispBmp(0);	// dispBmpからImageを生成
					// 前のファイルの画像を解放する。表示に残っている画像は解放しない
					foreach (Bitmap oldBmp in oldBmps)
					{
						if (oldBmp != this.pictureBox1.Image)
						{
							oldBmp.Dispose();
						}
					}

					this.Activate();
					this.ShowInTaskbar = false;
				}
				catch
				{
					MessageBox.Show(lang.GetText("ErrMsg_ImageOpen"));
				}
				MasterByr.ByrArray = null;
				GC.Collect();
			}
		}
	}
}
