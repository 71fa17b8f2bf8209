/*
 * Entry point of a program with no window: given an existing .pdf file as its first argument, it
 * writes every page of that PDF as a separate file into the folder named in PDFSlicerSettings, and
 * with no arguments it launches the separate settings program instead. slice() loads the saved
 * settings, checks that the output folder exists, counts pages through iTextSharpControllercs,
 * calls ExtractPage once per page, and then, depending on the loaded flags, opens the folder and
 * shows a completion message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace jp.seldarix.telledex.PDFSlicer
{
    class Program
    {
        /// <summary>
        /// ソフトの起動元。
        /// このソフトを起動する際の主処理。
        /// このソフトには画面が無い。
        /// Program.csの処理ファイル引数が無い時は、設定用プログラム（PDFSlicerSetting.exe）を起動し、
        /// 存在する場合は分割処理（slice メソッド）を起動している。
        /// </summary>
        /// <param name="args"></param>
        static void Main(string[] args)
        {
            //処理ファイルが送られてきていたら
            if(0 < args.Length)
            {
                // Only the first argument is used; a path that does not exist or whose extension
                // is not .pdf (compared after ToLower, so .PDF also passes) ends the program
                // without any message.
                string path = args[0];

                //存在するPDFファイルだったら
                if (File.Exists(path) && Path.GetExtension(path).ToLower() == ".pdf")
                {
                    // Every page goes to its own file; the folder and options come from the
                    // settings loaded inside slice().
                    slice(path);
                }
            }
            //ダブルクリック起動などされた場合は設定ソフトを立ち上げて
            else
            {
                // アプリケーションの起動
                System.Diagnostics.Process.Start(Path.Combine(Directory.GetCurrentDirectory(), "PDFSlicerSetting.exe"));
            }

        }

        /// <summary>
        /// PDF分割処理
        /// </summary>
        /// <param name="PDFFile">対象PDFファイル</param>
        static void slice(String PDFFile)
        {
            //設定情報のインスタンス作成
            PDFSlicerSettings setting = new PDFSlicerSettings();

            //保存されている設定情報をロード
            setting.load();

            //iTextSharpコントローラーの準備
            iTextSharpControllercs control = new iTextSharpControllercs();

            //保存ディレクトリ取得
            string savePath = setting.path_saveDirectory;
            
            //保存ディレクトリの存在確認、存在しない場合はアプリケーション起動を促すメッセージ出力
            if(!Directory.Exists(savePath))
            {
                DialogResult result;
                // DefaultDesktopOnly shows the box on the active desktop, since this process has
                // no form to own it.
                result = System.Windows.Forms.MessageBox.Show("[" + savePath + "] が見つかりません。\n保存フォルダの設定をご確認ください。\n\n設定画面を開きますか？",
                                                               "エラー",
                                                               MessageBoxButtons.YesNo,
                                                               MessageBoxIcon.Hand,
                                                               MessageBoxDefaultButton.Button1,
                                                               MessageBoxOptions.DefaultDesktopOnly);

                // The settings program is located next to this executable via BaseDirectory, not
                // the current directory used in Main.
                if(result == DialogResult.Yes)
                {
                    //設定ソフトはこのソフトと同じフォルダから起動する
                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PDFSlicerSetting.exe"));
                }
                // Nothing is extracted whichever button is chosen; the file has to be passed in
                // again after the folder is fixed.
                return;
            }

            // Output names are the source name without extension plus "_" and the 1-based page
            // number, e.g. report.pdf with 3 pages gives report_1.pdf, report_2.pdf and
            // report_3.pdf, overwriting files of the same name.
            try
            {
                //総ページ数取得
                int pageNum = control.getNumberOfPages(PDFFile);

                //PDFを1ページごとに処理
                for (int pageIndex = 1; pageIndex <= pageNum; pageIndex++)
                {
                    //処理しているPDFを1ページだけ切り出す
                    control.ExtractPage(PDFFile, Path.Combine(savePath, Path.GetFileNameWithoutExtension(PDFFile) + "_" + pageIndex + ".pdf"), pageIndex);
                }

                //設定で、終了後にディレクトリを開くようになっていたら
                if(setting.flag_openDirectory)
                {
                    //ディレクトリを開く（LinuxのMonoはフォルダをxdg-openに渡さないため、xdg-openで開く）
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        // The quotes keep a folder path containing spaces as one argument to
                        // xdg-open.
                        Process.Start("xdg-open", "\"" + savePath + "\"");
                    }
                    else
                    {
                        // On other platforms the folder path is handed directly to Process.Start
                        // for the shell to open.
                        Process.Start(savePath);
                    }
                }

                //設定で、終了後にメッセージを出す指定になっていたら
                if(setting.flag_showSuccMsg)
                {
                    //成功時メッセージ出力
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
                    // The caption is the assembly's AssemblyTitle, and the count shown is pageNum,
                    // one file per page.
                    MessageBox.Show("[" + Path.GetFileName(PDFFile) + "] の分割を完了しました。\n" 
                                    + pageNum+ "個のファイルを [" + savePath + "] に保存しました。", 
                                    titleAttribute.Title,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk,
                                    MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly);
                }

            }
            catch (Exception e)
            {
                // A failure on any page ends the loop; files already written stay in the folder,
                // and neither the folder is opened nor the success message shown.
                MessageBox.Show(e.Message, "エラー");
            }
        }
    }
}
