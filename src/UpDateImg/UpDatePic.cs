/*
 * Scans a chosen folder tree for image folders and records them as an upload task in a database.
 * The constructor fills the site, FTP host and channel combo boxes, and a committed site change
 * reloads the host and channel lists. The scan button calls GetDirectoryInfos, which deletes
 * non-image files and folders left without images while filling the shared table dt and the
 * counters; only a scan that finds image folders enables the task button. The task button then
 * writes one TaskInf row and, for each table row, a ForderInf and an UpDateInf row in one
 * transaction. Editing the path re-enables the scan and disables the task button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace UpDateImg
{
	/// <summary>
	/// UpDatePic 的摘要说明。
	/// </summary>
	public class UpDatePic : System.Windows.Forms.Form
	{
		/// <summary>
		/// One row per image folder from the last scan; btn_UpData_Click reads it, so it needs a
		/// scan first.
		/// </summary>
		private DataTable dt;
		private DataRow dr;
		private DataColumn coll;//路径
		private DataColumn files;//包含文件数
		private DataColumn exten;//文件类型

		/// <summary>
		/// These four counters are reset at the start of each scan and incremented only by
		/// GetDirectoryInfos.
		/// </summary>
		private int delete;//删除文件数
		private int forderdelete;//删除空文件夹数
		private int FileCount;//总共文件数
		private int ForderCount;//包含图片的文件夹数量
		/// <summary>
		/// Index of the site whose hosts and channels were last loaded, so a committed change to
		/// the same site does not reload them.
		/// </summary>
		private int indexflag;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Button txt_selectPath;
		private System.Windows.Forms.TextBox txt_path;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button btn_PreUpData;
		private System.Windows.Forms.Button btn_UpData;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cbb_site;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox cbb_ftp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbb_Imgclass;
		private System.Windows.Forms.RadioButton rad_zhiding;
		private System.Windows.Forms.RadioButton rad_pingjun;
		private System.Windows.Forms.RadioButton rad_suiji;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lbl_msg;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UpDatePic()
		{
			//
			// Windows 窗体设计器支持所必需的
			//

			//初始化无参数初始化方法
			InitializeComponent();
			// Mono's DataGrid throws when it loses the focus with no data source: an empty table until the first scan.
			this.dataGrid1.DataSource=new DataTable();

			//更新网站列表

			ACCP.DAO.ICommonDAO data=ACCP.DAO.DataFactory.GetDao();
			try
			{

				data.CommandText="select site_name,site_id from SiteInf where state=1";
				System.Data.DataTable dt= data.GetTable();
				this.cbb_site.DataSource=dt;
				this.cbb_site.ValueMember=dt.Columns[1].ColumnName;
				this.cbb_site.DisplayMember=dt.Columns[0].ColumnName;

				// Recorded here so that choosing the site already shown later does not query
				// again.
				indexflag=cbb_site.SelectedIndex;


				//只有有网站存在才添加 FTP主机 与网站频道
				if(cbb_site.SelectedIndex>-1)
				{
					


					data.CommandText="select server_name,server_id from FtpServerInf where site_id="+
						cbb_site.SelectedValue+"and state=1";
					dt=data.GetTable();
					this.cbb_ftp.DataSource=dt;
					this.cbb_ftp.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_ftp.DisplayMember=dt.Columns[0].ColumnName;


					data.CommandText="select channel_name,channel_id from ChannelInf where site_id="+cbb_site.SelectedValue;
					dt=data.GetTable();




					this.cbb_Imgclass.DataSource=dt;
					this.cbb_Imgclass.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_Imgclass.DisplayMember=dt.Columns[0].ColumnName;
				}
			}
			catch(Exception exp)
			{
				lbl_msg.Text="加载下拉框遇到问题："+exp.Message;
			}
			finally
			{
				// Runs whether or not the loads succeeded, so the connection is closed either way.
				data.Close();
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UpDatePic));
			this.txt_selectPath = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.txt_path = new System.Windows.Forms.TextBox();
			this.btn_PreUpData = new System.Windows.Forms.Button();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.btn_UpData = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rad_zhiding = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cbb_site = new System.Windows.Forms.ComboBox();
			this.cbb_ftp = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbb_Imgclass = new System.Windows.Forms.ComboBox();
			this.rad_pingjun = new System.Windows.Forms.RadioButton();
			this.rad_suiji = new System.Windows.Forms.RadioButton();
			this.lbl_msg = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// txt_selectPath
			// 
			this.txt_selectPath.Location = new System.Drawing.Point(8, 15);
			this.txt_selectPath.Name = "txt_selectPath";
			this.txt_selectPath.Size = new System.Drawing.Size(136, 22);
			this.txt_selectPath.TabIndex = 1;
			this.txt_selectPath.Text = "选择要上传的根文件夹";
			this.txt_selectPath.Click += new System.EventHandler(this.txt_selectPath_Click);
			// 
			// txt_path
			// 
			this.txt_path.Location = new System.Drawing.Point(144, 16);
			this.txt_path.Name = "txt_path";
			this.txt_path.Size = new System.Drawing.Size(504, 21);
			this.txt_path.TabIndex = 2;
			this.txt_path.Text = "可以直接复制文件夹绝对路径到这里！";
			this.txt_path.TextChanged += new System.EventHandler(this.txt_path_TextChanged);
			// 
			// btn_PreUpData
			// 
			this.btn_PreUpData.Location = new System.Drawing.Point(368, 72);
			this.btn_PreUpData.Name = "btn_PreUpData";
			this.btn_PreUpData.Size = new System.Drawing.Size(136, 23);
			this.btn_PreUpData.TabIndex = 6;
			this.btn_PreUpData.Text = "统计一下先";
			this.btn_PreUpData.Click += new System.EventHandler(this.btn_PreUpData_Click);
			// 
			// dataGrid1
			// 
			this.dataGrid1.AllowDrop = true;
			this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGrid1.CaptionVisible = false;
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(5, 144);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.ReadOnly = true;
			this.dataGrid1.Size = new System.Drawing.Size(659, 352);
			this.dataGrid1.TabIndex = 7;
			// 
			// btn_UpData
			// 
			this.btn_UpData.Enabled = false;
			this.btn_UpData.Location = new System.Drawing.Point(512, 72);
			this.btn_UpData.Name = "btn_UpData";
			this.btn_UpData.Size = new System.Drawing.Size(120, 23);
			this.btn_UpData.TabIndex = 7;
			this.btn_UpData.Text = "添加上传任务";
			this.btn_UpData.Click += new System.EventHandler(this.btn_UpData_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.rad_zhiding);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.cbb_site);
			this.groupBox1.Controls.Add(this.txt_selectPath);
			this.groupBox1.Controls.Add(this.txt_path);
			this.groupBox1.Controls.Add(this.btn_PreUpData);
			this.groupBox1.Controls.Add(this.btn_UpData);
			this.groupBox1.Controls.Add(this.cbb_ftp);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cbb_Imgclass);
			this.groupBox1.Controls.Add(this.rad_pingjun);
			this.groupBox1.Controls.Add(this.rad_suiji);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(656, 100);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "参数设置";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(24, 76);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(110, 17);
			this.label2.TabIndex = 13;
			this.label2.Text = "FTP主机选择方案：";
			// 
			// rad_zhiding
			// 
			this.rad_zhiding.Checked = true;
			this.rad_zhiding.Location = new System.Drawing.Point(136, 72);
			this.rad_zhiding.Name = "rad_zhiding";
			this.rad_zhiding.Size = new System.Drawing.Size(72, 24);
			this.rad_zhiding.TabIndex = 12;
			this.rad_zhiding.TabStop = true;
			this.rad_zhiding.Text = "手动选择";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(224, 45);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(85, 17);
			this.label7.TabIndex = 11;
			this.label7.Text = "FTP主机选择：";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(8, 47);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(66, 17);
			this.label6.TabIndex = 10;
			this.label6.Text = "网站选择：";
			// 
			// cbb_site
			// 
			this.cbb_site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbb_site.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbb_site.Location = new System.Drawing.Point(80, 40);
			this.cbb_site.Name = "cbb_site";
			this.cbb_site.Size = new System.Drawing.Size(144, 20);
			this.cbb_site.TabIndex = 3;
			this.cbb_site.SelectionChangeCommitted += new System.EventHandler(this.cbb_site_SelectionChangeCommitted);
			// 
			// cbb_ftp
			// 
			this.cbb_ftp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbb_ftp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbb_ftp.Location = new System.Drawing.Point(309, 40);
			this.cbb_ftp.Name = "cbb_ftp";
			this.cbb_ftp.Size = new System.Drawing.Size(144, 20);
			this.cbb_ftp.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(456, 46);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(66, 17);
			this.label1.TabIndex = 11;
			this.label1.Text = "网站频道：";
			// 
			// cbb_Imgclass
			// 
			this.cbb_Imgclass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbb_Imgclass.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbb_Imgclass.Location = new System.Drawing.Point(525, 40);
			this.cbb_Imgclass.Name = "cbb_Imgclass";
			this.cbb_Imgclass.Size = new System.Drawing.Size(128, 20);
			this.cbb_Imgclass.TabIndex = 5;
			// 
			// rad_pingjun
			// 
			this.rad_pingjun.Location = new System.Drawing.Point(216, 72);
			this.rad_pingjun.Name = "rad_pingjun";
			this.rad_pingjun.Size = new System.Drawing.Size(72, 24);
			this.rad_pingjun.TabIndex = 12;
			this.rad_pingjun.Text = "平均分布";
			// 
			// rad_suiji
			// 
			this.rad_suiji.Location = new System.Drawing.Point(288, 72);
			this.rad_suiji.Name = "rad_suiji";
			this.rad_suiji.Size = new System.Drawing.Size(72, 24);
			this.rad_suiji.TabIndex = 12;
			this.rad_suiji.Text = "随机分配";
			// 
			// lbl_msg
			// 
			this.lbl_msg.ForeColor = System.Drawing.Color.Red;
			this.lbl_msg.Location = new System.Drawing.Point(8, 112);
			this.lbl_msg.Name = "lbl_msg";
			this.lbl_msg.Size = new System.Drawing.Size(648, 32);
			this.lbl_msg.TabIndex = 10;
			this.lbl_msg.Text = " 注意：统计时 将删除选择文件夹下所有非图片文件和空文件夹  谨慎选择！！！";
			this.lbl_msg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// UpDatePic
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(664, 501);
			this.Controls.Add(this.lbl_msg);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.dataGrid1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "UpDatePic";
			this.Text = "添加上传任务";
			this.Closed += new System.EventHandler(this.UpDatePic_Closed);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void UpDatePic_Closed(object sender, System.EventArgs e)
		{
			FormMarkStatic.UpDatePic=false;
		}


		/// <summary>
		/// 打开文件夹选择对话框选择要上传的根文件夹
		/// </summary>
		private void txt_selectPath_Click(object sender, System.EventArgs e)
		{
			if(folderBrowserDialog1.ShowDialog()==DialogResult.OK)
			{
				txt_path.Text=folderBrowserDialog1.SelectedPath;
			}

		}

		private void btn_PreUpData_Click(object sender, System.EventArgs e)
		{
			if(txt_path.Text=="")
			{
				lbl_msg.Text="没有选择文件夹呢！";
				return;
			}
			System.IO.DirectoryInfo MainPath=new System.IO.DirectoryInfo(txt_path.Text.Trim());
			if(!MainPath.Exists)
			{
				lbl_msg.Text="文件夹路径错误，请检查！";
				return;
			}
			
			
			// A new table each scan, so rows from an earlier scan never reach a new task; its name
			// must match the MappingName set below.
			dt=new DataTable("Customers");//建立表
			FileCount=0;ForderCount=0;delete=0;forderdelete=0;
			coll=dt.Columns.Add("文件夹路径",typeof(string));
			files=dt.Columns.Add("包含文件数",typeof(string));
			exten=dt.Columns.Add("文件类型",typeof(string));


			try
			{
				GetDirectoryInfos(MainPath);
				this.dataGrid1.DataSource=dt;
				// The style maps to the table by name, and its column styles are then found by the
				// column captions to set widths.
				DataGridTableStyle ts=new DataGridTableStyle();
				ts.MappingName="Customers";
				this.dataGrid1.TableStyles.Clear();
				this.dataGrid1.TableStyles.Add(ts);
				this.dataGrid1.TableStyles["Customers"].GridColumnStyles["文件夹路径"].Width=480;
				this.dataGrid1.TableStyles["Customers"].GridColumnStyles["包含文件数"].Width=75;
				this.dataGrid1.TableStyles["Customers"].GridColumnStyles["文件类型"].Width=65;
			}
			catch(Exception exp)
			{
				lbl_msg.Text="遇到错误："+exp.Message;
				return;
			}


			this.lbl_msg.Text="包含有图片的文件夹"+ForderCount+"个,文件"+FileCount+"个,删除"+
				delete+"个非图片文件,删除空文件夹"+forderdelete+"！";
			// Both branches disable the scan button; only editing the path (txt_path_TextChanged)
			// turns it back on.
			if(ForderCount>0)
			{
				this.btn_PreUpData.Enabled=false;
				this.btn_UpData.Enabled=true;
			}
			else
			{
				this.btn_PreUpData.Enabled=false;
				this.btn_UpData.Enabled=false;
			}
						
			
		}

		/// <summary>
		/// Recurses into subfolders first, then re-reads this folder, so a folder whose subfolders
		/// were all deleted is handled as a leaf. Only folders with no subfolders left have their
		/// files checked; for example, if root holds only folder a, and a holds only readme.txt,
		/// the file and a are deleted, and then root, now empty, is deleted too.
		/// </summary>
		private void GetDirectoryInfos(DirectoryInfo dir)
		{
			//检查是否全部是文件夹
			DirectoryInfo[] dirs = dir.GetDirectories();
			if(dirs.Length > 0) 
			{
				//把下一级文件夹传入本函数继续查找
				for(int i=0;i<dirs.Length;i++)
					GetDirectoryInfos(dirs[i]);
			}

			dir.Refresh();		//刷新对象
			dirs = dir.GetDirectories();	//再读取一次
			if(dirs.Length==0)
			{
				int picCount=0;
				// Counts down and calls GetFiles anew each step, so deleting entry i leaves the
				// entries below i where they were.
				for(int i=dir.GetFiles().Length-1;i>-1;i--)
				{
					string temp=dir.GetFiles()[i].Extension;
					// The empty check guards Substring(1), which drops the leading dot, against
					// files with no extension. The extension must be a whole name of the list, in
					// any case.
					if(temp!="" &&  "|jpeg|jpg|gif|bmp|".IndexOf("|"+temp.Substring(1).ToLowerInvariant()+"|")>-1)
					{
						picCount++;
					}
					else
					{
						dir.GetFiles()[i].Delete();
						delete++;
					}
					// Counts every file seen, deleted or kept, and this total is later stored with
					// the task.
					FileCount++;
				}
				if(picCount>0)
				{
					//包含有图片的文件夹只有进去了才添加到表里，不然则删除！
					ForderCount++;
					dr=dt.NewRow();
					dr[0]=dir.FullName;
					dr[1]=picCount;
					// Only the first remaining file's extension is kept; after the deletions
					// above, every remaining file has one of the listed extensions.
					dr[2]=dir.GetFiles()[0].Extension;
					dt.Rows.Add(dr);
				}
				else
				{
					// A non-recursive delete, which works here because the folder has no
					// subfolders and all its files were just deleted.
					dir.Delete();
					forderdelete++;
				}				
			}//删除空文件夹
		}

		private void btn_UpData_Click(object sender, System.EventArgs e)
		{
			if(cbb_ftp.SelectedIndex==-1 ||cbb_site.SelectedIndex==-1 || 
				cbb_Imgclass.SelectedIndex==-1)
			{
				lbl_msg.Text="网站 FTP主机 网站频道都要先添加！";
				return;
			}

			// Disabled before writing so a second click cannot add the same task; it is enabled
			// again only when the write fails.
			this.btn_UpData.Enabled=false;
			ACCP.DAO.ICommonDAO data=ACCP.DAO.DataFactory.GetDao();	

			// Folder ids below add the row index to a time string, for example row 3 gives "F"
			// plus the time plus "3".
			string task_id="T"+DateStringSuppot.getSystemTimeStr();
			data.CommandText="insert into TaskInf (task_id,channel_id,forders,files,site_id) values ('"+
				task_id+"',"+
				cbb_Imgclass.SelectedValue+","+ForderCount+","+FileCount+","+
				this.cbb_site.SelectedValue+")";
			string forder_id;
			string dateTime=DateStringSuppot.getSystemTimeString();
			int ftpnum=0;
			Random ranftp=new Random();

			try
			{
				// The task row, folder rows and link rows are committed together, or all rolled
				// back by the catch below.
				data.BeginTrans();
				data.RunSql();

				for(int i=0;i<dt.Rows.Count;i++)
				{
					forder_id="F"+dateTime+i;
					data.CommandText=
						"insert into ForderInf (forder_id,forder_road,forder_sumpin) values ('"+
						forder_id+"','"+dt.Rows[i][0].ToString().Replace("'","''")+"',"+
						dt.Rows[i][1].ToString()+")";

					// If the folder insert throws, the id already stored for the same path is read
					// and used instead.
					try
					{
						data.RunSql();
					}
					catch
					{
						data.CommandText="select forder_id from ForderInf where forder_road='"+
							dt.Rows[i][0].ToString().Replace("'","''")+"'";
						forder_id=(data.GetScalar()).ToString();
					}


					// With one host, or with manual choice, the host the user selected is used for
					// every row.
					if(cbb_ftp.Items.Count>1)
					{
						if(rad_suiji.Checked)
						{
							// Next's upper bound is exclusive, so every index from 0 to Count-1
							// can be chosen; setting SelectedIndex also changes the SelectedValue
							// read below.
							cbb_ftp.SelectedIndex=ranftp.Next(0,cbb_ftp.Items.Count);
						}
						else if(rad_pingjun.Checked)
						{
							// Round robin: with 3 hosts, rows 0 to 4 get hosts 0, 1, 2, 0, 1.
							cbb_ftp.SelectedIndex=ftpnum;
							ftpnum++;
							if(ftpnum==cbb_ftp.Items.Count)
							{
								ftpnum=0;
							}
						}
					}

					data.CommandText="insert into UpDateInf (task_id,forder_id,server_id,file_exten) values ('"+
						task_id+"','"+forder_id.Replace("'","''")+"',"+ this.cbb_ftp.SelectedValue+",'"+
						dt.Rows[i][2].ToString().Replace("'","''")+"')";
		
					data.RunSql();
				}
				data.Commit();
				lbl_msg.Text="成功添加上传任务。可以继续添加！";
				// Clearing the path raises TextChanged, which re-enables the scan and keeps the
				// task button off.
				this.txt_path.Text="";

			}
			catch(Exception exp)
			{
				// Undoes every row written so far, and the button is enabled again so the user can
				// retry.
				data.Rollback();
				lbl_msg.Text="错误："+exp.Message;
				btn_UpData.Enabled=true;
			}
			finally
			{
				data.Close();//最后采用关闭方式 以释放资源
			}


		}

		private void txt_path_TextChanged(object sender, System.EventArgs e)
		{
			btn_PreUpData.Enabled=true;
			btn_UpData.Enabled=false;
		}

		/// <summary>
		/// SelectionChangeCommitted is raised by user choices, not by the DataSource assignments in
		/// the constructor.
		/// </summary>
		private void cbb_site_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			//只有当用户选择了不同选项才进行改变
			if(cbb_site.SelectedIndex!=indexflag)
			{
				ACCP.DAO.ICommonDAO data=ACCP.DAO.DataFactory.GetDao();
				try
				{
					data.CommandText="select server_name,server_id from FtpServerInf where site_id="+
						cbb_site.SelectedValue+"and state=1";
					System.Data.DataTable dt= data.GetTable();
					this.cbb_ftp.DataSource=dt;
					this.cbb_ftp.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_ftp.DisplayMember=dt.Columns[0].ColumnName;

				
					data.CommandText="select channel_name,channel_id from ChannelInf where site_id="+cbb_site.SelectedValue;
					dt=data.GetTable();
	
					this.cbb_Imgclass.DataSource=dt;
					this.cbb_Imgclass.ValueMember=dt.Columns[1].ColumnName;
					this.cbb_Imgclass.DisplayMember=dt.Columns[0].ColumnName;
				}
				catch(Exception exp)
				{
					lbl_msg.Text="加载FTP服务器遇到错误："+exp.Message;
				}
				finally
				{
					data.Close();
				}
				// Updated even if loading failed, so picking the same site again does not retry
				// the load.
				indexflag=cbb_site.SelectedIndex;
			}
		}
	}
}
