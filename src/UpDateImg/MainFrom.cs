/*
 * Builds the MDI container window and its status bar of six panels, which show left to right in
 * the order they are added in InitializeComponent.
 */
using System.Windows.Forms;

namespace UpDateImg
{
	/// <summary>
	/// MDI container of the image-upload screens. UpDateContrl writes its upload state into the
	/// status-bar panels and UpDataTask looks through MdiChildren for an open UpDateContrl.
	/// </summary>
	public class MainFrom : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusBar statusBar1;
		public System.Windows.Forms.StatusBarPanel p_state;
		public System.Windows.Forms.StatusBarPanel p_taskid;
		public System.Windows.Forms.StatusBarPanel P_forders;
		public System.Windows.Forms.StatusBarPanel p_files;
		/// <summary>
		/// p_now gets no width: as the Spring panel it takes whatever width the five fixed panels
		/// leave over.
		/// </summary>
		public System.Windows.Forms.StatusBarPanel p_now;
		public System.Windows.Forms.StatusBarPanel p_ip;

		public MainFrom()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.p_state = new System.Windows.Forms.StatusBarPanel();
			this.p_taskid = new System.Windows.Forms.StatusBarPanel();
			this.P_forders = new System.Windows.Forms.StatusBarPanel();
			this.p_files = new System.Windows.Forms.StatusBarPanel();
			this.p_now = new System.Windows.Forms.StatusBarPanel();
			this.p_ip = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.p_state)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.p_taskid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.P_forders)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.p_files)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.p_now)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.p_ip)).BeginInit();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 451);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.p_state,
																						  this.p_taskid,
																						  this.P_forders,
																						  this.p_files,
																						  this.p_now,
																						  this.p_ip});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(792, 22);
			this.statusBar1.TabIndex = 0;
			// 
			// p_state
			// 
			this.p_state.Text = "状态：空闲";
			this.p_state.Width = 90;
			// 
			// p_taskid
			// 
			this.p_taskid.Text = "任务：";
			this.p_taskid.Width = 140;
			// 
			// P_forders
			// 
			this.P_forders.Text = "文件夹：";
			this.P_forders.Width = 110;
			// 
			// p_files
			// 
			this.p_files.Text = "文件：";
			this.p_files.Width = 110;
			// 
			// p_now
			// 
			this.p_now.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.p_now.Text = "";
			// 
			// p_ip
			// 
			this.p_ip.Text = "主机：";
			this.p_ip.Width = 130;
			// 
			// MainFrom
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(792, 473);
			this.Controls.Add(this.statusBar1);
			this.IsMdiContainer = true;
			this.Name = "MainFrom";
			this.Text = "图片上传";
			((System.ComponentModel.ISupportInitialize)(this.p_state)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.p_taskid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.P_forders)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.p_files)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.p_now)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.p_ip)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
