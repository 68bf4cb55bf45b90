/*
 * Lets a user add a channel under an existing site. The constructor fills the site list from the
 * active rows of SiteInf, and the add button inserts one ChannelInf row tied to the selected
 * site's id. Errors from either query go to the red message label rather than a dialog, and each
 * query's DAO is closed in a finally block. Closing or exiting the form clears a static flag named
 * for this form.
 */
namespace UpDateImg {
    using ACCP.DAO;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;

    public class AddChannel : Form {
        private GroupBox groupBox1;
        private ComboBox cbb_site;
        private Label label6;
        private Label label1;
        private TextBox txt_CName;
        private Label label2;
        private TextBox txt_CUrl;
        private Button btn_ok;
        private Button btn_exit;
        private Label label3;
        private Label label4;
        private Label lbl_msg;
        private Container components = null;

        public AddChannel() {
            this.InitializeComponent();
            ICommonDAO dao = DataFactory.GetDao();
            try {
                dao.CommandText = "select site_name,site_id from SiteInf where state=1";
                DataTable table = dao.GetTable();
                this.cbb_site.DataSource = table;
                // Column 1 (site_id) becomes the value that the insert uses, and column 0
                // (site_name) is what the list shows, following the order of the select list. If
                // the query fails, the list stays unbound, so SelectedIndex stays at -1 and the
                // add button reports that no site exists.
                this.cbb_site.ValueMember = table.Columns[1].ColumnName;
                this.cbb_site.DisplayMember = table.Columns[0].ColumnName;
            }
            catch (Exception exception) {
                this.lbl_msg.Text = "错误：" + exception.Message;
            }
            finally {
                dao.Close();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(AddChannel));
            this.groupBox1 = new GroupBox();
            this.lbl_msg = new Label();
            this.label3 = new Label();
            this.btn_exit = new Button();
            this.btn_ok = new Button();
            this.txt_CUrl = new TextBox();
            this.txt_CName = new TextBox();
            this.label1 = new Label();
            this.label6 = new Label();
            this.cbb_site = new ComboBox();
            this.label2 = new Label();
            this.label4 = new Label();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.groupBox1.Controls.Add(this.lbl_msg);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btn_exit);
            this.groupBox1.Controls.Add(this.btn_ok);
            this.groupBox1.Controls.Add(this.txt_CUrl);
            this.groupBox1.Controls.Add(this.txt_CName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cbb_site);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(448, 200);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "添加网站频道 ";
            this.lbl_msg.ForeColor = Color.Red;
            this.lbl_msg.Location = new Point(8, 144);
            this.lbl_msg.Name = "lbl_msg";
            this.lbl_msg.Size = new Size(432, 23);
            this.lbl_msg.TabIndex = 14;
            this.lbl_msg.TextAlign = ContentAlignment.MiddleCenter;
            this.label3.Location = new Point(280, 56);
            this.label3.Name = "label3";
            this.label3.Size = new Size(100, 16);
            this.label3.TabIndex = 13;
            this.label3.Text = "例：清纯美女";
            this.btn_exit.Location = new Point(232, 168);
            this.btn_exit.Name = "btn_exit";
            this.btn_exit.TabIndex = 12;
            this.btn_exit.Text = "退出";
            this.btn_exit.Click += new EventHandler(this.btn_exit_Click);
            this.btn_ok.Location = new Point(136, 168);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.TabIndex = 11;
            this.btn_ok.Text = "添加";
            this.btn_ok.Click += new EventHandler(this.btn_ok_Click);
            this.txt_CUrl.Location = new Point(16, 104);
            this.txt_CUrl.Name = "txt_CUrl";
            this.txt_CUrl.Size = new Size(424, 21);
            this.txt_CUrl.TabIndex = 10;
            this.txt_CUrl.Text = "";
            this.txt_CName.Location = new Point(88, 48);
            this.txt_CName.Name = "txt_CName";
            this.txt_CName.Size = new Size(176, 21);
            this.txt_CName.TabIndex = 9;
            this.txt_CName.Text = "";
            this.txt_CName.Leave += new EventHandler(this.txt_CName_Leave);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(16, 56);
            this.label1.Name = "label1";
            this.label1.Size = new Size(66, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "频道名称：";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(16, 24);
            this.label6.Name = "label6";
            this.label6.Size = new Size(66, 17);
            this.label6.TabIndex = 7;
            this.label6.Text = "网站选择：";
            this.cbb_site.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbb_site.ImeMode = ImeMode.NoControl;
            this.cbb_site.Location = new Point(88, 16);
            this.cbb_site.Name = "cbb_site";
            this.cbb_site.Size = new Size(176, 20);
            this.cbb_site.TabIndex = 6;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(22, 88);
            this.label2.Name = "label2";
            this.label2.Size = new Size(60, 17);
            this.label2.TabIndex = 8;
            this.label2.Text = "频道URL：";
            this.label4.Location = new Point(16, 128);
            this.label4.Name = "label4";
            this.label4.Size = new Size(408, 16);
            this.label4.TabIndex = 13;
            this.label4.Text = "指网站对应的频道在发布文章时的Url地址，复制浏览器地址即可。";
            this.AutoScaleBaseSize = new Size(6, 14);
            base.ClientSize = new Size(464, 213);
            base.Controls.Add(this.groupBox1);
            base.Icon = (Icon)manager.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.Name = "AddChannel";
            this.Text = "添加网站频道 ";
            base.Closed += new EventHandler(this.AddChannel_Closed);
            this.groupBox1.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void AddChannel_Closed(object sender, EventArgs e) {
            FormMarkStatic.AddChannel = false;
        }

        private void btn_exit_Click(object sender, EventArgs e) {
            // The flag is cleared here before Dispose, as well as in the Closed handler.
            FormMarkStatic.AddChannel = false;
            base.Dispose();
        }

        private void btn_ok_Click(object sender, EventArgs e) {
            // SelectedIndex is -1 when no active site was loaded, so nothing is inserted without a
            // site id.
            if (this.cbb_site.SelectedIndex == -1) {
                this.lbl_msg.Text = "请先添加网站！";
            }
            else if ((this.txt_CName.Text == "") || (this.txt_CUrl.Text == "")) {
                this.lbl_msg.Text = "名称和Url必须要填写，并且url格式一定要正确！";
            }
            else {
                ICommonDAO dao = DataFactory.GetDao();
                try {
                    // Single quotes in the name and URL are doubled so they stay inside the SQL
                    // string literals, while the site id goes in unquoted as a number. Both texts
                    // are trimmed here, after the empty checks above.
                    dao.CommandText = "insert into ChannelInf (site_id,channel_name,channel_url) values (" + this.cbb_site.SelectedValue + " ,'" + this.txt_CName.Text.Trim().Replace("'", "''") + "','" + this.txt_CUrl.Text.Trim().Replace("'", "''") + "')";
                    // Only a result of exactly one affected row clears the boxes and shows
                    // success, so the same site can take another channel. Any other count leaves
                    // the fields and message unchanged.
                    if (dao.RunSql() == 1) {
                        this.txt_CUrl.Text = "";
                        this.txt_CName.Text = "";
                        this.lbl_msg.Text = "已成功添加一个网站的频道！如果需要可以继承添加。";
                    }
                }
                catch (Exception exception) {
                    this.lbl_msg.Text = "错误：" + exception.Message;
                }
                finally {
                    dao.Close();
                }
            }
        }

        /// <summary>
        /// Leaving the name box clears any earlier error or success text.
        /// </summary>
        private void txt_CName_Leave(object sender, EventArgs e) {
            this.lbl_msg.Text = "";
        }
    }
}
