/*
 * Deletes the leaf subfolders under a chosen folder that hold too few files, or in a dry run only
 * counts them. Both buttons pass precheck, set IsDele, and call DeleteDirectoryInfo. That method
 * resets the counters, copies the minimum file count into setlength and hands the folder to the
 * recursive GetDirectoryInfos. The walk visits children before parents and updates the shared
 * counters, and the totals are shown once it finishes. Only the delete-folder tab holds controls;
 * the other three tabs are empty.
 */
namespace UpDateImg {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class FileDetes : Form {
        /// <summary>
        /// True makes GetDirectoryInfos delete the folders it counts. False leaves them on disk, so
        /// the same counts serve as a preview.
        /// </summary>
        private bool IsDele;
        /// <summary>
        /// Minimum file count for a leaf folder. It is read from mud_files at the start of each run
        /// and compared against int file counts.
        /// </summary>
        private decimal setlength;
        /// <summary>
        /// Counts leaf folders kept because they hold more files than the minimum. Folders with
        /// exactly the minimum are not added.
        /// </summary>
        private int sumDierctory;
        /// <summary>
        /// Counts the folders deleted, or in a dry run the folders that would be deleted.
        /// </summary>
        private int deleteforders;
        private Button button1;
        private GroupBox ggg;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox txt_adds;
        private Button button2;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private TabPage tabPage4;
        private FolderBrowserDialog folderBrowserDialog1;
        private Button btn_select;
        private NumericUpDown mud_files;
        private Label label6;
        private Label label8;
        private Container components = null;

