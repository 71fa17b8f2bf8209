/*
 * xUnit tests that run the slicer's entry point in-process through reflection and drive the
 * settings form directly. Before each slicer run, a test calls saveSettings so that the settings
 * read during the run are known. Each test creates fresh random temp folders, and writePdf builds
 * a three-page PDF with iTextSharp. When a run is expected to show a message box,
 * runSlicerAnswering answers it with a WinForms timer. Otherwise runSlicer is called bare, and any
 * dialog would block the test because nothing would close it.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace jp.seldarix.telledex.PDFSlicer
{
    /// <summary>
    /// PDFSlicer.exe と PDFSlicerSetting.exe のテスト。
    /// 設定XMLは全テストで共有されるため、設定に触れるテストはこのクラスにまとめる（xunitはクラスを並列実行する）。
    /// </summary>
    public class PDFSlicerTests
    {
        /// <summary>
        /// 切り出し元PDFの各ページのサイズ
        /// </summary>
        private static readonly Rectangle[] pageSizes = { PageSize.A4, PageSize.A5, new Rectangle(300, 400) };

        /// <summary>
        /// 新しい一時フォルダを作る
        /// </summary>
        private static string newDirectory()
        {
            // A random name gives each test its own empty folder, so output from other tests
            // cannot mix in; the folders are never deleted.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// 保存フォルダを設定して保存する（フォルダを開く・メッセージを出すはどちらもしない）
        /// </summary>
        private static void saveSettings(string saveDirectory)
        {
            PDFSlicerSettings setting = new PDFSlicerSettings();
            setting.path_saveDirectory = saveDirectory;
            setting.flag_openDirectory = false;
            setting.flag_showSuccMsg = false;
            setting.save();
        }

        /// <summary>
        /// pageSizes の各サイズのページを持つ report.pdf を新しい一時フォルダに作り、そのパスを返す
        /// </summary>
        private static string writePdf()
        {
            string source = Path.Combine(newDirectory(), "report.pdf");
            // SetPageSize takes effect at the next page, and NewPage is ignored while the current
            // page is empty, so the loop yields exactly three pages: A4, A5 and 300×400.
            Document document = new Document(pageSizes[0]);
            PdfWriter.GetInstance(document, new FileStream(source, FileMode.Create));
            document.Open();
            for (int i = 0; i < pageSizes.Length; i++)
            {
                document.SetPageSize(pageSizes[i]);
                document.NewPage();
                // Each page needs content, or the following NewPage would not start a new page.
                document.Add(new Paragraph("page " + (i + 1)));
            }
            // Closing the document finishes and closes the file, so the PDF is complete on return.
            document.Close();
            return source;
        }

        /// <summary>
        /// PDFSlicer.exe の起動元（Program.Main）を引数付きで呼ぶ
        /// </summary>
        private static void runSlicer(params string[] args)
        {
            // The argument array is wrapped in an object[] so that it becomes Main's single
            // string[] parameter. The call runs synchronously on the test thread.
            typeof(PDFSlicerSettings).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// PDFSlicer.exe の起動元を呼び、出たメッセージボックスに answer で答える。メッセージボックスのタイトルを返す
        /// </summary>
        private static string runSlicerAnswering(DialogResult answer, params string[] args)
        {
            // This stays null if no form is open at any tick before the slicer returns.
            string caption = null;
            // This Timer ticks through the thread's message loop, so it fires only while a modal
            // loop inside the slicer run, such as a message box, is pumping messages. Setting
            // DialogResult then closes that modal form.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToArray takes a snapshot because closing forms changes OpenForms; the last
                    // form seen supplies the returned caption.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        caption = form.Text;
                        form.DialogResult = answer;
                    }
                };
                timer.Start();
                // Disposing the timer after the run stops it.
                runSlicer(args);
            }
            return caption;
        }

        [Fact]
        public void SlicesEachPageIntoTheSaveDirectory()
        {
            string saveDirectory = newDirectory();
            saveSettings(saveDirectory);
            runSlicer(writePdf());

            // Sorting by name removes any dependence on GetFiles order. Each output is named from
            // the source's base name plus "_" and its 1-based page number.
            Assert.Equal(new[] { "report_1.pdf", "report_2.pdf", "report_3.pdf" }, Directory.GetFiles(saveDirectory).Select(Path.GetFileName).OrderBy(name => name));
            for (int i = 0; i < pageSizes.Length; i++)
            {
                PdfReader reader = new PdfReader(Path.Combine(saveDirectory, "report_" + (i + 1) + ".pdf"));
                Assert.Equal(1, reader.NumberOfPages);
                // Comparing width and height shows that each output keeps its source page's size.
                Assert.Equal(pageSizes[i].Width, reader.GetPageSize(1).Width);
                Assert.Equal(pageSizes[i].Height, reader.GetPageSize(1).Height);
                reader.Close();
            }
        }

        [Fact]
        public void WritesNothingForAFileThatIsNotAnExistingPdf()
        {
            string saveDirectory = newDirectory();
            saveSettings(saveDirectory);
            // Three inputs are tried: a .txt file, a path that does not exist, and a .pdf that
            // cannot be parsed. Only the last is answered, because only it is expected to show the
            // "エラー" box.
            string text = Path.Combine(newDirectory(), "report.txt");
            File.WriteAllText(text, "not a pdf");
            string broken = Path.Combine(newDirectory(), "broken.pdf");
            File.WriteAllText(broken, "not a pdf");

            runSlicer(text);
            // This file is never created, and it sits inside the save directory, whose emptiness
            // is checked below.
            runSlicer(Path.Combine(saveDirectory, "missing.pdf"));
            Assert.Equal("エラー", runSlicerAnswering(DialogResult.OK, broken));

            Assert.Empty(Directory.GetFiles(saveDirectory));
        }

        [Fact]
        public void OpensTheSettingProgramBesideItWhenTheSaveDirectoryIsMissing()
        {
            // The save directory is a subfolder that is never created.
            saveSettings(Path.Combine(newDirectory(), "missing"));
            string source = writePdf();
            // Recording existing process ids lets the test find only processes started during this
            // run.
            int[] processesBefore = Process.GetProcesses().Select(process => process.Id).ToArray();
            string currentDirectory = Directory.GetCurrentDirectory();
            // Passing "report.pdf" as a relative path requires the PDF's folder to be current. The
            // directory is process-wide, so it is restored in finally even if the assertion fails.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(source));
            try
            {
                // Answering Yes to the error box is what should start the settings program.
                Assert.Equal("エラー", runSlicerAnswering(DialogResult.Yes, "report.pdf"));
            }
            finally
            {
                Directory.SetCurrentDirectory(currentDirectory);
            }

            // 起動された設定ソフト（Monoでは mono-sgen .../PDFSlicerSetting.exe）を探して閉じる
            Process setting = Process.GetProcesses().Where(process => !processesBefore.Contains(process.Id)).Single(process => commandLine(process).Contains("PDFSlicerSetting.exe"));
            // Single fails if zero or several new matching processes exist; Kill stops the
            // launched settings program so it does not outlive the test.
            setting.Kill();
        }

        /// <summary>
        /// プロセスのコマンドライン（Linuxの /proc から読む。読めなければ空）
        /// </summary>
        private static string commandLine(Process process)
        {
            try
            {
                // /proc exists only on Linux. Missing paths and processes that have already ended
                // raise IOException subclasses. cmdline separates arguments with NUL characters,
                // which Contains ignores.
                return File.ReadAllText("/proc/" + process.Id + "/cmdline");
            }
            catch (IOException)
            {
                return "";
            }
        }

        [Fact]
        public void SettingFormShowsAndSavesTheSettings()
        {
            string saveDirectory = newDirectory();
            // Seeding known values lets the test check what the form displays on open.
            saveSettings(saveDirectory);
            string newSaveDirectory = newDirectory();

            using (PDFSlicerSettingForm form = new PDFSlicerSettingForm())
            {
                form.Show();
                TextBox textBox_saveDirectory = (TextBox)form.Controls["textBox_saveDirectory"];
                CheckBox checkBox_openDirectory = (CheckBox)form.Controls["checkBox_openDirectory"];
                CheckBox checkBox_showSuccMsg = (CheckBox)form.Controls["checkBox_showSuccMsg"];
                Assert.Equal(saveDirectory, textBox_saveDirectory.Text);
                Assert.False(checkBox_openDirectory.Checked);
                Assert.False(checkBox_showSuccMsg.Checked);

                textBox_saveDirectory.Text = newSaveDirectory;
                checkBox_openDirectory.Checked = true;
                checkBox_showSuccMsg.Checked = true;
                ((Button)form.Controls["button_save"]).PerformClick();
            }

            // A fresh instance loaded from storage shows the click persisted the values, not just
            // the form's in-memory object.
            PDFSlicerSettings setting = new PDFSlicerSettings();
            setting.load();
            Assert.Equal(newSaveDirectory, setting.path_saveDirectory);
            Assert.True(setting.flag_openDirectory);
            Assert.True(setting.flag_showSuccMsg);
        }
    }
}
