/*
 * Keeps the three user options for splitting (output folder, whether to open it afterwards,
 * whether to show a completion popup) and stores them as XML in the per-user local application
 * data folder. The constructor sets defaults, load() overwrites them from the XML file when it
 * exists, and save() writes the current values back. Both go through the nested Settings struct,
 * which is what XmlSerializer actually reads and writes; the class fields are copied into and out
 * of it one by one, so a new option has to be added to the struct, the class and both copy blocks.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace jp.seldarix.telledex.PDFSlicer
{
    /// <summary>
    /// PDFSlicerの設定情報
    /// </summary>
    public class PDFSlicerSettings
    {
        //保存対象データ定義
        public struct Settings
        {
            /// <summary>
            /// PDF分割時、保存するディレクトリパス
            /// </summary>
            public string path_saveDirectory;

            /// <summary>
            /// 分割終了後、保存フォルダをエクスプローラで開くか
            /// </summary>
            public bool flag_openDirectory;

            /// <summary>
            /// 分割終了時、ポップアップを出すか
            /// </summary>
            public bool flag_showSuccMsg;
        }

        /// <summary>
        /// PDF分割時、保存するディレクトリパス
        /// </summary>
        public string path_saveDirectory;

        /// <summary>
        /// 分割終了後、保存フォルダをエクスプローラで開くか
        /// </summary>
        public bool flag_openDirectory;

        /// <summary>
        /// 分割終了時、ポップアップを出すか
        /// </summary>
        public bool flag_showSuccMsg;

        /// <summary>
        /// 設定XMLファイルパス
        /// </summary>
        private string xmlPath = System.Windows.Forms.Application.LocalUserAppDataPath + @"\PDFSlicerSettings.xml";


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PDFSlicerSettings()
        {
            //デフォルト値（初回起動時）を登録する

            //[ドキュメント]（Win10の場合はOneDriveディレクトリ）
            this.path_saveDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

            //デフォルトは「開く」/「出す」
            this.flag_openDirectory = true;
            this.flag_showSuccMsg = true;

        }


        /// <summary>
        /// 設定保存用メソッド
        /// </summary>
        public void save()
        {
            try
            {
                //保存対象データを登録
                Settings settings = new Settings();
                // The serializer sees only the struct, so any field not copied here is not written
                // to the file.
                settings.path_saveDirectory = this.path_saveDirectory;
                settings.flag_openDirectory = this.flag_openDirectory;
                settings.flag_showSuccMsg = this.flag_showSuccMsg;

                //プロパティと保存対象データをリンクさせる
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                // FileMode.Create makes a new file or truncates an existing one, so the previous
                // settings are replaced as a whole.
                FileStream fs = new FileStream(xmlPath, FileMode.Create);
                // Each public struct field becomes a child element under a root element named
                // after the struct.
                serializer.Serialize(fs, settings);

                fs.Close();
            }
            catch (Exception e)
            {
                // A write failure only shows a message box; the in-memory values are unchanged and
                // the caller gets no signal.
                System.Windows.Forms.MessageBox.Show(e.Message, "エラー");
            }
        }

        /// <summary>
        /// 設定ファイル読み込み用メソッド
        /// </summary>
        public void load()
        {
            //XMLファイルがあるなら
            if (File.Exists(xmlPath))
            {
                // When the file is absent, the constructor defaults simply stay in place.
                try
                {
                    //保存対象データを登録
                    Settings settings = new Settings();

                    //プロパティと保存対象データをリンクさせ、XMLを読み込む
                    using (FileStream fs = new FileStream(xmlPath, FileMode.Open))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                        // XmlSerializer reports XML it cannot map onto Settings, such as a file
                        // written with a different structure, as InvalidOperationException, which
                        // is caught below.
                        settings = (Settings)serializer.Deserialize(fs);
                    }

                    //各プロパティに値をセットする
                    this.path_saveDirectory = settings.path_saveDirectory;
                    // Fields are assigned only after a successful read, so on any exception all
                    // three keep their constructor defaults; an element missing from an otherwise
                    // valid file leaves the struct default (null path, false flags) and that value
                    // replaces the default.
                    this.flag_openDirectory = settings.flag_openDirectory;
                    this.flag_showSuccMsg = settings.flag_showSuccMsg;
                }
                catch (System.InvalidOperationException)
                {
                    //設定変更により、構造に差異が発生した場合の例外。何もしない…。（開発バージョンのみの想定）
                }
                catch (Exception e)
                {
                    // Other failures, such as I/O errors, show the full exception text, not just
                    // the message as save() does.
                    System.Windows.Forms.MessageBox.Show(e.ToString(), "エラー");
                }
            }
        }

    }
}
