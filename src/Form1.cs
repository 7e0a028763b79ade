/*
 * Lets the user pick a source and a target folder, collects the image files under the source into
 * index-aligned source and target path lists, then converts each file on a BackgroundWorker by
 * copying or moving it, resizing it, or splitting a two-page spread into two JPEG files.
 * btnReadList_Click fills SourceFiles, TargetFiles and lbFileList and sets AllReady.
 * btnConvert_Click creates the queued target folders, Begin_Converter checks every pair on the UI
 * thread, and then backgroundWorker1_DoWork dispatches each file according to settings read live
 * from frmSF. The worker reports a percentage, 1000 for a new status line or 2000 to replace the
 * last line. With packing on, each finished target folder is handed to an external archiver
 * through RAR.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Comic2PSP
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnTarget;
		private System.Windows.Forms.TextBox tbTarget;
		private System.Windows.Forms.TextBox tbSource;
		private System.Windows.Forms.Button btnSource;
		private System.Windows.Forms.Button btnConvert;
		private System.Windows.Forms.Button btnAbout;
		private System.Windows.Forms.ListBox lbFileList;

		/// <summary>
		/// Set only by btnReadList_Click after a successful scan and cleared whenever tbTarget
		/// changes, so the lists cannot be converted against a target folder other than the one
		/// they were built for.
		/// </summary>
		private bool _bAllReady = false;
		/// <summary>
		/// Created once and reused for the form's lifetime; the getters below read it on each
		/// access, so the settings in force are the ones present when the conversion code runs.
		/// </summary>
		SettingForm frmSF = new SettingForm();

		/// <summary>
		/// Entry i here, entry i of _targetfiles and item i of lbFileList describe the same file;
		/// every delete or move below must edit all of them at the same index.
		/// </summary>
		protected List<string> _sourcefiles = new List<string>();
		protected List<string> _targetfiles = new List<string>();

		private System.Windows.Forms.Button btnDelSelected;
		private System.Windows.Forms.Button btnDelAll;
		private System.Windows.Forms.Button btnSettings;
		private System.Windows.Forms.Button btnReadList;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
        private BackgroundWorker backgroundWorker1;
        private ListBox lbStatus;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnTarget = new System.Windows.Forms.Button();
            this.tbTarget = new System.Windows.Forms.TextBox();
            this.tbSource = new System.Windows.Forms.TextBox();
            this.btnSource = new System.Windows.Forms.Button();
            this.btnConvert = new System.Windows.Forms.Button();
            this.btnAbout = new System.Windows.Forms.Button();
            this.lbFileList = new System.Windows.Forms.ListBox();
            this.btnDelSelected = new System.Windows.Forms.Button();
            this.btnDelAll = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnReadList = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.lbStatus = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(8, 343);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(340, 23);
            this.progressBar1.TabIndex = 32;
            // 
            // btnTarget
            // 
            this.btnTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTarget.Location = new System.Drawing.Point(356, 40);
            this.btnTarget.Name = "btnTarget";
            this.btnTarget.Size = new System.Drawing.Size(128, 23);
            this.btnTarget.TabIndex = 31;
            this.btnTarget.Text = "选择目标目录(&T)";
            this.btnTarget.Click += new System.EventHandler(this.btnTarget_Click);
            // 
            // tbTarget
            // 
            this.tbTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbTarget.Location = new System.Drawing.Point(8, 40);
            this.tbTarget.Name = "tbTarget";
            this.tbTarget.ReadOnly = true;
            this.tbTarget.Size = new System.Drawing.Size(340, 21);
            this.tbTarget.TabIndex = 30;
            this.tbTarget.TextChanged += new System.EventHandler(this.tbTarget_TextChanged);
            // 
            // tbSource
            // 
            this.tbSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSource.Location = new System.Drawing.Point(8, 8);
            this.tbSource.Name = "tbSource";
            this.tbSource.ReadOnly = true;
            this.tbSource.Size = new System.Drawing.Size(340, 21);
            this.tbSource.TabIndex = 28;
            // 
            // btnSource
            // 
            this.btnSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSource.Location = new System.Drawing.Point(356, 8);
            this.btnSource.Name = "btnSource";
            this.btnSource.Size = new System.Drawing.Size(128, 23);
            this.btnSource.TabIndex = 29;
            this.btnSource.Text = "选择来源目录(&S)";
            this.btnSource.Click += new System.EventHandler(this.btnSource_Click);
            // 
            // btnConvert
            // 
            this.btnConvert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConvert.Location = new System.Drawing.Point(356, 343);
            this.btnConvert.Name = "btnConvert";
            this.btnConvert.Size = new System.Drawing.Size(128, 23);
            this.btnConvert.TabIndex = 27;
            this.btnConvert.Text = "开始转换!(&B)";
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            // 
            // btnAbout
            // 
            this.btnAbout.Location = new System.Drawing.Point(356, 312);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(128, 23);
            this.btnAbout.TabIndex = 40;
            this.btnAbout.Text = "软件说明(&A)";
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // lbFileList
            // 
            this.lbFileList.FormattingEnabled = true;
            this.lbFileList.ItemHeight = 12;
            this.lbFileList.Location = new System.Drawing.Point(8, 67);
            this.lbFileList.Name = "lbFileList";
            this.lbFileList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbFileList.Size = new System.Drawing.Size(340, 268);
            this.lbFileList.TabIndex = 41;
            // 
            // btnDelSelected
            // 
            this.btnDelSelected.Location = new System.Drawing.Point(356, 109);
            this.btnDelSelected.Name = "btnDelSelected";
            this.btnDelSelected.Size = new System.Drawing.Size(128, 23);
            this.btnDelSelected.TabIndex = 42;
            this.btnDelSelected.Text = "删除选中项(&D)";
            this.btnDelSelected.Click += new System.EventHandler(this.btnDelSelected_Click);
            // 
            // btnDelAll
            // 
            this.btnDelAll.Location = new System.Drawing.Point(356, 138);
            this.btnDelAll.Name = "btnDelAll";
            this.btnDelAll.Size = new System.Drawing.Size(128, 23);
            this.btnDelAll.TabIndex = 43;
            this.btnDelAll.Text = "清除列表(&C)";
            this.btnDelAll.Click += new System.EventHandler(this.btnDelAll_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Location = new System.Drawing.Point(356, 283);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(128, 23);
            this.btnSettings.TabIndex = 44;
            this.btnSettings.Text = "参数设置(&S)";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnReadList
            // 
            this.btnReadList.Location = new System.Drawing.Point(356, 69);
            this.btnReadList.Name = "btnReadList";
            this.btnReadList.Size = new System.Drawing.Size(128, 23);
            this.btnReadList.TabIndex = 42;
            this.btnReadList.Text = "读出文件列表(&L)";
            this.btnReadList.Click += new System.EventHandler(this.btnReadList_Click);
            // 
            // btnUp
            // 
            this.btnUp.Location = new System.Drawing.Point(356, 176);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(128, 23);
            this.btnUp.TabIndex = 45;
            this.btnUp.Text = "选中项上移";
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Location = new System.Drawing.Point(356, 205);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(128, 23);
            this.btnDown.TabIndex = 46;
            this.btnDown.Text = "选中项下移";
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // lbStatus
            // 
            this.lbStatus.IntegralHeight = false;
            this.lbStatus.ItemHeight = 12;
            this.lbStatus.Location = new System.Drawing.Point(8, 372);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(476, 123);
            this.lbStatus.TabIndex = 47;
            this.lbStatus.UseTabStops = false;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(492, 507);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnDelAll);
            this.Controls.Add(this.btnReadList);
            this.Controls.Add(this.btnDelSelected);
            this.Controls.Add(this.lbFileList);
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnTarget);
            this.Controls.Add(this.tbTarget);
            this.Controls.Add(this.tbSource);
            this.Controls.Add(this.btnSource);
            this.Controls.Add(this.btnConvert);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "PSP Comic Converter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Windows Forms and its common dialogs, such as FolderBrowserDialog, need a
		/// single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		bool AllReady
		{
			get{return _bAllReady;}
			set{_bAllReady = value;}
		}

		#region 参数信息
		/// <summary>
		/// These getters pass straight through to the settings form with no caching.
		/// </summary>
		bool bPageOrderR2L
		{
			get{return this.frmSF.bPageOrderR2L;}
		}
		bool bSinglePage
		{
			get{return this.frmSF.bSinglePage;}
		}
		bool bDoublePage
		{
			get{return this.frmSF.bDoublePage;}
		}
		bool bResize
		{
			get{return this.frmSF.bResize;}
		}
		bool bAuto
		{
			get{return this.frmSF.bAuto;}
		}
		bool bDelSource
		{
			get{return this.frmSF.bDelSource;}
		}
		bool bWriteOver
		{
			get{return this.frmSF.bWriteOver;}
		}
		bool bInclude
		{
			get{return this.frmSF.bInclude;}
		}
		int iZoomWidth
		{
			get{return this.frmSF.iZoomWidth;}
		}
        internal int iQuality
        {
            get { return this.frmSF.iQuality; }
        }
		#endregion

		/// <summary>
		/// The setter appends the given items rather than replacing the list; ClearList is what
		/// empties it.
		/// </summary>
		protected List<string> SourceFiles
		{
			set{this._sourcefiles.AddRange(value);}
			get{return this._sourcefiles;}
		}
		protected List<string> TargetFiles
		{
			set{this._targetfiles.AddRange(value);}
			get{return this._targetfiles;}
		}
		#region 目录搜索参数
		/// <summary>
		/// A new array is built on each read; ValiFileType compares the lower-cased extension for
		/// exact equality, so any extension not listed here, ".jpeg" for example, is skipped.
		/// </summary>
		private string[] strFileType
		{
			get
			{
				string[] arr = new string[]{".jpg",".gif",".bmp",".png"};
				return arr;
			}
		}
		#endregion

		/// <summary>
		/// A trailing separator is appended because GetFileList builds target paths by removing the
		/// source root text from each full path. Choosing C:\comics gives "C:\comics\" and copies
		/// it into tbTarget, which also clears AllReady through tbTarget_TextChanged. A root such
		/// as D:\ already ends in a separator, so the target box is left unchanged in that case.
		/// </summary>
		private void btnSource_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();

			if(tbSource.Text != "")
			{
				dlg.SelectedPath = tbSource.Text;
			}

			if( dlg.ShowDialog() == DialogResult.OK )
			{
				tbSource.Text = dlg.SelectedPath;
				if(tbSource.Text[tbSource.Text.Length-1] != Path.DirectorySeparatorChar)
				{
					tbSource.Text += Path.DirectorySeparatorChar;
					tbTarget.Text = tbSource.Text;
				}
			}
		}

		/// <summary>
		/// Same as btnSource_Click, including the trailing separator, but it never touches the
		/// source box.
		/// </summary>
		private void btnTarget_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();

			if(tbTarget.Text != "")
			{
				dlg.SelectedPath = tbTarget.Text;
			}

			if( dlg.ShowDialog() == DialogResult.OK )
			{
				tbTarget.Text = dlg.SelectedPath;
				if(tbTarget.Text[tbTarget.Text.Length-1] != Path.DirectorySeparatorChar)
				{
					tbTarget.Text += Path.DirectorySeparatorChar;
				}
			}
		}

		private string GetLength8String(int number)
		{
			// For example 7 becomes "00000007"; PadLeft never shortens, so numbers above eight
			// digits come out longer.
			return number.ToString().PadLeft(8, '0');//把这个数扩展成8位，左边填0
		}

		/// <summary>
		/// The order matters: both checks, then a cleared status log, then folder creation, then
		/// controls are disabled before the pre-check starts the worker. If Begin_Converter returns
		/// early the worker is not busy and the controls are enabled again here; otherwise
		/// backgroundWorker1_RunWorkerCompleted enables them.
		/// </summary>
		private void btnConvert_Click(object sender, System.EventArgs e)
		{
			#region 检测
			if (lbFileList.Items.Count < 1)
			{
				MessageBox.Show("请先读取文件列表.");
				return;
			}
			if(AllReady == false)
			{
                MessageBox.Show(this, "未准备好进行转换，请重新读取文件列表！", "信息", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			#endregion
			this.lbStatus.Items.Clear();

			// Target subfolders were only recorded in arrDI during the scan, so they must exist
			// before any file is written into them.
			if(bInclude)
				CreateDir();

			CtrlStatus(false);
			Begin_Converter();
			CtrlStatus(!backgroundWorker1.IsBusy);
		}
		#region 列出文件列表.2.0
		/// <summary>
		/// 创建不存在的目录及子目录
		/// </summary>
		private void CreateDir()
		{
			// Folders that appeared since the scan are skipped rather than created again.
			foreach(string strTargetFile in arrDI)
			{
				if(!Directory.Exists(strTargetFile))
					Directory.CreateDirectory(strTargetFile);
			}
		}
		/// <summary>
		/// Target folders that did not exist when GetFileList ran; CreateDir reads it.
		/// </summary>
		private List<string> arrDI = new List<string>();

		/// <summary>
		/// Walks one folder level in case-insensitive name order and recurses into subfolders when
		/// bInclude is set, always passing the original roots. Example: source "C:\in\", target
		/// "D:\out\", file "C:\in\vol1\a.png" gives target "D:\out\vol1\a.png", or
		/// "D:\out\vol1\00000001.jpg" with renaming on. Each call starts its own counter at 1, so
		/// renamed files restart their numbering in every folder.
		/// </summary>
		private void GetFileList(FileSystemInfo[] FSInfo, string strSourceDir, string strTargetDir)
		{
			int iListNumber = 1;
			//按文件名排序，文件系统给出的顺序不一定有序
			Array.Sort(FSInfo, (a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
			foreach(FileSystemInfo FsInfo in FSInfo)
			{
				#region 是否包含子目录
				//目录加入预备列表
				if ( (FsInfo is DirectoryInfo) && (bInclude) )
				{
					DirectoryInfo subdir = (DirectoryInfo)FsInfo;
					// For the subfolder "C:\in\vol1" with the roots above this yields
					// "D:\out\vol1".
					string strNewDir = strTargetDir + subdir.FullName.Replace(strSourceDir, "");
					if (!Directory.Exists(strNewDir))
						arrDI.Add(strNewDir);

					//递归搜索
					GetFileList(subdir.GetFileSystemInfos(), strSourceDir, strTargetDir);
				}
				#endregion
				#region 由FileSystemInfo文件列表获取完整文件名和相对路径
				if (FsInfo is FileInfo)
				{
					FileInfo subfile = (FileInfo)FsInfo;
					string FileNameAndPath = strTargetDir + subfile.FullName.Replace(strSourceDir, "");
					// The extension is lower-cased first, so ".JPG" and ".jpg" both match.
					bool IsRightTypeFile = this.ValiFileType(subfile.Extension.ToLower());

					if (IsRightTypeFile)
					{
						// strFilePath is the target folder with a trailing separator, to which
						// either the numbered name or the original name is appended.
						int slashindex = FileNameAndPath.LastIndexOf(Path.DirectorySeparatorChar);
						string strFilePath = FileNameAndPath.Substring(0, slashindex) + Path.DirectorySeparatorChar;

						SourceFiles.Add(subfile.FullName);
						// Renamed targets always end in ".jpg"; otherwise the original file name
						// is kept, extension included.
						if ( frmSF.bReName )
							TargetFiles.Add(strFilePath + GetLength8String( iListNumber ) + ".jpg");
						else
							TargetFiles.Add(strFilePath + subfile.Name);
						// Only accepted image files advance the counter, so the numbering has no
						// gaps for skipped files or folders.
						iListNumber++;
					}
				}
				#endregion
			}
		}

		private bool ValiFileType(string strExtFileName)
		{			
			bool bExistInType = false;
			foreach ( string strType in strFileType )
			{
				if (strType.Equals(strExtFileName))
				{
					bExistInType = true;
					break;
				}
			}
			return bExistInType;
		}
		#endregion

		#region 主程序.2.0
		/// <summary>
		/// Checks every pair on the UI thread before anything is written, and starts the worker
		/// only if no check returns early. Ignore keeps the missing file in the lists handed to the
		/// worker. Only the primary target name is checked here; the "d" names written for the
		/// second half of a spread are checked later, inside SaveImage.
		/// </summary>
		private void Begin_Converter()
		{
			for(int i = 0; i < SourceFiles.Count; i++)
			{
				string strSourceFile = SourceFiles[i];
				string strTargetFile = TargetFiles[i];

				#region 检验文件存在
				if(!File.Exists(strSourceFile))
				{
					DialogResult dr = System.Windows.Forms.MessageBox.Show(this, string.Format("文件{0}不存在！", strSourceFile), "文件未找到", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Stop);
					if(dr == DialogResult.Abort)
					{
						System.Windows.Forms.MessageBox.Show(this, "转换中止！", "信息", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return;
					}
					else if(dr == DialogResult.Ignore)
					{
						continue;
					}
					else if(dr == DialogResult.Retry)
					{
						// The loop's i++ cancels this decrement, so the same file is checked again
						// after the user chooses Retry.
						i--;
						continue;
					}
				}
				#endregion
				#region 检验重名文件存在
				if( File.Exists(strTargetFile) && !bWriteOver )
				{
					MessageBox.Show(this, "当前选定的目标目录已经有同名文件，请选择其它目录。", "文件重名", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}
				#endregion
			}
			// The worker receives the same list objects rather than copies; the buttons that edit
			// them stay disabled until RunWorkerCompleted.
			List<string>[] arrStrList = new List<string>[2];
			arrStrList[0] = SourceFiles;
			arrStrList[1] = TargetFiles;
			backgroundWorker1.RunWorkerAsync(arrStrList);
		}

		/// <summary>
		/// 单页处理,bKeep控制要不要保留原比例
		/// </summary>
		/// <param name="strSourceFile"></param>
		/// <param name="strTargetFile"></param>
		private void procSinglePage(string strSourceFile, string strTargetFile, bool bKeep)
		{
			#region 设定来源文件信息
			// The output width is iZoomWidth, doubled when bKeep is set, and the height keeps the
			// aspect ratio with integer truncation. Example: 1200x1800 at iZoomWidth 480 gives
			// 480x720; a 2400x1800 spread with bKeep gives 960x720. For iScale 90 or 270 the image
			// is rotated, in opposite directions, and the output size is swapped to 720x480. For
			// 180 it is turned over with the size unchanged; any other value leaves it as is.
			Image sourceImg = Image.FromFile(strSourceFile);
			//判断是横向还是纵向缩放,保持缩放比例
			int iWidth = iZoomWidth;
			if (bKeep)
				iWidth = iZoomWidth * 2; //双页余留方式为单页宽度而不是单页的1/2
			
			int iHeight = sourceImg.Height * iWidth / sourceImg.Width;
            Rectangle WorkingRectangle = new Rectangle(0, 0, iWidth, iHeight);
			
			#region 图片效果
			if (frmSF.iScale > 0)
			{
				switch(frmSF.iScale)
				{
					case 90:
						sourceImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
						WorkingRectangle = new Rectangle(0, 0, iHeight, iWidth);
						break;
					case 270:
						sourceImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
						WorkingRectangle = new Rectangle(0, 0, iHeight, iWidth);
						break;
					case 180:
						sourceImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
						break;
				}
			}
			#endregion
			#endregion
			#region 处理
			// The Bitmap(Image, Size) constructor scales the rotated source into the working size,
			// and that bitmap is what gets saved.
			Bitmap targetImg = new Bitmap(sourceImg, new Size(WorkingRectangle.Width, WorkingRectangle.Height));
			Graphics grap = Graphics.FromImage(targetImg);
			grap.DrawImage(sourceImg, WorkingRectangle.Width, WorkingRectangle.Height);
            // SaveImage encodes as JPEG and disposes the bitmap it is given.
            SaveImage(targetImg, strTargetFile);
			#endregion
			#region 释放资源
			sourceImg.Dispose();
			targetImg.Dispose();
			#endregion
		}

		/// <summary>
		/// 双页处理
		/// </summary>
		/// <param name="strSourceFile"></param>
		/// <param name="strTargetFile"></param>
		private void procDoublePage(string strSourceFile, string strTargetFile)
		{
			#region 定义来源变量
			// Splits one spread into two files: the first is saved under strTargetFile and the
			// second under the same name with "d" before the last dot, for example 00000003.jpg
			// and 00000003d.jpg. Without bResize each half keeps its pixel size. With it each half
			// is iZoomWidth wide and the height is scaled as if the spread were twice that width:
			// 2400x1800 at 480 gives oHeight 1800*960/2400 = 720, so two 480x720 files.
			Image sourceImg = Image.FromFile(strSourceFile);
			int iSourWidth = sourceImg.Width;
			int iSourHeight = sourceImg.Height;
			int iRightHalfX = iSourWidth / 2 + 1;
			int iWidth, oHeight;
			//判断是缩放还是保留原始,计算输出图像的分辨率
			if (!bResize)
			{
				oHeight = iSourHeight;
				iWidth = iSourWidth / 2;
			}
			else
			{
				iWidth = iZoomWidth;
				oHeight = iSourHeight * (iZoomWidth * 2) / iSourWidth;
			}
			// Despite the names, srcRight covers the image's left half from x = 0, and srcLeft
			// starts one pixel past the centre (x = 1201 for a 2400-pixel width). Right-to-left
			// order saves the srcLeft half first; the other order saves srcRight first.
			Rectangle srcRight = new Rectangle(0, 0, iSourWidth / 2, iSourHeight);
			Rectangle srcLeft = new Rectangle(iRightHalfX, 0, iSourWidth / 2, iSourHeight);
            Rectangle desRec = new Rectangle(0, 0, iWidth, oHeight);
			#endregion

			#region 图片效果.2.0
			Bitmap outputImage;
			Graphics gg;
			// In the unrotated branches a full scaled copy is made first, and then the chosen
			// half, scaled into desRec, is drawn over it. In the rotated branches the roles of the
			// arguments swap: the rectangle named src... is the destination, and desRec selects
			// the region of the rotated image.
			if (bPageOrderR2L) //日式
			{
				if (frmSF.iScale > 0)
				{
					switch(frmSF.iScale)
					{
						case 90:
							sourceImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
							srcLeft = new Rectangle(0, 0, oHeight, iWidth);
							desRec = new Rectangle(0, 0, iSourHeight, iSourWidth/2);
							break;
						case 270:
							sourceImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            srcLeft = new Rectangle(0, 0, oHeight, iWidth);
                            desRec = new Rectangle(0, iSourWidth/2 - 1, iSourHeight, iSourWidth/2);
							break;
						case 180:
							sourceImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
							srcLeft = new Rectangle(0, 0, iWidth, oHeight);
							desRec = new Rectangle(0, 0, iSourWidth/2, iSourHeight);
							break;
					}
                    outputImage = new Bitmap(sourceImg, srcLeft.Width, srcLeft.Height);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, srcLeft, desRec, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile);
				}
				else
				{
					outputImage = new Bitmap(sourceImg, iWidth, oHeight);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, desRec, srcLeft, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile);
				}

				// The image is not rotated again here; the rotation applied above still holds, so
				// only the rectangles for the second half change.
				if (frmSF.iScale > 0)
				{
					switch(frmSF.iScale)
					{
						case 90:
                            srcLeft = new Rectangle(0, 0, oHeight, iWidth);
							desRec = new Rectangle(0, iSourWidth/2 - 1, iSourHeight, iSourWidth/2);
							break;
						case 270:
                            srcLeft = new Rectangle(0, 0, oHeight, iWidth);
                            desRec = new Rectangle(0, 0, iSourHeight, iSourWidth/2);
							break;
						case 180:
							desRec = new Rectangle(iSourWidth/2 - 1, 0, iSourWidth/2, iSourHeight);
							break;
					}
                    outputImage = new Bitmap(sourceImg, srcLeft.Width, srcLeft.Height);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, srcLeft, desRec, GraphicsUnit.Pixel);
					// The "d" name is built with LastIndexOf('.'), so the target must contain a
					// dot; renamed targets always end in ".jpg".
					SaveImage(outputImage, strTargetFile.Insert(strTargetFile.LastIndexOf('.'), "d"));
					gg.Dispose();
				}
				else
				{
					outputImage = new Bitmap(sourceImg, iWidth, oHeight);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, desRec, srcRight, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile.Insert(strTargetFile.LastIndexOf('.'), "d"));
				}
			}
			else //西式
			{
				if (frmSF.iScale > 0)
				{
					switch(frmSF.iScale)
					{
						case 90:
                            sourceImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            srcRight = new Rectangle(0, 0, oHeight, iWidth);
                            desRec = new Rectangle(0, iSourWidth/2 - 1, iSourHeight, iSourWidth/2);
							break;
						case 270:
							sourceImg.RotateFlip(RotateFlipType.Rotate90FlipNone);
							srcRight = new Rectangle(0, 0, oHeight, iWidth);
							desRec = new Rectangle(0, 0, iSourHeight, iSourWidth/2);
							break;
						case 180:
							sourceImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
							srcRight = new Rectangle(0, 0, iWidth, oHeight);
							desRec = new Rectangle(iSourWidth/2 - 1, 0, iSourWidth/2, iSourHeight);
							break;
					}
                    outputImage = new Bitmap(sourceImg, srcRight.Width, srcRight.Height);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, srcRight, desRec, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile);
				}
				else
				{
                    outputImage = new Bitmap(sourceImg, iWidth, oHeight);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, desRec, srcRight, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile);
				}

				if (frmSF.iScale > 0)
				{
					switch (frmSF.iScale)
					{
						case 90:
							srcLeft = new Rectangle(0, 0, oHeight, iWidth);
							desRec = new Rectangle(0, 0, iSourHeight, iSourWidth/2);
							break;
						case 270:
                            srcLeft = new Rectangle(0, 0, oHeight, iWidth);
							desRec = new Rectangle(0, iSourWidth/2 - 1, iSourHeight, iSourWidth/2);
							break;
						case 180:
							srcLeft = new Rectangle(0, 0, iWidth, oHeight);
							desRec = new Rectangle(0, 0, iSourWidth/2, iSourHeight);
							break;
					}
					outputImage = new Bitmap(sourceImg, srcLeft.Width, srcLeft.Height);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, srcLeft, desRec, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile.Insert(strTargetFile.LastIndexOf('.'), "d"));
					gg.Dispose();
				}
				else
				{
					outputImage = new Bitmap(sourceImg, iWidth, oHeight);
					gg = Graphics.FromImage(outputImage);
					gg.DrawImage(sourceImg, desRec, srcLeft, GraphicsUnit.Pixel);
					SaveImage(outputImage, strTargetFile.Insert(strTargetFile.LastIndexOf('.'), "d"));
				}
			}
			#endregion
			#region 释放资源
			sourceImg.Dispose();
			outputImage.Dispose();
			#endregion
		}
		#endregion

		/// <summary>
		/// The settings form is shown modeless and owned by this form; because it is reused,
		/// closing it must not dispose it before Form1_FormClosing runs.
		/// </summary>
		private void btnSettings_Click(object sender, System.EventArgs e)
		{
			frmSF.Show(this);
		}

		/// <summary>
		/// Both folders must be chosen. The old lists are cleared before scanning, so a second read
		/// replaces the previous entries rather than appending to them. AllReady is set only after
		/// the list box matches SourceFiles.
		/// </summary>
		private void btnReadList_Click(object sender, System.EventArgs e)
		{
			#region 检测
			if (tbSource.Text.Length == 0)
			{
				MessageBox.Show("请选择来源目录.");	
				btnSource.Focus();
				return;
			}
			if (tbTarget.Text.Length == 0)
			{
				MessageBox.Show("请选择目标目录.");
				btnTarget.Focus();
				return;
			}
			#endregion
			this.ClearList();

			string strSourceDir, strTargetDir;
			strSourceDir = tbSource.Text;
			strTargetDir = tbTarget.Text;
			
			DirectoryInfo MyDir = new DirectoryInfo(strSourceDir);
			this.GetFileList(MyDir.GetFileSystemInfos(), strSourceDir, strTargetDir);

			// The list box shows full source paths in exactly the order of SourceFiles, which is
			// what keeps the indexes used by the edit buttons aligned.
			foreach (string str in SourceFiles)
			{
				this.lbFileList.Items.Add(str);
			}

			progressBar1.Value = 0;
			AllReady = true;
		}

		private void ClearList()
		{
			lbFileList.Items.Clear();
			this.SourceFiles.Clear();
			this.TargetFiles.Clear();
		}

		private void tbTarget_TextChanged(object sender, System.EventArgs e)
		{
			AllReady = false;
		}

		private void btnDelSelected_Click(object sender, System.EventArgs e)
		{
			// SelectedItems enumerates in ascending order, so filling the array from the end
			// yields descending indexes; for selected indexes 1, 3 and 4 it holds [4, 3, 1].
			// Removing from the highest index down means no removal shifts an index still waiting
			// to be removed.
			int[] iSelectedIndice = new int[lbFileList.SelectedItems.Count];
			int iTemp = lbFileList.SelectedItems.Count - 1;
			foreach(object o in lbFileList.SelectedItems)
			{
				iSelectedIndice[iTemp] = lbFileList.Items.IndexOf(o);
				iTemp--;
			}
			foreach(int i in iSelectedIndice)
			{
				lbFileList.Items.RemoveAt(i);
				SourceFiles.RemoveAt(i);
				TargetFiles.RemoveAt(i);
			}
		}

		private void btnDelAll_Click(object sender, System.EventArgs e)
		{
			ClearList();
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			// The selected indexes are copied first because SetSelected changes the live
			// collection during the loop. They are handled in ascending order, and a selection
			// that includes the first row stops the whole move.
			foreach(int index in new System.Collections.ArrayList(lbFileList.SelectedIndices))
			{
				if(index==0) return;

				object selItem = lbFileList.Items[index];
				lbFileList.Items[index] = lbFileList.Items[index-1];
				lbFileList.Items[index-1] = selItem;

				string selsourceitem = this.SourceFiles[index];
				this.SourceFiles[index] = this.SourceFiles[index-1];
				this.SourceFiles[index-1] = selsourceitem;
				//不改名时目标文件名随源文件
				if (!frmSF.bReName)
				{
					string seltargetitem = this.TargetFiles[index];
					this.TargetFiles[index] = this.TargetFiles[index-1];
					this.TargetFiles[index-1] = seltargetitem;
				}

				this.lbFileList.SetSelected(index-1, true);
				this.lbFileList.SetSelected(index, false);
			}
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			// Working from the last selected index upward keeps a moved item from landing on a
			// selected neighbour not yet processed; a selection that includes the last row stops
			// the whole move.
			for (int i = lbFileList.SelectedIndices.Count - 1; i >= 0; i--)
			{
				int iSelectedItemIndex = lbFileList.SelectedIndices[i];
				if(lbFileList.SelectedIndices[i]==lbFileList.Items.Count-1) return;

				object selitem = lbFileList.Items[iSelectedItemIndex];
				lbFileList.Items[iSelectedItemIndex] = lbFileList.Items[iSelectedItemIndex + 1];
				lbFileList.Items[iSelectedItemIndex + 1] = selitem;

				string selsourceitem = SourceFiles[iSelectedItemIndex];
				SourceFiles[iSelectedItemIndex] = this.SourceFiles[iSelectedItemIndex + 1];
				SourceFiles[iSelectedItemIndex + 1] = selsourceitem;
				if (!frmSF.bReName)
				{
					string seltargetitem = TargetFiles[iSelectedItemIndex];
					TargetFiles[iSelectedItemIndex] = TargetFiles[iSelectedItemIndex + 1];
					TargetFiles[iSelectedItemIndex + 1] = seltargetitem;
				}

				lbFileList.SetSelected(iSelectedItemIndex + 1, true);
				lbFileList.SetSelected(iSelectedItemIndex, false);
			}
		}

		/// <summary>
		/// lbFileList itself stays enabled, so only the buttons guard the shared lists during a
		/// conversion.
		/// </summary>
		private void CtrlStatus(bool status)
		{
			btnConvert.Enabled = status;
			btnSource.Enabled = status;
			btnTarget.Enabled = status;
			btnDelAll.Enabled = status;
			btnDelSelected.Enabled = status;
			btnReadList.Enabled = status;
			btnSettings.Enabled = status;
			btnUp.Enabled = status;
			btnDown.Enabled = status;
		}

		/// <summary>
		/// Always encodes as JPEG at iQuality, whatever extension strFileName has, and disposes bmp
		/// afterwards, so callers must not use the bitmap after this call. An existing file without
		/// overwrite raises IOException, which in the worker ends DoWork and surfaces as e.Error in
		/// RunWorkerCompleted.
		/// </summary>
		private void SaveImage(Bitmap bmp, string strFileName)
		{
			if(File.Exists(strFileName) && !bWriteOver)
			{
				MessageBox.Show(this, "当前选定的目标目录已经有同名文件，请选择其它目录。", "文件重名", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				throw new IOException(string.Format("文件{0}已存在！", strFileName));
			}
			//参考：
			//http://msdn.microsoft.com/netframework/programming/classlibraries/gdi/serialize.aspx#QualityGif
			System.Drawing.Imaging.ImageCodecInfo ici = GetEncoderInfo("image/jpeg");
			System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
			System.Drawing.Imaging.EncoderParameter myEncoderParameter;
			System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
            myEncoderParameter = new System.Drawing.Imaging.EncoderParameter(myEncoder, (long)iQuality);
			myEncoderParameters.Param[0] = myEncoderParameter;
			bmp.Save(strFileName, ici, myEncoderParameters);
			bmp.Dispose();
		}

		private void btnAbout_Click(object sender, System.EventArgs e)
		{
			AboutBox1 ab1 = new AboutBox1();
			ab1.Show();
		}

		/// <summary>
		/// Searches the installed encoders for an exact MIME type match and returns null when none
		/// matches.
		/// </summary>
		private static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
		{
		    int j;
		    System.Drawing.Imaging.ImageCodecInfo[] encoders;
		    encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
		    for(j = 0; j < encoders.Length; ++j)
		    {
		        if(encoders[j].MimeType == mimeType)
		            return encoders[j];
		    }
		    return null;
		}

        /// <summary>
        /// Runs on the worker thread and reaches the UI only through ReportProgress. With packing
        /// on, CurrentTargetDir tracks the folder of the current target; when the folder changes,
        /// the previous one is packed with the accumulated FileList, and the last folder is packed
        /// after the loop.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            List<string>[] arrStrList = (List<string>[])e.Argument;
            List<string> _currentSourceFiles = arrStrList[0];
            List<string> _currentTargetFiles = arrStrList[1];
            string CurrentTargetDir = "";
            string RarPath, Rarname;
            string FileList = "";
            bool AfterRAR;
            string str = "";

            for (int i = 0; i < _currentSourceFiles.Count; i++)
            {
                string strSourceFile = _currentSourceFiles[i];
                string strTargetFile = _currentTargetFiles[i];

                #region 生成文件list
                if (frmSF.bPack)
                {
                    if (CurrentTargetDir == "")
                        CurrentTargetDir = strTargetFile.Replace(Path.GetFileName(strTargetFile), "");

                    #region 打包清除
                    if (CurrentTargetDir != strTargetFile.Replace(Path.GetFileName(strTargetFile), ""))
                    {
                        str = "正在打包" + CurrentTargetDir + "......";
                        (sender as BackgroundWorker).ReportProgress(1000, str);
                        // With CurrentTargetDir "D:\out\vol1\" the trailing separator makes both
                        // GetParent and GetDirectoryName return "D:\out\vol1".
                        RarPath = Directory.GetParent(CurrentTargetDir).FullName;
                        Rarname = Path.GetDirectoryName(CurrentTargetDir);
                        AfterRAR = this.RAR(CurrentTargetDir, RarPath, Rarname, FileList);
                        if (AfterRAR)
                        {
                            str += "OK!";
                        }
                        else
                        {
                            str += "打包失败，请手动操作。";
                        }
                        (sender as BackgroundWorker).ReportProgress(2000, str);
                        FileList = "";
                        CurrentTargetDir = strTargetFile.Replace(Path.GetFileName(strTargetFile), "");
                    }
                    #endregion
                    // Each target is passed to the archiver as a quoted "-n" argument; split
                    // spreads add their "d" file below.
                    FileList += " \"-n" + strTargetFile + "\"";
                }
                #endregion
                #region 转换
                str = "正在处理" + strSourceFile + "......";
                (sender as BackgroundWorker).ReportProgress(1000, str);
                // Single-page mode without resizing moves or copies the file unchanged and writes
                // nothing when source and target are the same path. This branch reports neither a
                // percentage nor the OK suffix, so the bar stays at zero.
                if (bSinglePage && !bResize)
                {
                    if (bDelSource && (strSourceFile != strTargetFile))
                        File.Move(strSourceFile, strTargetFile);
                    else if (strSourceFile != strTargetFile)
                        File.Copy(strSourceFile, strTargetFile, bWriteOver);
                }
                else
                {
                    //单页宽12的修整版
                    if (bSinglePage)
                    {
                        procSinglePage(strSourceFile, strTargetFile, false);
                    }
                    //双页宽12的修整版
                    else if (bDoublePage)
                    {
                        procDoublePage(strSourceFile, strTargetFile);
                        if (frmSF.bPack)
                            FileList += " \"-n" + strTargetFile.Insert(strTargetFile.LastIndexOf('.'), "d") + "\"";
                    }
                    //换进来的是双页时单页宽12，换进来的是单页就任其自然
                    else if (bAuto)
                    {
                        // The image is loaded only to measure it and is disposed before
                        // processing, because Image.FromFile keeps the file open until disposal.
                        // Portrait or square pages are resized or copied; landscape pages are
                        // split.
                        Image sourceImg = Image.FromFile(strSourceFile);
                        //参考尺寸
                        int iTestHeight = sourceImg.Height;
                        int iTestWidth = sourceImg.Width;
                        sourceImg.Dispose();
                        if (iTestHeight >= iTestWidth)
                        {
                            if (bResize)
                            {
                                procSinglePage(strSourceFile, strTargetFile, false);
                            }
                            else if (strSourceFile != strTargetFile)
                            {
                                File.Copy(strSourceFile, strTargetFile, bWriteOver);
                            }
                        }

                        if (iTestHeight < iTestWidth)
                        {
                            procDoublePage(strSourceFile, strTargetFile);
                            if (frmSF.bPack)
                                FileList += " \"-n" + strTargetFile.Insert(strTargetFile.LastIndexOf('.'), "d") + "\"";
                        }
                    }
                    //保留源文件比例
                    else if (frmSF.bKeepSource)
                    {
                        // Same measuring as the automatic mode, but a landscape page stays one
                        // image at twice iZoomWidth instead of being split.
                        Image sourceImg = Image.FromFile(strSourceFile);
                        //参考尺寸
                        int iTestHeight = sourceImg.Height;
                        int iTestWidth = sourceImg.Width;
                        sourceImg.Dispose();
                        if (iTestHeight >= iTestWidth)
                        {
                            if (bResize)
                            {
                                procSinglePage(strSourceFile, strTargetFile, false);
                            }
                            else if (strSourceFile != strTargetFile)
                            {
                                File.Copy(strSourceFile, strTargetFile, bWriteOver);
                            }
                        }

                        if (iTestHeight < iTestWidth)
                        {
                            procSinglePage(strSourceFile, strTargetFile, true);
                        }
                    }
                    //删除源文件
                    if (bDelSource && (strSourceFile != strTargetFile))
                    {
                        File.Delete(strSourceFile);
                    }

                    // Example: the third of four files gives (3 / 4) * 100 = 75.
                    int iPercent = Convert.ToInt32((Convert.ToDouble(i + 1) / Convert.ToDouble(_currentSourceFiles.Count)) * 100);
                    if (iPercent > 100)
                    {
                        iPercent = 100;
                    }
                    (sender as BackgroundWorker).ReportProgress(iPercent);

                    // Appended to the "processing" text, so code 2000 replaces that status line
                    // with the same text plus the suffix.
                    str += "OK!";
                    (sender as BackgroundWorker).ReportProgress(2000, str);
                }
                #endregion
            }
            if (frmSF.bPack)
            {
                str = "正在打包" + CurrentTargetDir + "......";
                (sender as BackgroundWorker).ReportProgress(1000, str);
                // For "D:\out\vol1\" GetParent yields "D:\out\vol1" and .Parent yields "D:\out".
                // The substring steps cut the last segment, "vol1", as the archive name: the text
                // without its final two characters is "D:\out\vol", whose last separator is at
                // index 6, so 4 characters are taken from index 7.
                RarPath = Directory.GetParent(CurrentTargetDir).Parent.FullName;
                int beginIndex = CurrentTargetDir.Substring(0, CurrentTargetDir.Length - 2).LastIndexOf(Path.DirectorySeparatorChar);
                Rarname = CurrentTargetDir.Substring(beginIndex + 1, CurrentTargetDir.Length - 2 - beginIndex);
                AfterRAR = this.RAR(CurrentTargetDir, RarPath, Rarname, FileList);
                if (AfterRAR)
                {
                    str += "OK!";
                }
                else
                {
                    str += "打包失败，请手动操作。";
                }
                (sender as BackgroundWorker).ReportProgress(2000, str);
            }
        }

        /// <summary>
        /// Runs on the UI thread. Values up to 100 drive the progress bar. 1000 appends a status
        /// line and any other larger value replaces the last one, and selecting the last line
        /// scrolls it into view.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage > 100)
            {
                if (e.ProgressPercentage == 1000)
                    lbStatus.Items.Add(e.UserState);
                else
                {
                    lbStatus.Items.RemoveAt(lbStatus.Items.Count - 1);
                    lbStatus.Items.Add(e.UserState);
                }
                lbStatus.SelectedIndex = lbStatus.Items.Count - 1;
            }
            else
                progressBar1.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// The controls come back in every outcome. The completion message appears only when the
        /// bar moved, which the copy-only mode never causes.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CtrlStatus(true);
            if (e.Error != null)
                MessageBox.Show(this, "转换中止！" + Environment.NewLine + e.Error.Message, "信息", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            else if (progressBar1.Value > 0)
            {
                progressBar1.Value = 100;
                MessageBox.Show(this, "转换完成！", "完成", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 打包RAR
        /// </summary>
        /// <param name="path">目标文件列表</param>
        /// <param name="rarPath">rar文件路径</param>
        /// <param name="rarName">rar文件名</param>
        public bool RAR(string path, string rarPath, string rarName, string filelist)
        {
            // Packs the .jpg files of one folder with the archiver named in the settings, running
            // it hidden and waiting for it to exit; the result is true only on exit code 0.
            // Exceptions are passed on to the caller, which in DoWork ends the conversion.
            bool result = false;
            string cmd, WinrPath, compressionRate;
            try
            {
                WinrPath = frmSF.strRarPath;
                // Without an archiver path nothing is run; the caller logs the packing as failed
                // and carries on.
                if (WinrPath.Trim().Equals(string.Empty))
                {
                    MessageBox.Show(this, "未能正确获取WINRAR可执行文件路径。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
                Directory.CreateDirectory(path);

                #region 压缩等级
                // Level 0 maps to "-m0", 2 to "-m5", and 1 or any other value to "-m3".
                switch (frmSF.iCompressLevel)
                {
                    case 0:
                        compressionRate = "-m0";
                        break;
                    case 2:
                        compressionRate = "-m5";
                        break;
                    case 1:
                    default:
                        compressionRate = "-m3";
                        break;
                }
                #endregion

                #region 必须是jpg文件，临时文件
                // A temporary text file is written in rarPath, named in the command line, and
                // deleted after the archiver exits.
                using (StreamWriter sr = File.CreateText(rarPath + Path.DirectorySeparatorChar + "copyright.txt"))
                {
                    sr.WriteLine("PSP Comic Converter");
                }
                #endregion
                cmd = string.Format("a \"{0}\" \"{1}*.jpg\" -df -ep -s- {2} -scuc -zcopyright.txt {3}", rarName, path, compressionRate, filelist);

                #region 打包
                System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo();
                StartInfo.FileName = WinrPath;
                StartInfo.Arguments = cmd;
                StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                // rarPath is the working directory, so a relative rarName and the temporary file
                // resolve there.
                StartInfo.WorkingDirectory = rarPath;
                System.Diagnostics.Process pro = new System.Diagnostics.Process();
                pro.StartInfo = StartInfo;
                pro.Start();
                pro.WaitForExit();
                if (pro.ExitCode == 0)
                {
                    result = true;
                }
                pro.Close();
                #endregion
                File.Delete(rarPath + Path.DirectorySeparatorChar + "copyright.txt");
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The settings form is reused rather than closed with its owner, so it is closed and
            // disposed explicitly here.
            this.frmSF.Close();
            this.frmSF.Dispose();
            e.Cancel = false;
        }
	}
}
