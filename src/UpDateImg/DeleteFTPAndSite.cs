/*
 * A Windows form that retires a site or one of its FTP hosts in the database. On opening it fills
 * the site list with active sites and the FTP list with the selected site's active hosts, and
 * committing a different site reloads the FTP list. Each delete button sets the row's state to 0
 * and removes tasks and upload records with state below 2, all in one transaction, then rebinds
 * the lists. The checkbox widens the upload-record delete to finished records too.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ACCP.DAO;
namespace UpDateImg
{
	/// <summary>
	/// DeleteFTPAndSite 的摘要说明。
	/// </summary>
	public class DeleteFTPAndSite : System.Windows.Forms.Form
	{
		/// <summary>
		/// Index of the site whose hosts are currently loaded into cbb_ftp; BandCbb(0) and the site
		/// handler keep it in step with the selection.
		/// </summary>
		private int indexflag;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cbb_site;
		private System.Windows.Forms.ComboBox cbb_ftp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cb_IsDeleTask;
		private System.Windows.Forms.Button btn_dele_ftp;
		private System.Windows.Forms.Button btn_dele_site;
		 private System.ComponentModel.Container components = null;
		public DeleteFTPAndSite()
		{
			InitializeComponent();
			// Mode 0 binds both lists and records the initial site index in indexflag.
			this.BandCbb(0);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DeleteFTPAndSite));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cbb_site = new System.Windows.Forms.ComboBox();
			this.cbb_ftp = new System.Windows.Forms.ComboBox();
			this.cb_IsDeleTask = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btn_dele_ftp = new System.Windows.Forms.Button();
			this.btn_dele_site = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btn_dele_site);
			this.groupBox1.Controls.Add(this.btn_dele_ftp);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cb_IsDeleTask);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.cbb_site);
			this.groupBox1.Controls.Add(this.cbb_ftp);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(392, 120);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(8, 56);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(85, 17);
			this.label7.TabIndex = 15;
			this.label7.Text = "FTP主机选择：";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(26, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(66, 17);
			this.label6.TabIndex = 14;
			this.label6.Text = "网站选择：";
			// 
			// cbb_site
			// 
			this.cbb_site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbb_site.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbb_site.Location = new System.Drawing.Point(104, 22);
			this.cbb_site.Name = "cbb_site";
			this.cbb_site.Size = new System.Drawing.Size(168, 20);
			this.cbb_site.TabIndex = 1;
			this.cbb_site.SelectionChangeCommitted += new System.EventHandler(this.cbb_site_SelectionChangeCommitted);
			// 
			// cbb_ftp
			// 
			this.cbb_ftp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbb_ftp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbb_ftp.Location = new System.Drawing.Point(104, 54);
			this.cbb_ftp.Name = "cbb_ftp";
			this.cbb_ftp.Size = new System.Drawing.Size(168, 20);
			this.cbb_ftp.TabIndex = 2;
			// 
			// cb_IsDeleTask
			// 
			this.cb_IsDeleTask.Location = new System.Drawing.Point(8, 74);
			this.cb_IsDeleTask.Name = "cb_IsDeleTask";
			this.cb_IsDeleTask.Size = new System.Drawing.Size(376, 24);
			this.cb_IsDeleTask.TabIndex = 16;
			this.cb_IsDeleTask.Text = "删除该站下所有服务器上已上传或发布的套图 只删记录不删文件";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 96);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(363, 17);
			this.label1.TabIndex = 17;
			this.label1.Text = "网站下的所有ftp主机或该选中的ftp主机上未完成的任务默认删除";
			// 
			// btn_dele_ftp
			// 
			this.btn_dele_ftp.Location = new System.Drawing.Point(288, 52);
			this.btn_dele_ftp.Name = "btn_dele_ftp";
			this.btn_dele_ftp.Size = new System.Drawing.Size(96, 23);
			this.btn_dele_ftp.TabIndex = 18;
			this.btn_dele_ftp.Text = "删除FTP主机";
			this.btn_dele_ftp.Click += new System.EventHandler(this.btn_dele_ftp_Click);
			// 
			// btn_dele_site
			// 
			this.btn_dele_site.Location = new System.Drawing.Point(288, 24);
			this.btn_dele_site.Name = "btn_dele_site";
			this.btn_dele_site.Size = new System.Drawing.Size(96, 23);
			this.btn_dele_site.TabIndex = 19;
			this.btn_dele_site.Text = "直接删除网站";
			this.btn_dele_site.Click += new System.EventHandler(this.btn_dele_site_Click);
			// 
			// DeleteFTPAndSite
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(408, 141);
			this.Controls.Add(this.groupBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "DeleteFTPAndSite";
			this.Text = "删除网站&FTP主机  谨慎操作！";
			this.Closed += new System.EventHandler(this.DeleteFTPAndSite_Closed);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void DeleteFTPAndSite_Closed(object sender, System.EventArgs e)
		{
			FormMarkStatic.DeleteFTPAndSite=false;
		}

		private void cbb_site_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			// Recommitting the site already loaded issues no query.
			if(this.cbb_site.SelectedIndex!=this.indexflag)
			{
				this.indexflag=this.cbb_site.SelectedIndex;
				ICommonDAO dao=DataFactory.GetDao();
				try
				{
					dao.CommandText ="select server_name,server_id from FtpServerInf where site_id="+
						this.cbb_site.SelectedValue+"and state=1";
					DataTable dt=dao.GetTable();
					this.cbb_ftp.DataSource=dt;
					// Column 1 (server_id) becomes the value and column 0 (server_name) the
					// display text, following the select order.
					this.cbb_ftp.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_ftp.DisplayMember=dt.Columns[0].ColumnName;
				}
				catch(Exception er)
				{
					MessageBox.Show ("加载FTP服务器遇到错误："+er.Message);
				}
				finally
				{
					dao.Close();
				}
			}
		}

		private void btn_dele_ftp_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when the list is empty or nothing is chosen.
			if(this.cbb_ftp.SelectedIndex==-1)
			{
				MessageBox.Show ("还没有选择FTP服务器，老兄！");
				return;
			}
			ICommonDAO dao=ACCP.DAO.DataFactory.GetDao();
			try
			{
				dao.CommandText="update FtpServerInf set state=0 where server_id="+this.cbb_ftp.SelectedValue;
				// Open and BeginTrans come before the first RunSql so the state update and both
				// deletes commit or roll back together.
				dao.Open();
				dao.BeginTrans();
				dao.RunSql ();
				// Removes tasks with state below 2 only when all their upload records are on this
				// server; for example task 7 with records on servers 3 and 5 survives deleting
				// server 3.
				dao.CommandText="delete from TaskInf where state<2 and task_id in (select distinct task_id from UpDateInf "+ 
					" where server_id="+this.cbb_ftp.SelectedValue+" and task_id not in\r\n(select distinct task_id from UpDateInf"+
					" where  server_id<>"+this.cbb_ftp.SelectedValue+"))";
				dao.RunSql ();
				// Checked removes every upload record of this server; unchecked keeps those with
				// state 2 or more.
				if(this.cb_IsDeleTask.Checked)
				{
					dao.CommandText="delete from UpDateInf where server_id="+this.cbb_ftp.SelectedValue;
				}
				else
				{
					dao.CommandText="delete from UpDateInf where server_id="+this.cbb_ftp.SelectedValue+"and state<2";
				}
				dao.RunSql();
				dao.Commit();
			}
			catch(Exception er)
			{
				dao.Rollback();
				MessageBox.Show ("删除服务器遇到问题："+er.Message);
			}
			finally
			{
				dao.Close();
			}
			// Rebinds for the current site so the host set to state 0 drops out; this runs after a
			// rollback too.
			this.BandFTPCbb();
		}

		private void btn_dele_site_Click(object sender, System.EventArgs e)
		{
			if(this.cbb_site.SelectedIndex ==-1)
			{
				MessageBox.Show ("还没有选择网站呢，老兄！");
				return;
			}
			ICommonDAO dao=ACCP.DAO.DataFactory.GetDao();
			try
			{
				dao.CommandText="update SiteInf set state=0 where site_id="+this.cbb_site.SelectedValue;
				dao.Open();
				dao.BeginTrans();
				dao.RunSql ();
				// Unlike the FTP path, every unfinished task of the site goes, whatever other
				// servers it uses.
				dao.CommandText="delete from TaskInf where site_id="+this.cbb_site.SelectedValue+" and state<2";
				dao.RunSql();
				if(this.cb_IsDeleTask.Checked)
				{
					// Covers records on every server of the site, whatever that server's own
					// state.
					dao.CommandText="delete from UpDateInf where server_id in (select server_id from FtpServerInf where site_id="+
						this.cbb_site.SelectedValue+")";
				}
				else
				{
					dao.CommandText="delete from UpDateInf where server_id in (select server_id from FtpServerInf where site_id="+
						this.cbb_site.SelectedValue+") and state<2";
				}
				dao.RunSql();
				dao.Commit();
			}
			catch(Exception er)
			{
				dao.Rollback();
				MessageBox.Show ("删除网站遇到问题："+er.Message);
			}
			finally
			{
				dao.Close();
			}
			// Mode 0 reloads active sites, so the retired site disappears and indexflag follows
			// the new selection.
			this.BandCbb(0);
		}

		/// <summary>
		/// 绑定FTP主机下拉框
		/// </summary>
		private void BandFTPCbb()
		{
			ICommonDAO dao=DataFactory.GetDao();
			try
			{
				// With no site selected the FTP list keeps its current contents.
				if(this.cbb_site.SelectedIndex>-1)
				{
					dao.CommandText ="select server_name,server_id from FtpServerInf where site_id="+
						this.cbb_site.SelectedValue+"and state=1";
					DataTable dt=dao.GetTable();
					this.cbb_ftp.DataSource=dt;
					this.cbb_ftp.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_ftp.DisplayMember=dt.Columns[0].ColumnName;
				}
			}
			catch(Exception er)
			{
				MessageBox.Show ("加载下拉框遇到问题："+er.Message);
			}
			finally
			{
				dao.Close();
			}
		}
		/// <summary>
		/// 绑定网站下拉框和FTP下拉框	
		/// </summary>
		/// <param name="operater">网站下拉框的操作类型</param>
		private void BandCbb(int operater)
		{
			ICommonDAO dao=DataFactory.GetDao();
			try
			{
				// Saved before rebinding because assigning DataSource can change the selection;
				// mode 1 restores it.
				int i=this.cbb_site.SelectedIndex;
				dao.CommandText ="select site_name,site_id from SiteInf where state=1";
				DataTable dt=dao.GetTable();
				this.cbb_site.DataSource=dt;
				this.cbb_site.ValueMember=dt.Columns[1].ColumnName;
				this.cbb_site.DisplayMember=dt.Columns[0].ColumnName;
				// 0 records the selection in indexflag, 1 restores index i, and any other value
				// keeps the binding's default selection.
				if(operater==0)
				{
					this.indexflag=this.cbb_site.SelectedIndex;
				}
				else if(operater==1)
				{
					this.cbb_site.SelectedIndex=i;
				}

				if(this.cbb_site.SelectedIndex>-1)
				{
					dao.CommandText ="select server_name,server_id from FtpServerInf where site_id="+
						this.cbb_site.SelectedValue+" and state=1";
					dt=dao.GetTable();
					this.cbb_ftp.DataSource=dt;
					this.cbb_ftp.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_ftp.DisplayMember=dt.Columns[0].ColumnName;
				}
				else
				{
					// The DataSource must be cleared first, since a bound ComboBox does not allow
					// its Items to be modified.
					this.cbb_ftp.DataSource=null;
					this.cbb_ftp.Items.Clear();
				}
				
			}
			catch(Exception er)
			{
				MessageBox.Show ("加载下拉框遇到问题："+er.Message);
			}
			finally
			{
				dao.Close();
			}
		}
	}
}
