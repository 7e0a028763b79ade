/*
 * Drives the converter's main window as a user would, by clicking its buttons and setting the
 * controls of its settings window, and then checks the list contents and the output files. Each
 * test builds page images in a fresh temporary folder, reads them into the list and converts them.
 * A Windows Forms timer on the test thread answers each built-in dialog with its default button
 * and records any message box text, so modal dialogs never block a test. Later asserts search that
 * recorded text. Tests run one at a time because all of them share the global set of open forms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Comic2PSP.Tests
{
	/// <summary>
	/// 像用户一样操作 Form1：点按钮、在参数设置窗口里设置；弹出的对话框由计时器按“确定”
	/// </summary>
	public class Form1Tests : IDisposable
	{
		private readonly Form1 form;
		private readonly SettingForm frmSF;
		/// <summary>
		/// A random folder under the temp path, created per test instance and deleted in Dispose,
		/// so tests never see each other's files.
		/// </summary>
		private readonly string strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		/// <summary>
		/// Collects message box texts in the order they appeared; Said searches it.
		/// </summary>
		private readonly List<string> messages = new List<string>();
		private readonly System.Windows.Forms.Timer answerTimer = new System.Windows.Forms.Timer();

		public Form1Tests()
		{
			// BackgroundWorker captures the current synchronization context when it starts, so its
			// completion events are posted back to this thread and handled while ConvertAndWait
			// pumps messages.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			Directory.CreateDirectory(Path.Combine(strDir, "src"));
			form = new Form1();
			frmSF = Get<SettingForm>(form, "frmSF");
			form.Show();
			answerTimer.Interval = 50;
			// Ticks run only while messages are pumped, which happens inside a modal dialog's own
			// loop or in ConvertAndWait.
			answerTimer.Tick += delegate { AnswerDialogs(); };
			answerTimer.Start();
		}

		public void Dispose()
		{
			answerTimer.Stop();
			form.Close();
			// Also disposes the settings and about windows, so the next test starts with no open
			// forms.
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				f.Dispose();
			Directory.Delete(strDir, true);
		}

		#region 辅助
		private static T Get<T>(object o, string strName)
		{
			// Reads a private instance field by name; a wrong name makes GetField return null and
			// the call throws.
			return (T)o.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		//记下消息框的文字，按下默认按钮（消息框、选择目录对话框）
		private void AnswerDialogs()
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
			{
				// Only forms defined in the Windows Forms library itself that have a default
				// button are answered; the app's own windows are left alone.
				if (f.GetType().Assembly != typeof(Form).Assembly || f.AcceptButton == null)
					continue;
				// Only message boxes are expected to have this private field, so folder dialogs
				// are clicked without being recorded.
				FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (fi != null)
					lock (messages) messages.Add((string)fi.GetValue(f));
				((Button)f.AcceptButton).PerformClick();
			}
		}

		private bool Said(string strMessage)
		{
			// Prefix match, so a message that carries extra trailing text still counts.
			lock (messages) return messages.Any(m => m.StartsWith(strMessage));
		}

		private void Click(string strButton)
		{
			Get<Button>(form, strButton).PerformClick();
		}

		private void Check(string strControl, bool bChecked)
		{
			Get<CheckBox>(frmSF, strControl).Checked = bChecked;
		}

		private string Dir(string strName)
		{
			return Path.Combine(strDir, strName);
		}

		//左半红、右半蓝、顶部一条黑带的页面
		private void Page(string strFile, int iWidth, int iHeight)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Dir(strFile)));
			using (Bitmap bmp = new Bitmap(iWidth, iHeight))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.FillRectangle(Brushes.Red, 0, 0, iWidth / 2, iHeight);
				// The right half takes the leftover column for odd widths: width 801 gives 400 red
				// and 401 blue.
				g.FillRectangle(Brushes.Blue, iWidth / 2, 0, iWidth - iWidth / 2, iHeight);
				// The band's height is a tenth of the page height, so the side it ends up on shows
				// how a page was rotated.
				g.FillRectangle(Brushes.Black, 0, 0, iWidth, iHeight / 10);
				bmp.Save(Dir(strFile));
			}
		}

		//用选择目录对话框选来源目录（目标目录随之），再读出文件列表
		private void ReadList(string strSource, string strTarget)
		{
			Directory.CreateDirectory(Dir(strTarget));
			Get<TextBox>(form, "tbSource").Text = Dir(strSource);
			// Clicking the browse button opens a folder dialog that the timer accepts, so the path
			// typed above is kept.
			Click("btnSource");
			// When the target equals the source, the target box is left to follow the source.
			if (strTarget != strSource)
			{
				Get<TextBox>(form, "tbTarget").Text = Dir(strTarget);
				Click("btnTarget");
			}
			Click("btnReadList");
		}

		//转换中按钮不可用，转换结束后可用；再看结束时的消息
		private void ConvertAndWait(string strEnd = "转换完成！")
		{
			Click("btnConvert");
			// Checked straight after the click: a disabled list button shows that the conversion
			// is running.
			Assert.False(Get<Button>(form, "btnUp").Enabled);
			DateTime end = DateTime.Now.AddSeconds(60);
			// Waits up to 60 seconds for the convert button to come back; a timeout fails later at
			// the message check rather than here.
			while (!Get<Button>(form, "btnConvert").Enabled && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// Pass null when the run ends with no message to check.
			if (strEnd != null)
				Assert.True(Said(strEnd));
		}

		//尺寸、中心的颜色(哪一半)、黑带在哪一边
		private string Look(string strFile)
		{
			using (Bitmap bmp = new Bitmap(Dir(strFile)))
			{
				int w = bmp.Width, h = bmp.Height;
				// The centre pixel tells which half of the source ended up in this file.
				Color c = bmp.GetPixel(w / 2, h / 2);
				string strBand = "";
				foreach (KeyValuePair<string, Point> side in new Dictionary<string, Point> {
					{ "top", new Point(w / 2, 2) }, { "bottom", new Point(w / 2, h - 3) },
					{ "left", new Point(2, h / 2) }, { "right", new Point(w - 3, h / 2) } })
				{
					// Probes are 2 pixels in from the middle of each edge. Red and blue have a
					// brightness of 0.5 and black has 0, so 0.2 tells the band apart even after
					// JPEG compression.
					if (bmp.GetPixel(side.Value.X, side.Value.Y).GetBrightness() < 0.2)
						strBand += side.Key;
				}
				// For example, "240x360 blue top" means the right half, unrotated.
				return string.Format("{0}x{1} {2} {3}", w, h, c.R > c.B ? "red" : "blue", strBand);
			}
		}

		private string Outputs(string strTarget)
		{
			// Sorted by full path, giving for example "00000001.jpg 240x360, 00000001d.jpg
			// 240x360".
			return string.Join(", ", Directory.GetFiles(Dir(strTarget)).OrderBy(f => f).Select(f =>
			{
				using (Image img = Image.FromFile(f))
					return Path.GetFileName(f) + " " + img.Width + "x" + img.Height;
			}));
		}
		#endregion

		[Fact]
		public void Form1_OpensSettingsAgainAfterCloseAndAbout()
		{
			Assert.Equal("PSP Comic Converter", form.Text);
			Assert.NotNull(form.Icon);

			Click("btnSettings");
			Assert.True(frmSF.Visible);
			frmSF.Close();
			Assert.False(frmSF.Visible);
			Click("btnSettings");
			Assert.True(frmSF.Visible);

			Click("btnAbout");
			Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is AboutBox1 && f.Visible);
		}

		[Fact]
		public void ReadFileList_NameOrderOnlyImagesNumberedPerFolder()
		{
			Click("btnReadList");
			// With no source folder chosen, reading is refused and the list stays empty.
			Assert.True(Said("请选择来源目录."));
			Assert.Empty(Get<ListBox>(form, "lbFileList").Items);

			Page("src/03.jpg", 30, 40);
			Page("src/01.png", 30, 40);
			File.WriteAllText(Dir("src/notes.txt"), "");
			Page("src/02.bmp", 30, 40);
			Page("src/sub/b.gif", 30, 40);
			Page("src/sub/a.jpg", 30, 40);
			Check("chkInclude", true);
			ReadList("src", "dst");

			// Sorted by name, the text file is skipped, and the subfolder is included because
			// chkInclude is set.
			string[] arrSource = { "src/01.png", "src/02.bmp", "src/03.jpg", "src/sub/a.jpg", "src/sub/b.gif" };
			Assert.Equal(arrSource.Select(Dir), Get<ListBox>(form, "lbFileList").Items.Cast<string>());
			Assert.Equal(arrSource.Select(Dir), Get<List<string>>(form, "_sourcefiles"));
			// Target names restart at 00000001 in each folder and always end in .jpg.
			string[] arrTarget = { "dst/00000001.jpg", "dst/00000002.jpg", "dst/00000003.jpg", "dst/sub/00000001.jpg", "dst/sub/00000002.jpg" };
			Assert.Equal(arrTarget.Select(Dir), Get<List<string>>(form, "_targetfiles"));
		}

		[Fact]
		public void ListEdits_KeepListAndFilesAligned()
		{
			foreach (string strName in new[] { "1", "2", "3", "4" })
				Page("src/" + strName + ".png", 30, 40);
			ReadList("src", "src");
			ListBox lbFileList = Get<ListBox>(form, "lbFileList");
			List<string> SourceFiles = Get<List<string>>(form, "_sourcefiles");
			Action<string, int, string> edit = (strButton, iIndex, strExpected) =>
			{
				lbFileList.ClearSelected();
				lbFileList.SetSelected(iIndex, true);
				Click(strButton);
				string strNames = string.Concat(SourceFiles.Select(Path.GetFileNameWithoutExtension));
				Assert.Equal(strExpected, strNames);
				Assert.Equal(SourceFiles, lbFileList.Items.Cast<string>());
			};

			// Starting from 1234: deleting index 1 gives 134, moving index 2 up gives 143, and
			// moving index 0 down gives 413.
			edit("btnDelSelected", 1, "134");
			Assert.Equal(3, Get<List<string>>(form, "_targetfiles").Count);
			edit("btnUp", 2, "143");
			edit("btnDown", 0, "413");
			Click("btnDelAll");
			Assert.Empty(lbFileList.Items);
			Assert.Empty(SourceFiles);
			Assert.Empty(Get<List<string>>(form, "_targetfiles"));

			//不改名时目标文件随源文件移动
			Check("chkReName", false);
			Click("btnReadList");
			// With renaming off and the target equal to the source, the re-read list is 1234;
			// moving index 1 up gives 2134, and each target path equals its source path.
			edit("btnUp", 1, "2134");
			Assert.Equal(SourceFiles, Get<List<string>>(form, "_targetfiles"));
		}

		[Fact]
		public void Pack_OneArchivePerFolderWithItsPages()
		{
			Page("src/a.png", 30, 40);
			Page("src/b.png", 30, 40);
			Page("src/vol1/c.png", 30, 40);
			Page("src/vol2/d.png", 30, 40);
			Check("chkInclude", true);
			Check("chkPack", true);
			Get<TextBox>(frmSF, "tbRarPath").Text = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/rar"));
			ReadList("src", "dst");
			ConvertAndWait();

			// Each folder's pages go into an archive named after that folder and placed beside it.
			// The archives are opened as zip files, and no loose page is left behind.
			foreach (string strArchive in new[] { "dst.rar", "dst/vol1.rar", "dst/vol2.rar" })
			{
				using (ZipArchive zip = ZipFile.OpenRead(Dir(strArchive)))
				{
					string strExpected = strArchive == "dst.rar" ? "00000001.jpg 00000002.jpg" : "00000001.jpg";
					Assert.Equal(strExpected, string.Join(" ", zip.Entries.Select(en => en.FullName)));
				}
			}
			Assert.Empty(Directory.GetFiles(Dir("dst"), "*.jpg", SearchOption.AllDirectories));
		}

		[Fact]
		public void Pack_WithoutOrFailingRar_ReportsFailure()
		{
			Page("src/a.png", 30, 40);
			Check("chkPack", true);
			ReadList("src", "dst");
			ConvertAndWait();

			Assert.True(Said("未能正确获取WINRAR可执行文件路径。"));
			Assert.EndsWith("打包失败，请手动操作。", (string)Get<ListBox>(form, "lbStatus").Items.Cast<object>().Last());

			//打包程序出错退出
			Get<TextBox>(frmSF, "tbRarPath").Text = "/bin/false";
			Check("chkWriteOver", true);
			// The first run already wrote 00000001.jpg, so overwrite must be on for the second run
			// to reach the packing step.
			ConvertAndWait();
			Assert.EndsWith("打包失败，请手动操作。", (string)Get<ListBox>(form, "lbStatus").Items.Cast<object>().Last());
		}

		[Fact]
		public void Convert_DoublePages_SplitIntoRightThenLeftHalf()
		{
			Page("src/a.png", 800, 600);
			Get<RadioButton>(frmSF, "rbDoublePage").Checked = true;
			Get<NumericUpDown>(frmSF, "nudZoomWidth").Value = 240;
			ReadList("src", "dst");
			ConvertAndWait();

			// 800x600 splits into two 400x600 halves scaled to width 240, giving 240x360. The
			// right (blue) half comes first and the second half gets the "d" suffix.
			Assert.Equal("240x360 blue top", Look("dst/00000001.jpg"));
			Assert.Equal("240x360 red top", Look("dst/00000001d.jpg"));
		}

		[Theory]
		[InlineData("rbR2L", 1, "360x240 blue left", "360x240 red left")]
		[InlineData("rbR2L", 2, "240x360 blue bottom", "240x360 red bottom")]
		[InlineData("rbR2L", 3, "360x240 blue right", "360x240 red right")]
		[InlineData("rbL2R", 0, "240x360 red top", "240x360 blue top")]
		[InlineData("rbL2R", 1, "360x240 red left", "360x240 blue left")]
		[InlineData("rbL2R", 2, "240x360 red bottom", "240x360 blue bottom")]
		[InlineData("rbL2R", 3, "360x240 red right", "360x240 blue right")]
		public void Convert_DoublePages_OrderAndRotation(string strOrder, int iScaleIndex, string strFirst, string strSecond)
		{
			Page("src/a.png", 800, 600);
			Get<RadioButton>(frmSF, strOrder).Checked = true;
			Get<RadioButton>(frmSF, "rbDoublePage").Checked = true;
			Get<NumericUpDown>(frmSF, "nudZoomWidth").Value = 240;
			// Index 1 moves the top band to the left, which is a quarter turn anticlockwise, index
			// 2 moves it to the bottom, and index 3 moves it to the right; the width and height
			// swap for the odd indexes.
			Get<ComboBox>(frmSF, "cmbScale").SelectedIndex = iScaleIndex;
			ReadList("src", "dst");
			ConvertAndWait();

			Assert.Equal(strFirst, Look("dst/00000001.jpg"));
			Assert.Equal(strSecond, Look("dst/00000001d.jpg"));
		}

		[Theory]
		[InlineData("rbAuto", "00000001.jpg 240x360, 00000001d.jpg 240x360, 00000002.jpg 240x320")]
		[InlineData("rbKeepSource", "00000001.jpg 480x360, 00000002.jpg 240x320")]
		public void Convert_Modes_WideAndTallPages(string strMode, string strExpected)
		{
			Page("src/1wide.png", 800, 600);
			Page("src/2tall.png", 300, 400);
			Get<RadioButton>(frmSF, strMode).Checked = true;
			Get<NumericUpDown>(frmSF, "nudZoomWidth").Value = 240;
			ReadList("src", "dst");
			ConvertAndWait();

			Assert.Equal(strExpected, Outputs("dst"));
		}

		[Fact]
		public void Convert_DelSource_RemovesSources()
		{
			Page("src/a.png", 800, 600);
			Page("src/b.png", 300, 400);
			Check("chkDelSource", true);
			ReadList("src", "dst");
			ConvertAndWait();

			Assert.Empty(Directory.GetFiles(Dir("src")));
			// Three outputs: both halves of the wide page plus the tall page.
			Assert.Equal(3, Directory.GetFiles(Dir("dst")).Length);
		}

		[Fact]
		public void Convert_RefusesEmptyListAndExistingTarget()
		{
			Click("btnConvert");
			Assert.True(Said("请先读取文件列表."));

			Page("src/a.png", 800, 600);
			Directory.CreateDirectory(Dir("dst"));
			File.WriteAllText(Dir("dst/00000001.jpg"), "old");
			ReadList("src", "dst");
			Click("btnConvert");

			Assert.True(Said("当前选定的目标目录已经有同名文件，请选择其它目录。"));
			// The clash is found before the worker starts, and the old file is untouched.
			Assert.False(Get<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy);
			Assert.Equal(new[] { Dir("dst/00000001.jpg") }, Directory.GetFiles(Dir("dst")));
			Assert.Equal("old", File.ReadAllText(Dir("dst/00000001.jpg")));

			//双页的后半页已存在：中止，不报完成，源文件留下
			File.Delete(Dir("dst/00000001.jpg"));
			File.WriteAllText(Dir("dst/00000001d.jpg"), "old");
			Get<RadioButton>(frmSF, "rbDoublePage").Checked = true;
			Check("chkDelSource", true);
			// Sources stay even with delete-source on, because the run did not complete.
			ConvertAndWait("转换中止！");
			Assert.False(Said("转换完成！"));
			Assert.True(File.Exists(Dir("src/a.png")));
			Assert.Equal("old", File.ReadAllText(Dir("dst/00000001d.jpg")));
		}

		[Fact]
		public void Convert_WriteOver_ReplacesTargetAndConvertsInPlace()
		{
			Page("src/a.png", 300, 400);
			Directory.CreateDirectory(Dir("dst"));
			File.WriteAllText(Dir("dst/00000001.jpg"), "old");
			Get<RadioButton>(frmSF, "rbSinglePage").Checked = true;
			Check("chkWriteOver", true);
			Check("chkResize", false);
			ReadList("src", "dst");
			ConvertAndWait(null);
			// With single page mode and resizing off, the source bytes are copied unchanged under
			// the .jpg name.
			Assert.Equal(File.ReadAllBytes(Dir("src/a.png")), File.ReadAllBytes(Dir("dst/00000001.jpg")));

			//不改名、目标目录就是来源目录
			Check("chkReName", false);
			ReadList("src", "src");
			ConvertAndWait(null);
			Check("chkResize", true);
			Check("chkDelSource", true);
			ReadList("src", "src");
			// Converting in place with delete-source on must not lose the file. At the default
			// zoom width the 300x400 page becomes 480x640 and keeps its name, a.png.
			ConvertAndWait();
			Assert.False(Said("转换中止！"));
			Assert.Equal("a.png 480x640", Outputs("src"));
		}
	}
}