        public FileDetes() {
            this.InitializeComponent();
            // This overrides the designer default of 2, so the form opens with a minimum of 5. The
            // spinner's text is read-only, so only its arrows change it, within 1 to 2500.
            this.mud_files.Value = 5M;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(FileDetes));
            this.txt_adds = new TextBox();
            this.button1 = new Button();
            this.ggg = new GroupBox();
            this.label3 = new Label();
            this.mud_files = new NumericUpDown();
            this.button2 = new Button();
            this.label5 = new Label();
            this.label4 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.tabControl1 = new TabControl();
            this.tabPage2 = new TabPage();
            this.label8 = new Label();
            this.label6 = new Label();
            this.tabPage1 = new TabPage();
            this.tabPage3 = new TabPage();
            this.tabPage4 = new TabPage();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.btn_select = new Button();
            this.ggg.SuspendLayout();
            this.mud_files.BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            base.SuspendLayout();
            this.txt_adds.Location = new Point(8, 32);
            this.txt_adds.Name = "txt_adds";
            this.txt_adds.Size = new Size(496, 21);
            this.txt_adds.TabIndex = 0;
            this.txt_adds.Text = "";
            this.button1.Location = new Point(336, 16);
            this.button1.Name = "button1";
            this.button1.Size = new Size(144, 24);
            this.button1.TabIndex = 1;
            this.button1.Text = "开始删除文件夹";
            this.button1.Click += new EventHandler(this.button1_Click);
            this.ggg.Controls.Add(this.label3);
            this.ggg.Controls.Add(this.mud_files);
            this.ggg.Controls.Add(this.button2);
            this.ggg.Controls.Add(this.button1);
            this.ggg.Controls.Add(this.label5);
            this.ggg.Controls.Add(this.label4);
            this.ggg.Location = new Point(8, 32);
            this.ggg.Name = "ggg";
            this.ggg.Size = new Size(488, 88);
            this.ggg.TabIndex = 3;
            this.ggg.TabStop = false;
            this.label3.AutoSize = true;
            this.label3.ForeColor = Color.Black;
            this.label3.Location = new Point(8, 24);
            this.label3.Name = "label3";
            this.label3.Size = new Size(103, 17);
            this.label3.TabIndex = 4;
            this.label3.Text = "最小包含文件数：";
            this.mud_files.ImeMode = ImeMode.Off;
            this.mud_files.Location = new Point(112, 18);
            this.mud_files.Maximum = new decimal(new int[] { 2500, 0, 0, 0 });
            this.mud_files.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.mud_files.Name = "mud_files";
            this.mud_files.ReadOnly = true;
            this.mud_files.Size = new Size(48, 21);
            this.mud_files.TabIndex = 10;
            this.mud_files.TextAlign = HorizontalAlignment.Center;
            this.mud_files.Value = new decimal(new int[] { 2, 0, 0, 0 });
            this.button2.Location = new Point(176, 16);
            this.button2.Name = "button2";
            this.button2.Size = new Size(144, 24);
            this.button2.TabIndex = 7;
            this.button2.Text = "删除前先测试下结果";
            this.button2.Click += new EventHandler(this.button2_Click);
            this.label5.AutoSize = true;
            this.label5.ForeColor = Color.Red;
            this.label5.Location = new Point(344, 56);
            this.label5.Name = "label5";
            this.label5.Size = new Size(128, 17);
            this.label5.TabIndex = 5;
            this.label5.Text = "警告：删除后不可恢复";
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.Black;
            this.label4.Location = new Point(8, 56);
            this.label4.Name = "label4";
            this.label4.Size = new Size(326, 17);
            this.label4.TabIndex = 4;
            this.label4.Text = "功能说明：删除所设置目录下面不符合条件的所有文件夹  ";
            this.label2.AutoSize = true;
            this.label2.ForeColor = Color.Red;
            this.label2.Location = new Point(192, 14);
            this.label2.Name = "label2";
            this.label2.Size = new Size(295, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "（如 E:\\图片\\MM 不能有文件名 可直接复制到下面）";
            this.label1.AutoSize = true;
            this.label1.Font = new Font("宋体", 16f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.label1.ForeColor = Color.Blue;
            this.label1.Location = new Point(96, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(337, 28);
            this.label1.TabIndex = 3;
            this.label1.Text = "根据包含文件数量批量删除文件夹";
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new Point(0, 56);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(512, 192);
            this.tabControl1.TabIndex = 8;
            this.tabPage2.Controls.Add(this.label8);
            this.tabPage2.Controls.Add(this.ggg);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Location = new Point(4, 21);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new Size(504, 167);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "删除文件夹";
            this.label8.AutoSize = true;
            this.label8.Location = new Point(16, 128);
            this.label8.Name = "label8";
            this.label8.Size = new Size(351, 17);
            this.label8.TabIndex = 11;
            this.label8.Text = "如果文件夹下面同时包含文件夹和图片，这部分图片讲不考虑。";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(128, 256);
            this.label6.Name = "label6";
            this.label6.Size = new Size(252, 17);
            this.label6.TabIndex = 10;
            this.label6.Text = "提示：操作针对设置目录下面的所有文件夹。";
            this.tabPage1.Location = new Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new Size(504, 167);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "文件夹改名";
            this.tabPage3.Location = new Point(4, 21);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new Size(504, 167);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "合并文件夹";
            this.tabPage4.Location = new Point(4, 21);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new Size(504, 167);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "文件操作";
            this.btn_select.Location = new Point(8, 8);
            this.btn_select.Name = "btn_select";
            this.btn_select.Size = new Size(176, 23);
            this.btn_select.TabIndex = 9;
            this.btn_select.Text = "要操作的文件夹路径选择";
            this.btn_select.Click += new EventHandler(this.btn_select_Click);
            this.AutoScaleBaseSize = new Size(6, 14);
            base.ClientSize = new Size(512, 277);
            base.Controls.Add(this.btn_select);
            base.Controls.Add(this.tabControl1);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.txt_adds);
            base.Controls.Add(this.label6);
            base.Icon = (Icon)manager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "FileDetes";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "文件夹批量操作 V1.0";
            base.Closed += new EventHandler(this.FileDetes_Closed);
            this.ggg.ResumeLayout(false);
            this.mud_files.EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private bool precheck() {
            if (this.txt_adds.Text == "") {
                MessageBox.Show("请选择要操作的文件夹目录！");
                return false;
            }
            DirectoryInfo info = new DirectoryInfo(this.txt_adds.Text.Trim());
            if (!info.Exists) {
                MessageBox.Show("文件夹目录不存在或输入错误，请检查！");
                return false;
            }
            // A folder with no subfolders is refused. If every subfolder is later deleted, the
            // chosen folder itself is still kept and not judged.
            if (info.GetDirectories().Length == 0) {
                MessageBox.Show("文件夹目录下面没有包含文件夹！");
                return false;
            }
            return true;
        }

        private void DeleteDirectoryInfo() {
            // The path button and the tab control holding both action buttons are disabled for the
            // run. They are re-enabled on both the error exit and the normal exit.
            this.btn_select.Enabled = false;
            this.tabControl1.Enabled = false;
            DirectoryInfo dir = new DirectoryInfo(this.txt_adds.Text.Trim());
            this.sumDierctory = 0;
            this.deleteforders = 0;
            this.setlength = this.mud_files.Value;
            try {
                this.GetDirectoryInfos(dir);
            }
            catch (Exception exception) {
                // An exception stops the walk where it is. Folders already deleted stay deleted,
                // and no totals are shown.
                MessageBox.Show("出现错误:" + exception.Message);
                this.tabControl1.Enabled = true;
                this.btn_select.Enabled = true;
                return;
            }
            this.tabControl1.Enabled = true;
            this.btn_select.Enabled = true;
            if (this.IsDele) {
                MessageBox.Show("包含有图片的文件夹总数：" + this.sumDierctory + "个，被删除文件夹：" + this.deleteforders + "个！");
            }
            else {
                MessageBox.Show("包含有图片的文件夹总数：" + this.sumDierctory + "个，将要删除文件夹：" + this.deleteforders + "个！");
            }
        }

        private void GetDirectoryInfos(DirectoryInfo dir) {
            DirectoryInfo[] directories = dir.GetDirectories();
            if (directories.Length > 0) {
                for (int i = 0; i < directories.Length; i++) {
                    this.GetDirectoryInfos(directories[i]);
                }
                // Re-read after the children, so a parent whose subfolders were all deleted
                // becomes a leaf and is judged too, except the chosen folder. A dry run deletes
                // nothing, so such parents are not counted there.
                dir.Refresh();
                directories = dir.GetDirectories();
            }
            // Folders that still have subfolders are neither deleted nor counted, so files sitting
            // beside subfolders are ignored.
            if (directories.Length == 0 && dir.FullName != new DirectoryInfo(this.txt_adds.Text.Trim()).FullName) {
                // With a minimum of 5, a leaf with 3 files is deleted and counted, a leaf with 7
                // files is kept and added to sumDierctory, and a leaf with exactly 5 files goes to
                // the extension check below.
                if (dir.GetFiles().Length < this.setlength) {
                    if (this.IsDele) {
                        dir.Delete(true);
                    }
                    this.deleteforders++;
                }
                else {
                    // At exactly the minimum, one file whose extension is absent or, in any case,
                    // missing from the list sends the folder for deletion. Either way it returns
                    // before the kept total.
                    if (dir.GetFiles().Length == this.setlength) {
                        for (int j = 0; j < dir.GetFiles().Length; j++) {
                            // Extensions are lowercased and matched against a pipe-delimited list.
                            // Wrapping the extension in pipes stops a fragment such as "pg" from
                            // matching inside "jpg". For example, five files with one .png among
                            // them get the folder deleted, while five .JPG files keep it.
                            if ("|jpeg|jpg|gif|bmp|".IndexOf("|" + dir.GetFiles()[j].Extension.TrimStart('.').ToLowerInvariant() + "|") < 0) {
                                if (this.IsDele) {
                                    dir.Delete(true);
                                }
                                this.deleteforders++;
                                return;
                            }
                        }
                        return;
                    }
                    this.sumDierctory++;
                }
            }
        }

        private void button1_Click(object sender, EventArgs e) {
            if (this.precheck()) {
                this.IsDele = true;
                this.DeleteDirectoryInfo();
            }
        }

        private void button2_Click(object sender, EventArgs e) {
            if (this.precheck()) {
                // The preview uses the same walk and counters; only IsDele differs, and it stays
                // set until the next button press.
                this.IsDele = false;
                this.DeleteDirectoryInfo();
            }
        }

        private void btn_select_Click(object sender, EventArgs e) {
            // Cancelling keeps the path already in the box.
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK) {
                this.txt_adds.Text = this.folderBrowserDialog1.SelectedPath;
            }
        }

        private void FileDetes_Closed(object sender, EventArgs e) {
            // Clears the static flag named for this form once it closes.
            FormMarkStatic.FileDetes = false;
        }
    }
}
