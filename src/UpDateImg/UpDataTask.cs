/*
 * A dialog that lists the upload tasks not yet finished, and either hands the selected task to the
 * upload control window or deletes it. The constructor fills the drop-down from TaskInf through a
 * DAO that is closed again in every case. Uploading reuses an open UpDateContrl child of the same
 * MDI parent when FormMarkStatic.UpDateContrl says one exists, and otherwise creates one. Deleting
 * removes the task and its unfinished folder rows, then reloads the list on the same connection.
 * FormMarkStatic.UpDataTask is cleared whenever this dialog goes away.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ACCP.DAO;
namespace UpDateImg
{
	/// <summary>
	/// UpDataTask 的摘要说明。
	/// </summary>
	public class UpDataTask : System.Windows.Forms.Form
	{
        private GroupBox groupBox1;
        private Label label1;
        private Label label2;
        private Button btn_ok;
        private ComboBox cbb_task;
        private Button btn_dele;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;



        public UpDataTask()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
            // If loading fails, the error is shown but the form still opens, with an empty list.
            // The finally block closes the connection on both paths.
            ICommonDAO dao=DataFactory.GetDao();
            try
            {
                BandCbb(dao);
            }
            catch (Exception errmsg)
            {
                MessageBox.Show("错误："+errmsg.Message);
            }
            finally
            {
                dao.Close();
            }
		}

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; null becomes
        /// an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        private void BandCbb(ICommonDAO dao)
        {
            // Lists only tasks below state 2. State 1 (started) sorts before 0, then by task id.
            // The LEFT JOINs keep tasks that have no matching site or channel row; a missing
            // name is shown empty, as joining a null would blank the whole label.
            dao.CommandText = @"SELECT TaskInf.task_id,TaskInf.task_id+'|'+COALESCE(SiteInf.site_name,'')+'|'+COALESCE(ChannelInf.channel_name,'') as name
FROM (TaskInf LEFT JOIN ChannelInf ON TaskInf.channel_id = ChannelInf.channel_id) LEFT JOIN SiteInf ON TaskInf.site_id = SiteInf.site_id
WHERE TaskInf.state<2 ORDER BY TaskInf.state DESC , TaskInf.task_id;";
            System.Data.DataTable dt = dao.GetTable();
            cbb_task.DataSource = dt;
            cbb_task.DisplayMember = "name";
            // SelectedValue then yields the task_id column, which both buttons pass on as the task
            // number.
            cbb_task.ValueMember = "task_id";
        }



		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UpDataTask));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cbb_task = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_dele = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btn_dele);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbb_task);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btn_ok);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(424, 112);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(412, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "说明：列出未完成的任务编号和图片分类，由编号可看出添加的先后顺序。";
            // 
            // cbb_task
            // 
            this.cbb_task.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbb_task.Location = new System.Drawing.Point(88, 20);
            this.cbb_task.Name = "cbb_task";
            this.cbb_task.Size = new System.Drawing.Size(328, 20);
            this.cbb_task.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "待上传任务：";
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(88, 72);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(104, 23);
            this.btn_ok.TabIndex = 1;
            this.btn_ok.Text = "上传选中任务";
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_dele
            // 
            this.btn_dele.Location = new System.Drawing.Point(232, 72);
            this.btn_dele.Name = "btn_dele";
            this.btn_dele.Size = new System.Drawing.Size(120, 23);
            this.btn_dele.TabIndex = 3;
            this.btn_dele.Text = "删除选中任务";
            this.btn_dele.Click += new System.EventHandler(this.btn_dele_Click);
            // 
            // UpDataTask
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(440, 133);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpDataTask";
            this.Text = "选择上传OR删除任务";
            this.Closed += new System.EventHandler(this.UpDataTask_Closed);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private void UpDataTask_Closed(object sender, EventArgs e)
        {
            // Marks this dialog as no longer open.
            FormMarkStatic.UpDataTask = false;
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the list is empty, so there is no task to pass on.
            if (cbb_task.SelectedIndex == -1)
            {
                MessageBox.Show("没有选择未上传完的任务！");
                return;
            }
            // The flag says a control window exists, so it is searched for among the MDI parent's
            // children by full type name.
            if (FormMarkStatic.UpDateContrl)
            {
                for (int i = 0; i < this.MdiParent.MdiChildren.Length; i++)
                {
                    if (this.MdiParent.MdiChildren[i].GetType().ToString() == "UpDateImg.UpDateContrl")
                    {
                        UpDateContrl wjr = (UpDateContrl)this.MdiParent.MdiChildren[i];
                        // A window that is still uploading is not interrupted; the user must stop
                        // it first.
                        if (wjr.IsUpData)
                        {
                            MessageBox.Show("正在执行任务上传呢，先停止后才可执行该任务！");
                            return;
                        }
                        wjr.Visible = true;
                        wjr.Activate();
                        wjr.WindowState = FormWindowState.Normal;
                        // The window is brought back first, because it may have been hidden, and
                        // then starts the chosen task.
                        wjr.SetTaskSatrt(cbb_task.SelectedValue.ToString());
                        FormMarkStatic.UpDataTask = false;
                        this.Dispose();
                        return;
                    }
                }
                // With the flag set but no matching child found, nothing happens and this dialog
                // stays open.
                return;
            }
            // The new window is made an MDI child before SetTaskSatrt, which reads MdiParent to
            // find the status labels.
            UpDateContrl wj = new UpDateContrl();
            FormMarkStatic.UpDateContrl = true;
            wj.MdiParent = this.MdiParent;
            wj.Show();
            FormMarkStatic.UpDataTask = false;
            wj.SetTaskSatrt(cbb_task.SelectedValue.ToString());
            this.Dispose();
        }

        private void btn_dele_Click(object sender, EventArgs e)
        {
            if (cbb_task.SelectedIndex == -1)
            {
                MessageBox.Show("没有选择未上传完的任务！");
                return;
            }
            ICommonDAO dao = DataFactory.GetDao();
            try
            {
                // Deletes the task row, then only those folder rows below state 2, so finished
                // folder rows are kept; the list is then rebuilt on the same open connection.
                dao.CommandText = "delete from TaskInf  where task_id='" + SqlText(cbb_task.SelectedValue) + "'";
                dao.RunSql();
                dao.CommandText = "delete from UpDateInf  where task_id='" + SqlText(cbb_task.SelectedValue) + "' and state<2";
                dao.RunSql();
                BandCbb(dao);
            }
            catch (Exception errmsg)
            {
                MessageBox.Show("错误："+errmsg.Message);
            }
            finally
            {
                dao.Close();
            }
        }

    }
}
