using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ByrToBmp
{
	public class FormVersion : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label AppdateLbl;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormVersion()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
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
			this.lblCopyright = new System.Windows.Forms.Label();
			this.OKBtn = new System.Windows.Forms.Button();
			this.lblVersion = new System.Windows.Forms.Label();
			this.AppdateLbl = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblCopyright
			// 
			this.lblCopyright.AutoSize = true;
			this.lblCopyright.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCopyright.Location = new System.Drawing.Point(24, 64);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(343, 12);
			this.lblCopyright.TabIndex = 0;
			this.lblCopyright.Text = "(C)Copyright OMRON Corporation 2006-2015 All Rights Reserved";
			// 
			// OKBtn
			// 
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.OKBtn.Location = new System.Drawing.Point(159, 96);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(75, 23);
			this.OKBtn.TabIndex = 1;
			this.OKBtn.Text = "OK";
			// 
			// lblVersion
			// 
			this.lblVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblVersion.Location = new System.Drawing.Point(24, 24);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(80, 23);
			this.lblVersion.TabIndex = 2;
			this.lblVersion.Text = "Version 1.60";
			// 
			// AppdateLbl
			// 
			this.AppdateLbl.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.AppdateLbl.Location = new System.Drawing.Point(100, 24);
			this.AppdateLbl.Name = "AppdateLbl";
			this.AppdateLbl.Size = new System.Drawing.Size(128, 23);
			this.AppdateLbl.TabIndex = 3;
			// 
			// FormVersion
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(392, 130);
			this.Controls.Add(this.AppdateLbl);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.lblCopyright);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormVersion";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "バージョン";
			this.Load += new System.EventHandler(this.FormVersion_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void FormVersion_Load(object sender, System.EventArgs e)
		{
			// Uses the file time of the running executable, formatted with the general date and
			// long time pattern of the current culture.
			System.DateTime dt = System.IO.File.GetLastWriteTime(System.Windows.Forms.Application.ExecutablePath);//バージョン表示
			this.AppdateLbl.Text = string.Format("{0:G}",dt);
		}
	}
}
