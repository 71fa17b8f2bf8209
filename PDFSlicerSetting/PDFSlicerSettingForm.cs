/*
 * A Windows Forms dialog for editing the stored slicer settings. The constructor loads the
 * settings into the `setting` field first, then builds a text box and two check boxes from its
 * values. `setting` is written back only in the save handler, so any edit made before the form is
 * closed another way is discarded. The browse button changes only the text box, never `setting`.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jp.seldarix.telledex.PDFSlicer
{
    /// <summary>
    /// 設定画面（PDFSlicerSetting.exe）。
    /// 保存されている設定情報を表示し、[保存]ボタンで設定情報を保存して閉じる。
    /// [保存]せずに閉じた場合は何も変更しない。
    /// </summary>
    public class PDFSlicerSettingForm : Form
    {
        /// <summary>
        /// 設定情報
        /// </summary>
        private PDFSlicerSettings setting = new PDFSlicerSettings();

        /// <summary>
        /// 保存フォルダ
        /// </summary>
        private TextBox textBox_saveDirectory;

        /// <summary>
        /// 分割終了後、保存フォルダを開くか
        /// </summary>
        private CheckBox checkBox_openDirectory;

        /// <summary>
        /// 分割終了時、完了メッセージを表示するか
        /// </summary>
        private CheckBox checkBox_showSuccMsg;

        /// <summary>
        /// 設定ソフトの起動元
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Run shows the form and returns once it closes, which ends the program.
            Application.Run(new PDFSlicerSettingForm());
        }

        /// <summary>
        /// コンストラクタ
        /// 保存されている設定情報をロードし、画面に表示する。
        /// </summary>
        public PDFSlicerSettingForm()
        {
            //保存されている設定情報をロード
            setting.load();

            // The window has a fixed 470×140 client area with no resizing or maximize, so the
            // absolute control positions below always stay inside it.
            this.Text = "PDFSlicer 設定";
            this.ClientSize = new Size(470, 140);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;

            Label label_saveDirectory = new Label { Text = "保存フォルダ", Location = new Point(12, 15), AutoSize = true };
            // The Name values let code look up controls with Controls[name]; the tests find the
            // text box, check boxes and save button this way, so renaming them breaks those
            // lookups.
            textBox_saveDirectory = new TextBox { Name = "textBox_saveDirectory", Text = setting.path_saveDirectory, Location = new Point(100, 12), Width = 270 };
            Button button_browse = new Button { Name = "button_browse", Text = "参照...", Location = new Point(380, 10), Width = 80, Height = 30 };
            checkBox_openDirectory = new CheckBox { Name = "checkBox_openDirectory", Text = "分割終了後、保存フォルダを開く", Checked = setting.flag_openDirectory, Location = new Point(15, 45), AutoSize = true };
            checkBox_showSuccMsg = new CheckBox { Name = "checkBox_showSuccMsg", Text = "分割終了時、完了メッセージを表示する", Checked = setting.flag_showSuccMsg, Location = new Point(15, 72), AutoSize = true };
            Button button_save = new Button { Name = "button_save", Text = "保存", Location = new Point(380, 100), Width = 80, Height = 30 };

            // The browse button and label need no fields because only their event handlers or
            // layout refer to them.
            button_browse.Click += button_browse_Click;
            button_save.Click += button_save_Click;
            // The controls are added directly to the form, which keeps them reachable by name
            // through the form's own Controls collection.
            this.Controls.AddRange(new Control[] { label_saveDirectory, textBox_saveDirectory, button_browse, checkBox_openDirectory, checkBox_showSuccMsg, button_save });
        }

        /// <summary>
        /// [参照...]ボタン：フォルダ選択ダイアログで選んだフォルダを保存フォルダに入れる
        /// </summary>
        private void button_browse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog starts at whatever the text box holds, so the current folder is
                // preselected; on Cancel the text is left as it was.
                dialog.SelectedPath = textBox_saveDirectory.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    textBox_saveDirectory.Text = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// [保存]ボタン：画面の値を設定情報に入れて保存し、画面を閉じる
        /// </summary>
        private void button_save_Click(object sender, EventArgs e)
        {
            // The text is stored exactly as typed, with no check that the folder exists.
            setting.path_saveDirectory = textBox_saveDirectory.Text;
            setting.flag_openDirectory = checkBox_openDirectory.Checked;
            setting.flag_showSuccMsg = checkBox_showSuccMsg.Checked;
            // The settings are saved before Close, so closing the window cannot skip the write.
            setting.save();
            this.Close();
        }
    }
}
