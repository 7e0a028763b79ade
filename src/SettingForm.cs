/*
 * Holds the conversion options in a tool window whose controls are the only storage. Each
 * read-only property reads its control's current state when it is called, so callers always see
 * whatever the user last set. When the user closes the window it is hidden instead of closed,
 * which keeps the controls, and so the settings, alive for later reads and later showings. The
 * defaults come from InitializeComponent: right-to-left order, auto mode, resizing on at width
 * 480, quality 90, rotation 0, renaming on and standard compression.
 */
using System;
using System.Windows.Forms;

namespace Comic2PSP
{
	/// <summary>
	/// 参数设置窗口，关闭时只隐藏，Form1 转换时读取其中的设置
	/// </summary>
	public class SettingForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox gbPageOrder;
		private System.Windows.Forms.RadioButton rbR2L;
		private System.Windows.Forms.RadioButton rbL2R;
		private System.Windows.Forms.GroupBox gbMode;
		private System.Windows.Forms.RadioButton rbSinglePage;
		private System.Windows.Forms.RadioButton rbDoublePage;
		private System.Windows.Forms.RadioButton rbAuto;
		private System.Windows.Forms.RadioButton rbKeepSource;
		private System.Windows.Forms.CheckBox chkResize;
		private System.Windows.Forms.NumericUpDown nudZoomWidth;
		private System.Windows.Forms.Label lblQuality;
		private System.Windows.Forms.NumericUpDown nudQuality;
		private System.Windows.Forms.Label lblScale;
		private System.Windows.Forms.ComboBox cmbScale;
		private System.Windows.Forms.CheckBox chkDelSource;
		private System.Windows.Forms.CheckBox chkWriteOver;
		private System.Windows.Forms.CheckBox chkInclude;
		private System.Windows.Forms.CheckBox chkReName;
		private System.Windows.Forms.GroupBox gbPack;
		private System.Windows.Forms.CheckBox chkPack;
		private System.Windows.Forms.Label lblCompressLevel;
		private System.Windows.Forms.ComboBox cmbCompressLevel;
		private System.Windows.Forms.Label lblRarPath;
		private System.Windows.Forms.TextBox tbRarPath;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SettingForm()
		{
			InitializeComponent();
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
			this.gbPageOrder = new System.Windows.Forms.GroupBox();
			this.rbR2L = new System.Windows.Forms.RadioButton();
			this.rbL2R = new System.Windows.Forms.RadioButton();
			this.gbMode = new System.Windows.Forms.GroupBox();
			this.rbSinglePage = new System.Windows.Forms.RadioButton();
			this.rbDoublePage = new System.Windows.Forms.RadioButton();
			this.rbAuto = new System.Windows.Forms.RadioButton();
			this.rbKeepSource = new System.Windows.Forms.RadioButton();
			this.chkResize = new System.Windows.Forms.CheckBox();
			this.nudZoomWidth = new System.Windows.Forms.NumericUpDown();
			this.lblQuality = new System.Windows.Forms.Label();
			this.nudQuality = new System.Windows.Forms.NumericUpDown();
			this.lblScale = new System.Windows.Forms.Label();
			this.cmbScale = new System.Windows.Forms.ComboBox();
			this.chkDelSource = new System.Windows.Forms.CheckBox();
			this.chkWriteOver = new System.Windows.Forms.CheckBox();
			this.chkInclude = new System.Windows.Forms.CheckBox();
			this.chkReName = new System.Windows.Forms.CheckBox();
			this.gbPack = new System.Windows.Forms.GroupBox();
			this.chkPack = new System.Windows.Forms.CheckBox();
			this.lblCompressLevel = new System.Windows.Forms.Label();
			this.cmbCompressLevel = new System.Windows.Forms.ComboBox();
			this.lblRarPath = new System.Windows.Forms.Label();
			this.tbRarPath = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.nudZoomWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudQuality)).BeginInit();
			this.gbPageOrder.SuspendLayout();
			this.gbMode.SuspendLayout();
			this.gbPack.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbPageOrder
			// 
			this.gbPageOrder.Controls.Add(this.rbR2L);
			this.gbPageOrder.Controls.Add(this.rbL2R);
			this.gbPageOrder.Location = new System.Drawing.Point(8, 8);
			this.gbPageOrder.Name = "gbPageOrder";
			this.gbPageOrder.Size = new System.Drawing.Size(220, 70);
			this.gbPageOrder.TabIndex = 0;
			this.gbPageOrder.TabStop = false;
			this.gbPageOrder.Text = "页面顺序";
			// 
			// rbR2L
			// 
			this.rbR2L.Checked = true;
			this.rbR2L.Location = new System.Drawing.Point(12, 18);
			this.rbR2L.Name = "rbR2L";
			this.rbR2L.Size = new System.Drawing.Size(200, 22);
			this.rbR2L.TabIndex = 0;
			this.rbR2L.TabStop = true;
			this.rbR2L.Text = "日式(从右到左)";
			// 
			// rbL2R
			// 
			this.rbL2R.Location = new System.Drawing.Point(12, 42);
			this.rbL2R.Name = "rbL2R";
			this.rbL2R.Size = new System.Drawing.Size(200, 22);
			this.rbL2R.TabIndex = 1;
			this.rbL2R.Text = "西式(从左到右)";
			// 
			// gbMode
			// 
			this.gbMode.Controls.Add(this.rbSinglePage);
			this.gbMode.Controls.Add(this.rbDoublePage);
			this.gbMode.Controls.Add(this.rbAuto);
			this.gbMode.Controls.Add(this.rbKeepSource);
			this.gbMode.Location = new System.Drawing.Point(8, 84);
			this.gbMode.Name = "gbMode";
			this.gbMode.Size = new System.Drawing.Size(220, 118);
			this.gbMode.TabIndex = 1;
			this.gbMode.TabStop = false;
			this.gbMode.Text = "转换方式";
			// 
			// rbSinglePage
			// 
			this.rbSinglePage.Location = new System.Drawing.Point(12, 18);
			this.rbSinglePage.Name = "rbSinglePage";
			this.rbSinglePage.Size = new System.Drawing.Size(200, 22);
			this.rbSinglePage.TabIndex = 0;
			this.rbSinglePage.Text = "单页";
			// 
			// rbDoublePage
			// 
			this.rbDoublePage.Location = new System.Drawing.Point(12, 42);
			this.rbDoublePage.Name = "rbDoublePage";
			this.rbDoublePage.Size = new System.Drawing.Size(200, 22);
			this.rbDoublePage.TabIndex = 1;
			this.rbDoublePage.Text = "双页";
			// 
			// rbAuto
			// 
			this.rbAuto.Checked = true;
			this.rbAuto.Location = new System.Drawing.Point(12, 66);
			this.rbAuto.Name = "rbAuto";
			this.rbAuto.Size = new System.Drawing.Size(200, 22);
			this.rbAuto.TabIndex = 2;
			this.rbAuto.TabStop = true;
			this.rbAuto.Text = "自动";
			// 
			// rbKeepSource
			// 
			this.rbKeepSource.Location = new System.Drawing.Point(12, 90);
			this.rbKeepSource.Name = "rbKeepSource";
			this.rbKeepSource.Size = new System.Drawing.Size(200, 22);
			this.rbKeepSource.TabIndex = 3;
			this.rbKeepSource.Text = "保留原比例";
			// 
			// chkResize
			// 
			this.chkResize.Checked = true;
			this.chkResize.Location = new System.Drawing.Point(240, 12);
			this.chkResize.Name = "chkResize";
			this.chkResize.Size = new System.Drawing.Size(116, 22);
			this.chkResize.TabIndex = 2;
			this.chkResize.Text = "缩放至单页宽度";
			// 
			// nudZoomWidth
			// 
			this.nudZoomWidth.Location = new System.Drawing.Point(360, 12);
			this.nudZoomWidth.Maximum = new decimal(new int[] {4096, 0, 0, 0});
			this.nudZoomWidth.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.nudZoomWidth.Name = "nudZoomWidth";
			this.nudZoomWidth.Size = new System.Drawing.Size(68, 21);
			this.nudZoomWidth.TabIndex = 3;
			this.nudZoomWidth.Value = new decimal(new int[] {480, 0, 0, 0});
			// 
			// lblQuality
			// 
			this.lblQuality.Location = new System.Drawing.Point(240, 44);
			this.lblQuality.Name = "lblQuality";
			this.lblQuality.Size = new System.Drawing.Size(116, 18);
			this.lblQuality.TabIndex = 4;
			this.lblQuality.Text = "JPEG质量(1-100)";
			// 
			// nudQuality
			// 
			this.nudQuality.Location = new System.Drawing.Point(360, 42);
			this.nudQuality.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.nudQuality.Name = "nudQuality";
			this.nudQuality.Size = new System.Drawing.Size(68, 21);
			this.nudQuality.TabIndex = 5;
			this.nudQuality.Value = new decimal(new int[] {90, 0, 0, 0});
			// 
			// lblScale
			// 
			this.lblScale.Location = new System.Drawing.Point(240, 74);
			this.lblScale.Name = "lblScale";
			this.lblScale.Size = new System.Drawing.Size(116, 18);
			this.lblScale.TabIndex = 6;
			this.lblScale.Text = "旋转角度";
			// 
			// cmbScale
			// 
			this.cmbScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbScale.Items.AddRange(new object[] {"0", "90", "180", "270"});
			this.cmbScale.Location = new System.Drawing.Point(360, 72);
			this.cmbScale.Name = "cmbScale";
			this.cmbScale.Size = new System.Drawing.Size(68, 20);
			this.cmbScale.TabIndex = 7;
			this.cmbScale.SelectedIndex = 0;
			// 
			// chkDelSource
			// 
			this.chkDelSource.Location = new System.Drawing.Point(240, 102);
			this.chkDelSource.Name = "chkDelSource";
			this.chkDelSource.Size = new System.Drawing.Size(188, 22);
			this.chkDelSource.TabIndex = 8;
			this.chkDelSource.Text = "删除源文件";
			// 
			// chkWriteOver
			// 
			this.chkWriteOver.Location = new System.Drawing.Point(240, 126);
			this.chkWriteOver.Name = "chkWriteOver";
			this.chkWriteOver.Size = new System.Drawing.Size(188, 22);
			this.chkWriteOver.TabIndex = 9;
			this.chkWriteOver.Text = "覆盖已有文件";
			// 
			// chkInclude
			// 
			this.chkInclude.Location = new System.Drawing.Point(240, 150);
			this.chkInclude.Name = "chkInclude";
			this.chkInclude.Size = new System.Drawing.Size(188, 22);
			this.chkInclude.TabIndex = 10;
			this.chkInclude.Text = "包含子目录";
			// 
			// chkReName
			// 
			this.chkReName.Checked = true;
			this.chkReName.Location = new System.Drawing.Point(240, 174);
			this.chkReName.Name = "chkReName";
			this.chkReName.Size = new System.Drawing.Size(188, 22);
			this.chkReName.TabIndex = 11;
			this.chkReName.Text = "按顺序重命名(00000001.jpg)";
			// 
			// gbPack
			// 
			this.gbPack.Controls.Add(this.chkPack);
			this.gbPack.Controls.Add(this.lblCompressLevel);
			this.gbPack.Controls.Add(this.cmbCompressLevel);
			this.gbPack.Controls.Add(this.lblRarPath);
			this.gbPack.Controls.Add(this.tbRarPath);
			this.gbPack.Location = new System.Drawing.Point(8, 208);
			this.gbPack.Name = "gbPack";
			this.gbPack.Size = new System.Drawing.Size(420, 78);
			this.gbPack.TabIndex = 12;
			this.gbPack.TabStop = false;
			this.gbPack.Text = "打包";
			// 
			// chkPack
			// 
			this.chkPack.Location = new System.Drawing.Point(12, 18);
			this.chkPack.Name = "chkPack";
			this.chkPack.Size = new System.Drawing.Size(180, 22);
			this.chkPack.TabIndex = 0;
			this.chkPack.Text = "用WinRAR打包每个目录";
			// 
			// lblCompressLevel
			// 
			this.lblCompressLevel.Location = new System.Drawing.Point(220, 21);
			this.lblCompressLevel.Name = "lblCompressLevel";
			this.lblCompressLevel.Size = new System.Drawing.Size(80, 18);
			this.lblCompressLevel.TabIndex = 1;
			this.lblCompressLevel.Text = "压缩等级";
			// 
			// cmbCompressLevel
			// 
			this.cmbCompressLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCompressLevel.Items.AddRange(new object[] {"存储", "标准", "最好"});
			this.cmbCompressLevel.Location = new System.Drawing.Point(304, 18);
			this.cmbCompressLevel.Name = "cmbCompressLevel";
			this.cmbCompressLevel.Size = new System.Drawing.Size(104, 20);
			this.cmbCompressLevel.TabIndex = 2;
			this.cmbCompressLevel.SelectedIndex = 1;
			// 
			// lblRarPath
			// 
			this.lblRarPath.Location = new System.Drawing.Point(12, 49);
			this.lblRarPath.Name = "lblRarPath";
			this.lblRarPath.Size = new System.Drawing.Size(80, 18);
			this.lblRarPath.TabIndex = 3;
			this.lblRarPath.Text = "WinRAR路径";
			// 
			// tbRarPath
			// 
			this.tbRarPath.Location = new System.Drawing.Point(96, 46);
			this.tbRarPath.Name = "tbRarPath";
			this.tbRarPath.Size = new System.Drawing.Size(312, 21);
			this.tbRarPath.TabIndex = 4;
			// 
			// SettingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(436, 294);
			this.Controls.Add(this.gbPageOrder);
			this.Controls.Add(this.gbMode);
			this.Controls.Add(this.chkResize);
			this.Controls.Add(this.nudZoomWidth);
			this.Controls.Add(this.lblQuality);
			this.Controls.Add(this.nudQuality);
			this.Controls.Add(this.lblScale);
			this.Controls.Add(this.cmbScale);
			this.Controls.Add(this.chkDelSource);
			this.Controls.Add(this.chkWriteOver);
			this.Controls.Add(this.chkInclude);
			this.Controls.Add(this.chkReName);
			this.Controls.Add(this.gbPack);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SettingForm";
			this.ShowInTaskbar = false;
			this.Text = "参数设置";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SettingForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.nudZoomWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudQuality)).EndInit();
			this.gbPageOrder.ResumeLayout(false);
			this.gbMode.ResumeLayout(false);
			this.gbPack.ResumeLayout(false);
			this.gbPack.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		//用户关闭时只隐藏，保留设置，下次再显示
		private void SettingForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only a close started by the user is cancelled. Other reasons, such as an application
			// exit call or a Windows shutdown, fall through so the form really closes.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Hide();
			}
		}

		#region 参数信息
		public bool bPageOrderR2L
		{
			// Both page-order radio buttons sit in gbPageOrder, so false here means the
			// left-to-right choice is checked.
			get{return rbR2L.Checked;}
		}
		public bool bSinglePage
		{
			// The four mode radio buttons share gbMode, so at most one of bSinglePage,
			// bDoublePage, bAuto and bKeepSource is true at a time.
			get{return rbSinglePage.Checked;}
		}
		public bool bDoublePage
		{
			get{return rbDoublePage.Checked;}
		}
		public bool bAuto
		{
			get{return rbAuto.Checked;}
		}
		public bool bKeepSource
		{
			get{return rbKeepSource.Checked;}
		}
		public bool bResize
		{
			get{return chkResize.Checked;}
		}
		public int iZoomWidth
		{
			// The control limits this value to 1 through 4096, with a default of 480.
			get{return (int)nudZoomWidth.Value;}
		}
		public int iQuality
		{
			// The Minimum of 1 and the NumericUpDown's default Maximum of 100 keep this value
			// within 1 to 100.
			get{return (int)nudQuality.Value;}
		}
		public int iScale
		{
			// Maps the list index to degrees, since the items 0, 90, 180 and 270 sit at indexes 0
			// to 3. For example, index 2 gives 2 * 90 = 180.
			get{return cmbScale.SelectedIndex * 90;}
		}
		public bool bDelSource
		{
			get{return chkDelSource.Checked;}
		}
		public bool bWriteOver
		{
			get{return chkWriteOver.Checked;}
		}
		public bool bInclude
		{
			get{return chkInclude.Checked;}
		}
		public bool bReName
		{
			get{return chkReName.Checked;}
		}
		public bool bPack
		{
			get{return chkPack.Checked;}
		}
		public string strRarPath
		{
			// Returned exactly as typed, and empty if nothing was entered.
			get{return tbRarPath.Text;}
		}
		public int iCompressLevel
		{
			// Index into the three compression entries, ordered from store to best, so 0, 1 or 2,
			// with a default of 1.
			get{return cmbCompressLevel.SelectedIndex;}
		}
		#endregion
	}
}
