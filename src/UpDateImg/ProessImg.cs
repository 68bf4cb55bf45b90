/*
 * Batch-crops and watermarks the images in a folder tree from a Windows Forms window, with a live
 * preview. A click on process checks the paths. CheckSet1 then copies the crop margins, watermark
 * corner and offsets from the controls into fields. The handler creates the save folder and starts
 * a background thread. That thread walks the source tree, rebuilds each folder that has no
 * subfolders under the save folder, and hands each image to ImgProcess.CutAndAddWave with those
 * fields. The preview passes the same fields to ImgProcess.getCutAndAddWave and is redrawn through
 * setProView whenever a parameter control changes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace UpDateImg
{
	public class ProessImg : System.Windows.Forms.Form
	{
	    
	    /// <summary>
	    /// Worker running the batch; CheckSet1 refuses to run while it is alive.
	    /// </summary>
	    Thread thread;
	    DirectoryInfo dirSelect;
	    /// <summary>
	    /// Output folder of the leaf folder currently being processed, reassigned on each leaf.
	    /// </summary>
	    DirectoryInfo DirTemp;
	    DirectoryInfo dirSave;
	    string ProViewImgPath=null;
	    /// <summary>
	    /// Crop margins in pixels, each 0 to 400, copied from the numeric boxes by CheckSet1.
	    /// </summary>
	    int left;int right;int top; int bottom;
	    /// <summary>
	    /// waveType is 0 for no watermark, or 1 to 4 for top-left, top-right, bottom-left and
	    /// bottom-right; _x (0 to 200) and _y (0 to 300) are the offsets from the chosen sides.
	    /// </summary>
	    int waveType;int _x;int _y;
		private System.Windows.Forms.Panel panel_img;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btn_selectPath;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txt_selectPath;
		private System.Windows.Forms.Button btn_savePath;
		private System.Windows.Forms.TextBox txt_savePath;
		private System.Windows.Forms.Button btn_proess;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btn_proSeek;
		private System.Windows.Forms.CheckBox checkBox_wave;
		private System.Windows.Forms.Button bnt_selectWave;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton rd_leftTop;
		private System.Windows.Forms.RadioButton rd_rightTop;
		private System.Windows.Forms.TextBox txt_wavePath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rd_leftBottom;
		private System.Windows.Forms.RadioButton rd_rightbottom;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.NumericUpDown num_x;
		private System.Windows.Forms.NumericUpDown num_y;
		private System.Windows.Forms.NumericUpDown num_left;
		private System.Windows.Forms.NumericUpDown num_top;
		private System.Windows.Forms.NumericUpDown num_right;
		private System.Windows.Forms.NumericUpDown num_bottom;
		private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox check_newImg;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ProessImg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ProessImg));
			this.panel_img = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btn_selectPath = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txt_wavePath = new System.Windows.Forms.TextBox();
			this.rd_leftTop = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.num_x = new System.Windows.Forms.NumericUpDown();
			this.bnt_selectWave = new System.Windows.Forms.Button();
			this.checkBox_wave = new System.Windows.Forms.CheckBox();
			this.num_y = new System.Windows.Forms.NumericUpDown();
			this.rd_rightTop = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.rd_leftBottom = new System.Windows.Forms.RadioButton();
			this.rd_rightbottom = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.txt_selectPath = new System.Windows.Forms.TextBox();
			this.btn_savePath = new System.Windows.Forms.Button();
			this.txt_savePath = new System.Windows.Forms.TextBox();
			this.btn_proess = new System.Windows.Forms.Button();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.btn_proSeek = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.num_left = new System.Windows.Forms.NumericUpDown();
			this.num_top = new System.Windows.Forms.NumericUpDown();
			this.num_right = new System.Windows.Forms.NumericUpDown();
			this.num_bottom = new System.Windows.Forms.NumericUpDown();
			this.label10 = new System.Windows.Forms.Label();
			this.check_newImg = new System.Windows.Forms.CheckBox();
			this.panel_img.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.num_x)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_y)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.num_left)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_top)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_right)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.num_bottom)).BeginInit();
			this.SuspendLayout();
			// 
			// panel_img
			// 
			this.panel_img.AutoScroll = true;
			this.panel_img.Controls.Add(this.pictureBox1);
			this.panel_img.Location = new System.Drawing.Point(240,64);
			this.panel_img.Name = "panel_img";
			this.panel_img.Size = new System.Drawing.Size(688,504);
			this.panel_img.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(0,0);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// btn_selectPath
			// 
			this.btn_selectPath.Location = new System.Drawing.Point(8,0);
			this.btn_selectPath.Name = "btn_selectPath";
			this.btn_selectPath.TabIndex = 1;
			this.btn_selectPath.Text = "操作路径";
			this.btn_selectPath.Click += new System.EventHandler(this.btn_selectPath_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txt_wavePath);
			this.groupBox1.Controls.Add(this.rd_leftTop);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.num_x);
			this.groupBox1.Controls.Add(this.bnt_selectWave);
			this.groupBox1.Controls.Add(this.checkBox_wave);
			this.groupBox1.Controls.Add(this.num_y);
			this.groupBox1.Controls.Add(this.rd_rightTop);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.rd_leftBottom);
			this.groupBox1.Controls.Add(this.rd_rightbottom);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Location = new System.Drawing.Point(0,56);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(232,248);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "水印参数设置";
			// 
			// txt_wavePath
			// 
			this.txt_wavePath.Location = new System.Drawing.Point(4,48);
			this.txt_wavePath.Name = "txt_wavePath";
			this.txt_wavePath.ReadOnly = true;
			this.txt_wavePath.Size = new System.Drawing.Size(221,21);
			this.txt_wavePath.TabIndex = 5;
			this.txt_wavePath.Text = "还没有选择水印图片！";
			this.txt_wavePath.TextChanged += new System.EventHandler(this.txt_wavePath_TextChanged);
			// 
			// rd_leftTop
			// 
			this.rd_leftTop.Location = new System.Drawing.Point(40,96);
			this.rd_leftTop.Name = "rd_leftTop";
			this.rd_leftTop.Size = new System.Drawing.Size(64,24);
			this.rd_leftTop.TabIndex = 4;
			this.rd_leftTop.Text = "左上角";
			this.rd_leftTop.CheckedChanged += new System.EventHandler(this.rd_leftTop_CheckedChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16,208);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(103,17);
			this.label1.TabIndex = 3;
			this.label1.Text = "距离上边或下边：";
			// 
			// num_x
			// 
			this.num_x.Location = new System.Drawing.Point(120,144);
			this.num_x.Maximum = new System.Decimal(new int[] {
																  200,
																  0,
																  0,
																  0});
			this.num_x.Name = "num_x";
			this.num_x.Size = new System.Drawing.Size(56,21);
			this.num_x.TabIndex = 2;
			this.num_x.Value = new System.Decimal(new int[] {
																5,
																0,
																0,
																0});
			this.num_x.ValueChanged += new System.EventHandler(this.num_x_ValueChanged);
			// 
			// bnt_selectWave
			// 
			this.bnt_selectWave.Location = new System.Drawing.Point(136,16);
			this.bnt_selectWave.Name = "bnt_selectWave";
			this.bnt_selectWave.Size = new System.Drawing.Size(88,23);
			this.bnt_selectWave.TabIndex = 1;
			this.bnt_selectWave.Text = "选择水印图片";
			this.bnt_selectWave.Click += new System.EventHandler(this.bnt_selectWave_Click);
			// 
			// checkBox_wave
			// 
			this.checkBox_wave.Checked = true;
			this.checkBox_wave.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox_wave.Location = new System.Drawing.Point(8,16);
			this.checkBox_wave.Name = "checkBox_wave";
			this.checkBox_wave.Size = new System.Drawing.Size(128,24);
			this.checkBox_wave.TabIndex = 0;
			this.checkBox_wave.Text = "是否添加水印图片";
			// 
			// num_y
			// 
			this.num_y.Location = new System.Drawing.Point(120,200);
			this.num_y.Maximum = new System.Decimal(new int[] {
																  300,
																  0,
																  0,
																  0});
			this.num_y.Name = "num_y";
			this.num_y.Size = new System.Drawing.Size(56,21);
			this.num_y.TabIndex = 2;
			this.num_y.Value = new System.Decimal(new int[] {
																5,
																0,
																0,
																0});
			this.num_y.ValueChanged += new System.EventHandler(this.num_y_ValueChanged);
			// 
			// rd_rightTop
			// 
			this.rd_rightTop.Location = new System.Drawing.Point(128,96);
			this.rd_rightTop.Name = "rd_rightTop";
			this.rd_rightTop.Size = new System.Drawing.Size(64,24);
			this.rd_rightTop.TabIndex = 4;
			this.rd_rightTop.Text = "右上角";
			this.rd_rightTop.CheckedChanged += new System.EventHandler(this.rd_rightTop_CheckedChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16,80);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(91,17);
			this.label2.TabIndex = 3;
			this.label2.Text = "水印位置选择：";
			// 
			// rd_leftBottom
			// 
			this.rd_leftBottom.Location = new System.Drawing.Point(40,120);
			this.rd_leftBottom.Name = "rd_leftBottom";
			this.rd_leftBottom.Size = new System.Drawing.Size(80,24);
			this.rd_leftBottom.TabIndex = 4;
			this.rd_leftBottom.Text = "左下角";
			this.rd_leftBottom.CheckedChanged += new System.EventHandler(this.rd_leftBottom_CheckedChanged);
			// 
			// rd_rightbottom
			// 
			this.rd_rightbottom.Checked = true;
			this.rd_rightbottom.Location = new System.Drawing.Point(128,120);
			this.rd_rightbottom.Name = "rd_rightbottom";
			this.rd_rightbottom.Size = new System.Drawing.Size(64,24);
			this.rd_rightbottom.TabIndex = 4;
			this.rd_rightbottom.TabStop = true;
			this.rd_rightbottom.Text = "右下角";
			this.rd_rightbottom.CheckedChanged += new System.EventHandler(this.rd_rightbottom_CheckedChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16,152);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(103,17);
			this.label3.TabIndex = 3;
			this.label3.Text = "距离左边或右边：";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(8,176);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(221,17);
			this.label4.TabIndex = 3;
			this.label4.Text = "注：左上角和左下角时为左边,否则右边";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(8,224);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(221,17);
			this.label5.TabIndex = 3;
			this.label5.Text = "注：左上角和右上角时为上边,否则下边";
			// 
			// txt_selectPath
			// 
			this.txt_selectPath.Location = new System.Drawing.Point(88,0);
			this.txt_selectPath.Name = "txt_selectPath";
			this.txt_selectPath.Size = new System.Drawing.Size(648,21);
			this.txt_selectPath.TabIndex = 3;
			this.txt_selectPath.Text = "可直接复制地址到这里";
			this.txt_selectPath.TextChanged += new System.EventHandler(this.txt_selectPath_TextChanged);
			// 
			// btn_savePath
			// 
			this.btn_savePath.Location = new System.Drawing.Point(8,24);
			this.btn_savePath.Name = "btn_savePath";
			this.btn_savePath.TabIndex = 4;
			this.btn_savePath.Text = "保存路径";
			this.btn_savePath.Click += new System.EventHandler(this.btn_savePath_Click);
			// 
			// txt_savePath
			// 
			this.txt_savePath.Location = new System.Drawing.Point(88,24);
			this.txt_savePath.Name = "txt_savePath";
			this.txt_savePath.ReadOnly = true;
			this.txt_savePath.Size = new System.Drawing.Size(648,21);
			this.txt_savePath.TabIndex = 3;
			this.txt_savePath.Text = "";
			// 
			// btn_proess
			// 
			this.btn_proess.Font = new System.Drawing.Font("宋体",13F,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,((System.Byte)(134)));
			this.btn_proess.Location = new System.Drawing.Point(128,464);
			this.btn_proess.Name = "btn_proess";
			this.btn_proess.Size = new System.Drawing.Size(96,48);
			this.btn_proess.TabIndex = 5;
			this.btn_proess.Text = "开始处理";
			this.btn_proess.Click += new System.EventHandler(this.btn_proess_Click);
			// 
			// btn_proSeek
			// 
			this.btn_proSeek.Font = new System.Drawing.Font("宋体",9F,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,((System.Byte)(134)));
			this.btn_proSeek.Location = new System.Drawing.Point(8,464);
			this.btn_proSeek.Name = "btn_proSeek";
			this.btn_proSeek.Size = new System.Drawing.Size(112,24);
			this.btn_proSeek.TabIndex = 5;
			this.btn_proSeek.Text = "图片处理效果预览";
			this.btn_proSeek.Click += new System.EventHandler(this.btn_proSeek_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Controls.Add(this.label9);
			this.groupBox2.Controls.Add(this.num_left);
			this.groupBox2.Controls.Add(this.num_top);
			this.groupBox2.Controls.Add(this.num_right);
			this.groupBox2.Controls.Add(this.num_bottom);
			this.groupBox2.Location = new System.Drawing.Point(0,320);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(232,136);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "图片剪切";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(40,28);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(66,17);
			this.label6.TabIndex = 0;
			this.label6.Text = "左面剪切：";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(40,50);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(66,17);
			this.label7.TabIndex = 0;
			this.label7.Text = "上面剪切：";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(40,76);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(66,17);
			this.label8.TabIndex = 0;
			this.label8.Text = "右面剪切：";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(40,100);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(66,17);
			this.label9.TabIndex = 0;
			this.label9.Text = "下面剪切：";
			// 
			// num_left
			// 
			this.num_left.Location = new System.Drawing.Point(120,24);
			this.num_left.Maximum = new System.Decimal(new int[] {
																	 400,
																	 0,
																	 0,
																	 0});
			this.num_left.Name = "num_left";
			this.num_left.Size = new System.Drawing.Size(56,21);
			this.num_left.TabIndex = 2;
			this.num_left.ValueChanged += new System.EventHandler(this.num_left_ValueChanged);
			// 
			// num_top
			// 
			this.num_top.Location = new System.Drawing.Point(120,48);
			this.num_top.Maximum = new System.Decimal(new int[] {
																	400,
																	0,
																	0,
																	0});
			this.num_top.Name = "num_top";
			this.num_top.Size = new System.Drawing.Size(56,21);
			this.num_top.TabIndex = 2;
			this.num_top.ValueChanged += new System.EventHandler(this.num_top_ValueChanged);
			// 
			// num_right
			// 
			this.num_right.Location = new System.Drawing.Point(120,72);
			this.num_right.Maximum = new System.Decimal(new int[] {
																	  400,
																	  0,
																	  0,
																	  0});
			this.num_right.Name = "num_right";
			this.num_right.Size = new System.Drawing.Size(56,21);
			this.num_right.TabIndex = 2;
			this.num_right.ValueChanged += new System.EventHandler(this.num_right_ValueChanged);
			// 
			// num_bottom
			// 
			this.num_bottom.Location = new System.Drawing.Point(120,96);
			this.num_bottom.Maximum = new System.Decimal(new int[] {
																	   400,
																	   0,
																	   0,
																	   0});
			this.num_bottom.Name = "num_bottom";
			this.num_bottom.Size = new System.Drawing.Size(56,21);
			this.num_bottom.TabIndex = 2;
			this.num_bottom.ValueChanged += new System.EventHandler(this.num_bottom_ValueChanged);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(240,48);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(116,17);
			this.label10.TabIndex = 3;
			this.label10.Text = "图片处理效果预览：";
			// 
			// check_newImg
			// 
			this.check_newImg.Location = new System.Drawing.Point(8,488);
			this.check_newImg.Name = "check_newImg";
			this.check_newImg.Size = new System.Drawing.Size(112,24);
			this.check_newImg.TabIndex = 7;
			this.check_newImg.Text = "选择新图片预览";
			// 
			// ProessImg
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6,14);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(936,589);
			this.Controls.Add(this.check_newImg);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btn_proess);
			this.Controls.Add(this.btn_savePath);
			this.Controls.Add(this.txt_selectPath);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btn_selectPath);
			this.Controls.Add(this.panel_img);
			this.Controls.Add(this.txt_savePath);
			this.Controls.Add(this.btn_proSeek);
			this.Controls.Add(this.label10);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProessImg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "东革阿里图片批量剪切水印助手";
			this.panel_img.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.num_x)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_y)).EndInit();
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.num_left)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_top)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_right)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.num_bottom)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		
		private void btn_selectPath_Click(object sender, System.EventArgs e)
		{
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				// Setting this text raises txt_selectPath_TextChanged, which already fills the
				// save path; the next line sets the same value again.
				txt_selectPath.Text = folderBrowserDialog1.SelectedPath;
				txt_savePath.Text = folderBrowserDialog1.SelectedPath+"_new";
			} 
		}

		private void btn_savePath_Click(object sender, System.EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				// Keeps the source folder's last name under the chosen folder: source D:\photos
				// with E:\out chosen gives E:\out\photos.
				txt_savePath.Text = folderBrowserDialog1.SelectedPath+"\\"+txt_selectPath.Text.Substring(txt_selectPath.Text.LastIndexOf("\\")+1);
				if(txt_selectPath.Text==txt_savePath.Text)
				{
					// An empty save path makes btn_proess_Click refuse to start, so output is
					// never written into the source folder itself.
					txt_savePath.Text = "";
				}
				
			}
		}
		#region 处理
		private void btn_proess_Click(object sender, System.EventArgs e)
		{
			// The default hint text counts as no folder chosen.
			if(txt_selectPath.Text=="可直接复制地址到这里"||txt_savePath.Text=="")
			{
				MessageBox.Show("操作文件夹路径或保存路径没有选择！");
				return;
			}
			dirSelect  = new DirectoryInfo(txt_selectPath.Text.Trim());
			if(!dirSelect.Exists)//文件夹不存在
			{
				MessageBox.Show("操作文件夹路径不存在，请检查！");
				return;
			}
			// A three-character path such as C:\ is taken as a drive root.
			if(txt_selectPath.Text.Length==3)//根目录
			{
				MessageBox.Show("不能对盘符操作，请把要处理的一些文件夹放在一个文件夹中！");
				return;
			}
			// The top folder always has subfolders here, so files lying directly in it are never
			// processed.
			if(dirSelect.GetDirectories().Length<1)//没有文件夹
			{
				MessageBox.Show("批量处理多个文件夹的，所选目录下没有包含文件夹！");
				return;
			}
			// Copies the control values into fields before the worker starts, and before the save
			// folder is made, so a refused check leaves no folder behind; the worker reads only
			// these fields, never the controls.
			if(!CheckSet1())//检测是否选择水印图片等参数
			{
				return;
			}
			dirSave  = new DirectoryInfo(txt_savePath.Text.Trim());
			// An existing save folder is refused, so earlier output is never mixed with a new run.
			if(dirSave.Exists)//文件夹已经存在，避免冲突
			{
				MessageBox.Show("保存的文件夹已经存在，请重选！");
				return;
			}
			else
			{
				dirSave.Create();
			}
			//开始进行批量操作
			thread = new  Thread(new ThreadStart(ThreadFunc));
			// A background thread does not keep the process alive once the form closes.
			thread.IsBackground = true;
			thread.Start();
		}
		
		void ThreadFunc()//线程
		{
			try
			{
				// An exception from any file ends the whole walk, and the error message is shown
				// instead of the completion message.
				GetDirectoryInfos(dirSelect);
				MessageBox.Show("处理完成！");
			}
			catch(Exception ex)
			{
				MessageBox.Show("遇到错误："+ex.Message);
			}
			try
			{
				thread.Abort();
			}
			catch(System.Threading.ThreadAbortException)
			{
				
			}
			catch(Exception)
			{
				
			}
		}
		/// <summary>
		/// Recurses depth-first. Only folders without subfolders have their files processed; files
		/// beside subfolders are left alone.
		/// </summary>
		void GetDirectoryInfos(DirectoryInfo dir)
		{

			DirectoryInfo[] di = dir.GetDirectories();
			if(di.Length>0)
			{
				for(int i=0;i<di.Length;i++)
					GetDirectoryInfos(di[i]);
			}
			if(di.Length==0)//没有子目录,操作文件
			{
				// Mirrors the relative path: with D:\photos selected, D:\photos\a\b becomes "a\b"
				// under the save folder, and any missing intermediate folders are created.
				DirTemp  = dirSave.CreateSubdirectory(dir.FullName.Substring(dirSelect.FullName.Length+1));
				for(int i=0;i<dir.GetFiles().Length;i++)
				{
					// Extension without its leading dot, in any case, must be a whole name in this
					// list; files without one are passed over.
					if("|jpeg|jpg|gif|bmp|".IndexOf("|"+dir.GetFiles()[i].Extension.TrimStart('.').ToLowerInvariant()+"|")>=0)
					{//执行加水印和剪切
					    ImgProcess.CutAndAddWave(dir.GetFiles()[i].FullName,Path.Combine(DirTemp.FullName,dir.GetFiles()[i].Name),left,right,top,bottom,waveType,_x,_y);
						
					}
				}
			}
		}
		#endregion

		private void btn_proSeek_Click(object sender, System.EventArgs e)
		{
			if(!CheckSet1())
			{
				return;
			}
			
			// Asks for a preview image the first time, or when the new-image box is ticked;
			// otherwise the last one is reused.
			if(check_newImg.Checked||ProViewImgPath==null)
			{
				if(openFileDialog1.ShowDialog()==DialogResult.OK)
				{
					ProViewImgPath = openFileDialog1.FileName;
				}
				else
				{
					return;
				}
			}
			//--修改预备图片--
			pictureBox1.Image = ImgProcess.getCutAndAddWave(ProViewImgPath,left,right,top,bottom,waveType,_x,_y);
			// Sets the panel's scroll area to the full processed image size.
			panel_img.AutoScrollMinSize = new Size(pictureBox1.Image.Width,pictureBox1.Image.Height);
            
		}
		#region 操作
		/// <summary>
		/// Returns false, leaving the fields unchanged, when a batch is running, when the watermark
		/// is on but no file is chosen, or when there is neither a watermark nor any crop.
		/// </summary>
		private bool CheckSet1()//检测设置的
		{
			// While a batch runs its worker reads the fields and the watermark set here, so
			// nothing is changed until it ends.
			if(thread!=null&&thread.IsAlive)
			{
				return false;
			}
			if(checkBox_wave.Checked&&txt_wavePath.Text=="还没有选择水印图片！")
			{
				MessageBox.Show("还没有选择水印图片，请选择！");
				return false;
			}
			if(!checkBox_wave.Checked&&num_top.Value==0&&num_right.Value==0&&num_left.Value==0&&num_bottom.Value==0)
			{
				MessageBox.Show("没有选择加水印也没有选择剪切图片，请设置！");
				return false;
			}
			//正常，设置参数为全局的
			if(!checkBox_wave.Checked)
				waveType=0;
			else if((rd_leftTop.Checked))
				waveType=1;
			else if(rd_rightTop.Checked)
				waveType=2;
			else if(rd_leftBottom.Checked)
				waveType=3;
			else if(rd_rightbottom.Checked)
				waveType=4;
			// The numeric boxes hold whole numbers, so the conversion does not round.
			left = Convert.ToInt32(num_left.Value);
			right = Convert.ToInt32(num_right.Value);
			top = Convert.ToInt32(num_top.Value);
			bottom = Convert.ToInt32(num_bottom.Value);
			_x = Convert.ToInt32(num_x.Value);
			_y = Convert.ToInt32(num_y.Value);
			if(waveType>0)
			{
				// The watermark file is reloaded into ImgProcess on every successful check,
				// including each preview refresh; the previous one is released.
				if(ImgProcess.waveImg!=null)
					ImgProcess.waveImg.Dispose();
				// Image.FromFile keeps the file open until the image is disposed.
				ImgProcess.waveImg = Image.FromFile(txt_wavePath.Text);
				ImgProcess.waveWidth = ImgProcess.waveImg.Width;
				ImgProcess.waveHeight = ImgProcess.waveImg.Height;
			}
			return true;
		}

		private void bnt_selectWave_Click(object sender, System.EventArgs e)
		{
			
			// Sets the filter for the watermark file; the same dialog is reused for the preview
			// image, so that picker keeps this filter afterward.
			openFileDialog1.Filter="*.jpg|*.jpg|*.bmp|*.bmp|*.png|*.png|*.gif|*.gif";
			if(openFileDialog1.ShowDialog()==DialogResult.OK)
			{
				txt_wavePath.Text = openFileDialog1.FileName;
			}
		}
		#endregion

		/// <summary>
		/// Typing or pasting a source path replaces any save path chosen earlier with the source
		/// plus "_new", for example D:\photos_new.
		/// </summary>
		private void txt_selectPath_TextChanged(object sender, System.EventArgs e)
		{
			txt_savePath.Text = txt_selectPath.Text.Trim()+"_new";
		}

		/// <summary>
		/// Runs the form's message loop until the window closes.
		/// </summary>
		public static void Main()
		{
			Application.Run(new ProessImg());
		}

		private void num_bottom_ValueChanged(object sender, System.EventArgs e)
		{
			//修改图片
			setProView();
		}
		/// <summary>
		/// Does nothing until a preview image has been chosen. Otherwise it re-runs CheckSet1 and
		/// redraws the preview with the fresh fields.
		/// </summary>
		private void setProView()
		{
			
				if(ProViewImgPath==null||!CheckSet1())
				{
					return;
				}
				Image old = pictureBox1.Image;
				pictureBox1.Image = ImgProcess.getCutAndAddWave(ProViewImgPath,left,right,top,bottom,waveType,_x,_y);
				// The old image is disposed only after the new one is assigned, so the picture box
				// never holds a disposed image.
				if(old!=null)
					old.Dispose();
				panel_img.AutoScrollMinSize = new Size(pictureBox1.Image.Width,pictureBox1.Image.Height);
			
		}
		private void num_right_ValueChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void num_top_ValueChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void num_left_ValueChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void num_y_ValueChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void num_x_ValueChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void rd_leftTop_CheckedChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void rd_rightTop_CheckedChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void rd_leftBottom_CheckedChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		private void rd_rightbottom_CheckedChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

		/// <summary>
		/// Choosing a new watermark redraws the preview, and CheckSet1 reloads the watermark from
		/// the new path.
		/// </summary>
		private void txt_wavePath_TextChanged(object sender, System.EventArgs e)
		{
			setProView();
		}

	}
}
