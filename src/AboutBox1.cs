/*
 * Shows a fixed-size about dialog with the product name, a usage description and an OK button. The
 * constructor builds the controls and then fills in the version label. The OK button is also the
 * accept button, so pressing Enter closes the form as well.
 */
using System;
using System.Windows.Forms;

namespace Comic2PSP
{
	/// <summary>
	/// 软件说明
	/// </summary>
	public class AboutBox1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProductName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Button btnOK;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutBox1()
		{
			InitializeComponent();
			// This must run after InitializeComponent, because lblVersion is created there. The
			// version comes from the running assembly's name metadata.
			this.lblVersion.Text = "版本 " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblProductName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProductName
			// 
			this.lblProductName.Location = new System.Drawing.Point(12, 12);
			this.lblProductName.Name = "lblProductName";
			this.lblProductName.Size = new System.Drawing.Size(336, 18);
			this.lblProductName.TabIndex = 0;
			this.lblProductName.Text = "PSP Comic Converter";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(12, 34);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(336, 18);
			this.lblVersion.TabIndex = 1;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(12, 58);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(336, 150);
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Text = "把漫画扫描图转换成适合PSP屏幕的JPEG文件。\r\n" +
				"1. 选择来源目录和目标目录。\r\n" +
				"2. 在“参数设置”中选择页面顺序、转换方式(单页/双页/自动/保留原比例)、缩放宽度、JPEG质量、旋转角度等。\r\n" +
				"3. 点击“读出文件列表”，可删除或上下移动列表中的文件。\r\n" +
				"4. 点击“开始转换!”。双页会拆成两个文件，第二个文件名在扩展名前加“d”。\r\n" +
				"5. 选中“打包”并填写WinRAR路径后，每个目录转换完成后打包成一个压缩文件。";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(273, 216);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "确定(&O)";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// AboutBox1
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(360, 250);
			this.Controls.Add(this.lblProductName);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox1";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "关于 PSP Comic Converter";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
