/*
 * Converts a list of files to image files on a BackgroundWorker while showing a progress bar and a
 * Cancel button. Callers set ImgFormat, OutPutFolder and ratio and call SetChangeFile before the
 * form is shown. Load then sizes the bar to the file count and starts the worker, whose DoWork
 * runs DoMakeImgFile. For each .byr/.ifz file it builds Bayer data and saves one image per camera;
 * for .bmp/.jpg/.tif files it saves the image again in the chosen format. Completion reports any
 * error and closes the form, and the parameterless DoMakeImgFile does the same work synchronously
 * with no progress or cancellation.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using FiltLib.FL;
using System.Threading;

namespace ByrToBmp
{
	/// <summary>
	/// FormProgress の概要。
	/// </summary>
	public class FormProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;
		private string dirName;
		private string imgFormat;
		/// <summary>
		/// Set true only by btnCancel_Click; the worker loop checks CancellationPending rather than
		/// this flag.
		/// </summary>
		public bool cancelFlg;
		private int dispLanguage;
		private System.Windows.Forms.ProgressBar progressBar;
		private FiltLibIF filtLib;
		private string[] chgFileNames;
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private MultiLanguage lang;
		/// <summary>
		/// Passed unchanged to every savepicture call.
		/// </summary>
		public int ratio;
		/// <summary>
		/// Empty means each output goes next to its source file; otherwise outputs go into this
		/// folder, joined with a backslash.
		/// </summary>
		public string OutPutFolder ="";
		/// <summary>
		/// Value 2 converts only one camera per file, chosen from the file name. In the worker
		/// loop, value 1 enables image-file conversion; the synchronous loop enables it for any
		/// nonzero value.
		/// </summary>
		private int makeImageFlag;
		/// <summary>
		/// Bmp until ImgFormat assigns another format.
		/// </summary>
		ImageFormat fmt = ImageFormat.Bmp;

		/// <summary>
		/// When false, save failures in the camera loop are ignored without a message.
		/// </summary>
		public bool ErrOutPut = true;

		public string DirName
		{
			set
			{
				dirName = value;
			}
		}
		/// <summary>
		/// Compares case-insensitively: "bfz" and "bmp" give Bmp, "jpg" gives Jpeg and "tif" gives
		/// Tiff. Any other value keeps the previous fmt, and imgFormat keeps the raw text.
		/// </summary>
		public string ImgFormat
		{
			set
			{
				imgFormat = value;
				if( imgFormat.ToLower() == "bfz")
				{
					fmt = ImageFormat.Bmp;
				}
				if( imgFormat.ToLower() == "bmp")
				{
					fmt = ImageFormat.Bmp;
				}
				if( imgFormat.ToLower() == "jpg")
				{
					fmt = ImageFormat.Jpeg;
				}
				if( imgFormat.ToLower() == "tif")
				{
					fmt = ImageFormat.Tiff;
				}
			}
		}
		/// <summary>
		/// The language value is cast to LanguageMode when the texts are loaded.
		/// </summary>
		public FormProgress(int language, int makeimgflag)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			dispLanguage = language;
			makeImageFlag = makeimgflag;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.progressBar.Location = new System.Drawing.Point(10, 18);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(272, 23);
			this.progressBar.TabIndex = 0;
			// 
			// btnCancel
			// 
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(110, 60);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// backgroundWorker1
			// 
			this.backgroundWorker1.WorkerReportsProgress = true;
			this.backgroundWorker1.WorkerSupportsCancellation = true;
			this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
			this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
			this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
			// 
			// FormProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(292, 96);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.progressBar);
			this.Name = "FormProgress";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.FormProgress_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Copies the array because DoMakeImgFile rewrites entries in place when makeImageFlag is
		/// 2, which leaves the caller's array untouched.
		/// </summary>
		public void SetChangeFile(string[] fileNames)
		{
			chgFileNames = new string[fileNames.Length];
			fileNames.CopyTo(chgFileNames, 0);
		}
		/// <summary>
		/// Stores full paths so the directory and name can be split later.
		/// </summary>
		public void SetChangeFile(FileInfo[] fileNames)
		{
			chgFileNames = new string[fileNames.Length];
			for (int i = 0; i < fileNames.Length; i++)
			{
				chgFileNames[i] = fileNames[i].FullName;
			}
		}
		/// <summary>
		/// chgFileNames must already be set, or the Length read throws. Maximum equals the file
		/// count, so ReportProgress(j + 1) fills the bar at the last file.
		/// </summary>
		private void FormProgress_Load(object sender, System.EventArgs e)
		{
			filtLib = new FiltLibIF();
			cancelFlg = false;
			progressBar.Value = 0;
			progressBar.Minimum = 0;
			progressBar.Maximum = chgFileNames.Length;
			lang = new MultiLanguage("IfzToBitmap", (LanguageMode)dispLanguage);
			UpdateText();
			// Started last because DoMakeImgFile uses lang and filtLib.
			backgroundWorker1.RunWorkerAsync();
		}
	public void DoMakeImgFile(BackgroundWorker worker,DoWorkEventArgs e)
	{
		FiltLibIF.BayerMaster bmdata = new FiltLibIF.BayerMaster();
		string name = "test";
		string format = "bmp";
		string ifilelist = "";

		int capture =0;
		for(int j = 0; j < chgFileNames.Length; j++)
		{
			// Checked only between files, so a file already being converted always finishes.
			if (worker.CancellationPending)
			{
				e.Cancel = true;
				break;
			}
			if( makeImageFlag == 2)
			{
				// 撮像数のみの作成といとき対象とする番号を計算
				try
				{
					// Reads the third character from the end as a 1-based camera number. For a
					// path ending in a four-character suffix whose second character is "2",
					// capture becomes 1 and the whole suffix is removed. If parsing fails, a
					// message appears and capture keeps its earlier value.
					capture = Convert.ToInt32( chgFileNames[j].Substring( chgFileNames[j].Length - 3, 1)) - 1;
				}
				catch
				{
					MessageBox.Show( lang.GetText( "ErrMsg_FileSave"));
				}
				// ファイル名修正
				chgFileNames[j] = chgFileNames[j].Remove( chgFileNames[j].Length - 4);
			}
			string ext = Path.GetExtension(chgFileNames[j]).ToLower();
			if( ext == ".byr" || ext == ".ifz")
			{
				// A missing path is added to the list shown after the loop and still goes through
				// the checks below.
				if( System.IO.File.Exists(chgFileNames[j]) == false)
				{
					ifilelist = ifilelist + chgFileNames[j] + ", ";
				}
				// Unless the format is bfz, CheckCaptures must pass, and MakeByrData must fill
				// bmdata. A failed file still reports progress here, because continue skips the
				// report at the end of the loop.
				if((( imgFormat != "bfz") && ( FiltLibIF.CheckCaptures( chgFileNames[j]) == false)) || ( FiltLibIF.MakeByrData( chgFileNames[j], ref bmdata) == false))
				{
					worker.ReportProgress(j + 1);
					continue;
				}
				// name is the output path without an extension, in either the source folder or
				// OutPutFolder.
				if( OutPutFolder == "")
				{
					if( Path.GetDirectoryName( chgFileNames[j]) != "")
					{
						name = Path.GetDirectoryName( chgFileNames[j]) + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
					}
					else
					{
						name =  Path.GetFileNameWithoutExtension( chgFileNames[j]);
					}
				}
				else
				{
					name = OutPutFolder + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
					name.Replace( "\\\\", "\\");
				}
				// In bfz mode the output is a folder named name.bfz, created if it is missing, and
				// every camera inside it is saved with a bmp extension.
				if( imgFormat.ToLower() == "bfz")
				{
					name = name + ".bfz" ;
					if( Directory.Exists( name) == false)
					{
						Directory.CreateDirectory( name);
					}
					format = "bmp";
				}
				// The extension comes from fmt's ToString: Jpeg gives "jpg" and Tiff gives "tif".
				if( fmt.ToString().ToLower()  == "bmp")
				{
					format = "bmp";
				}
				if( fmt.ToString().ToLower()  == "jpeg")
				{
					format = "jpg";
				}
				if( fmt.ToString().ToLower()  == "tiff")
				{
					format = "tif";
				}
				string formatname = "{0}.{1}";
				// Several cameras outside bfz mode add the camera index to the name. Example: name
				// C:\o\a with jpg and camno 2 gives C:\o\a_0.jpg and C:\o\a_1.jpg; a single camera
				// gives C:\o\a.jpg.
				if(( bmdata.camno > 1) &&( imgFormat.ToLower() != "bfz"))
				{
					formatname = "{0}_{2}.{1}";
				}
				for( int k = 0; k < bmdata.camno; k++)
				{
					// With flag 2, only the camera whose index equals capture is written.
					if( makeImageFlag != 2 || capture == k)
					{
						int ret;
						Bitmap bmp;
						ret = FiltLibIF.ByrtoBmp( bmdata, out bmp, k);
						if( ret == -1)
						{
							bmp.Dispose();
							MessageBox.Show( lang.GetText( "ErrMsg_FileSave"));
						}
						else
						{
							try
							{
								using( Bitmap bmp2 = new Bitmap( bmp, bmp.Width, bmp.Height))
								{
									using( Graphics g = Graphics.FromImage( bmp2))
									{
										g.DrawImage( bmp, 0, 0);
										if( imgFormat.ToLower() == "bfz")
										{
											// The bfz pattern is always {0}.{1}. Example:
											// captureno 1 and camerano 2 give
											// C:\o\a.bfz\Input1_Camera2.bmp.
											string fName = name + "\\Input" + bmdata.ByrArray[k].captureno.ToString( ) + "_Camera" + bmdata.ByrArray[k].camerano.ToString( );
											FiltLibIF.savepicture( bmp, string.Format( formatname, fName, format, k.ToString()), fmt, ratio);
										}
										else
										{
											FiltLibIF.savepicture( bmp, string.Format( formatname, name, format, k.ToString()), fmt, ratio);
										}
									}
								}
							}
							catch
							{
								if( ErrOutPut)
								{
									bmp.Dispose();
									MessageBox.Show( lang.GetText( "ErrMsg_FileSave"));
								}
							}
						}
						bmp.Dispose();
					}
				}
			}
			else
			{
				// In this loop, plain image files are converted only when makeImageFlag is 1.
				if( makeImageFlag == 1)
				{
					if( ext == ".bmp" || ext == ".jpg" || ext == ".tif" )
					{
						if( OutPutFolder == "")
						{
							if( Path.GetDirectoryName( chgFileNames[j]) != "")
							{
								name = Path.GetDirectoryName( chgFileNames[j]) + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
							}
							else
							{
								name =  Path.GetFileNameWithoutExtension( chgFileNames[j]);
							}
						}
						else
						{
							name = OutPutFolder + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
							name.Replace( "\\\\", "\\");
						}
						if( fmt.ToString().ToLower()  == "bmp")
						{
							format = "bmp";
						}
						if( fmt.ToString().ToLower()  == "jpeg")
						{
							format = "jpg";
						}
						if( fmt.ToString().ToLower()  == "tiff")
						{
							format = "tif";
						}
						Bitmap bmp = null;
						try
						{
							// Any exception from loading or saving shows the two memory messages,
							// and the finally block disposes whatever bitmap was created.
							FiltLibIF.ImageFiletoBitmap( chgFileNames[j], out bmp, 0, -1, -1);
							FiltLibIF.savepicture( bmp, name + "." + format, fmt, ratio);
						}
						catch
						{
							MessageBox.Show( lang.GetText( "ErrMsg_Memory1") + "\n" +  lang.GetText( "ErrMsg_Memory2"));
						}
						finally
						{
							if( bmp != null)
							{
								bmp.Dispose();
							}
						}

					}
				}
			}
			// Counts files, not percent, to match the bar's Maximum. The sleep paces the loop.
			worker.ReportProgress(j + 1);
			Thread.Sleep(50);
		}
		bmdata.ByrArray = null;
		GC.Collect();
		// The trailing ", " is removed first: "a.ifz, b.ifz, " becomes "a.ifz, b.ifz".
		if( ifilelist != "")
		{
			MessageBox.Show( lang.GetText( "ErrMsg_ImageExist") + "(" + ifilelist.Remove ( ifilelist.Length - 2) +")");
		}
		Thread.Sleep(1);
	}
	/// <summary>
	/// Creates filtLib and lang itself when Load has not run. It reports no progress, ignores
	/// cancellation and applies no capture filtering.
	/// </summary>
	public void DoMakeImgFile()
	{
		if(filtLib == null)
		{
			filtLib = new FiltLibIF();
		}
		if( lang == null)
		{
			lang = new MultiLanguage("IfzToBitmap", (LanguageMode)dispLanguage);
		}
		FiltLibIF.BayerMaster bmdata = new FiltLibIF.BayerMaster();
		string name = "test";
		string format = "bmp";
		string ifilelist = "";

		for(int j = 0; j < chgFileNames.Length; j++)
		{
			string ext = Path.GetExtension(chgFileNames[j]).ToLower();
			if( ext == ".byr" || ext == ".ifz")
			{
				if( System.IO.File.Exists(chgFileNames[j]) == false)
				{
					ifilelist = ifilelist + chgFileNames[j] + ", ";
				}
				if((( imgFormat != "bfz") && ( FiltLibIF.CheckCaptures( chgFileNames[j]) == false)) || ( FiltLibIF.MakeByrData( chgFileNames[j], ref bmdata) == false))
				{
					continue;
				}
				if( OutPutFolder == "")
				{
					if( Path.GetDirectoryName( chgFileNames[j]) != "")
					{
						name = Path.GetDirectoryName( chgFileNames[j]) + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
					}
					else
					{
						name =  Path.GetFileNameWithoutExtension( chgFileNames[j]);
					}
				}
				else
				{
					name = OutPutFolder + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
					name.Replace( "\\\\", "\\");
				}
				if( imgFormat.ToLower() == "bfz")
				{
					name = name + ".bfz" ;
					if( Directory.Exists( name) == false)
					{
						Directory.CreateDirectory( name);
					}
					format = "bmp";
				}
				if( fmt.ToString().ToLower()  == "bmp")
				{
					format = "bmp";
				}
				if( fmt.ToString().ToLower()  == "jpeg")
				{
					format = "jpg";
				}
				if( fmt.ToString().ToLower()  == "tiff")
				{
					format = "tif";
				}
				string formatname = "{0}.{1}";
				if(( bmdata.camno > 1) &&( imgFormat.ToLower() != "bfz"))
				{
					formatname = "{0}_{2}.{1}";
				}
				for( int k = 0; k < bmdata.camno; k++)
				{
					Bitmap bmp;
					FiltLibIF.ByrtoBmp( bmdata, out bmp, k);
					try
					{
						using( Bitmap bmp2 = new Bitmap( bmp, bmp.Width, bmp.Height))
						{
							using( Graphics g = Graphics.FromImage( bmp2))
							{
								g.DrawImage( bmp, 0, 0);
								if( imgFormat.ToLower() == "bfz")
								{
									string fName = name + "\\Input" + bmdata.ByrArray[k].captureno.ToString( ) + "_Camera" + bmdata.ByrArray[k].camerano.ToString( );
									FiltLibIF.savepicture( bmp, string.Format( formatname, fName, format, k.ToString()), fmt, ratio);
								}
								else
								{
									FiltLibIF.savepicture( bmp, string.Format( formatname, name, format, k.ToString()), fmt, ratio);
								}
							}
						}
					}
					catch
					{
						if( ErrOutPut)
						{
							MessageBox.Show( lang.GetText( "ErrMsg_FileSave"));
						}
					}
					bmp.Dispose();
				}
			}
			else
			{
				if( makeImageFlag != 0)
				{
					if( ext == ".bmp" || ext == ".jpg" || ext == ".tif" )
					{
						if( OutPutFolder == "")
						{
							if( Path.GetDirectoryName( chgFileNames[j]) != "")
							{
								name = Path.GetDirectoryName( chgFileNames[j]) + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
							}
							else
							{
								name =  Path.GetFileNameWithoutExtension( chgFileNames[j]);
							}
						}
						else
						{
							name = OutPutFolder + "\\" + Path.GetFileNameWithoutExtension( chgFileNames[j]);
							name.Replace( "\\\\", "\\");
						}
						if( fmt.ToString().ToLower()  == "bmp")
						{
							format = "bmp";
						}
						if( fmt.ToString().ToLower()  == "jpeg")
						{
							format = "jpg";
						}
						if( fmt.ToString().ToLower()  == "tiff")
						{
							format = "tif";
						}
						Bitmap bmp = null;
						try
						{
							FiltLibIF.ImageFiletoBitmap( chgFileNames[j], out bmp, 0, -1, -1);
							FiltLibIF.savepicture( bmp, name + "." + format, fmt, ratio);
						}
						catch
						{
							MessageBox.Show( lang.GetText( "ErrMsg_Memory1") + "\n" +  lang.GetText( "ErrMsg_Memory2"));
						}
						finally
						{
							if( bmp != null)
							{
								bmp.Dispose();
							}
						}

					}
				}
			}
			Thread.Sleep(50);
		}
		bmdata.ByrArray = null;
		GC.Collect();
		lang = new MultiLanguage("IfzToBitmap", (LanguageMode)dispLanguage);
		if( ifilelist != "")
		{
			MessageBox.Show( lang.GetText( "ErrMsg_ImageExist") + "(" + ifilelist.Remove ( ifilelist.Length - 2) +")");
		}
		Thread.Sleep(1);
	}

		/// <summary>
		/// CancelAsync only raises CancellationPending. The loop stops at the next file, and
		/// RunWorkerCompleted then closes the form.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			backgroundWorker1.CancelAsync();
			cancelFlg = true;
		}
		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Runs on a worker thread; e lets the loop mark cancellation.
			BackgroundWorker worker = sender as BackgroundWorker;
			DoMakeImgFile(worker,e);
		}

		private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			progressBar.Value = e.ProgressPercentage;
		}

		/// <summary>
		/// Exceptions thrown out of DoMakeImgFile arrive here as e.Error. The form closes in every
		/// case, including cancellation.
		/// </summary>
		private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if( e.Error != null)
			{
				MessageBox.Show( lang.GetText( "ErrMsg_FileSave") + "\n" + e.Error.Message);
			}
			Close();
		}
		private void UpdateText()
		{
			// Replaces the designer caption "Cancel" with the text for the chosen language.
			this.btnCancel.Text = lang.GetText( "cancel");
		}
	}
}
