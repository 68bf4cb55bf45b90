/*
 * An MDI control window that runs one upload task on a background thread and records its progress
 * in the database. The worker reads the task's pending UpDateInf rows and checks each local
 * folder's file count against ForderInf. It then creates or reuses a dated folder on the row's FTP
 * server, uploads through FTPClient.PutFolder, and marks the folder done. Status is written to
 * labels on the MainFrom parent, so SetTaskSatrt needs MdiParent set first. The buttons pause the
 * thread with Suspend, resume it, or stop it with Abort, and zhanting saves the position in the
 * current folder. With checkBox1 ticked, each finished task is followed by the next unfinished one
 * on the same thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using ACCP.DAO;
namespace UpDateImg
{
    /// <summary>
    /// UpDateContrl 的摘要说明。
    /// </summary>
    public class UpDateContrl : System.Windows.Forms.Form
    {
        /// <summary>
        /// True from SetTaskSatrt until SetTheardStop; UpDataTask reads it to refuse a second task
        /// while one runs.
        /// </summary>
        public bool IsUpData = false;
        /// <summary>
        /// Set while the worker is suspended, so that stopping can resume it before aborting.
        /// </summary>
        public bool IsPause = false;
        private MainFrom mf;
        private Thread thread;
        private FTPClient ftp;
        private string taskNumber;
        /// <summary>
        /// Total folder count of the task from TaskInf, used as the denominator in the folder
        /// display.
        /// </summary>
        int forders;
        /// <summary>
        /// Pending folder rows of the current task, in the order the worker uploads them.
        /// </summary>
        System.Data.DataTable dt;
        public CheckBox checkBox1;
        /// <summary>
        /// One connection shared by the setup calls and the worker, opened and closed repeatedly in
        /// ThreadFunc.
        /// </summary>
        ICommonDAO dao=null;
        /// <summary>
        /// Index of the file in the folder where PutFolder starts; 0 means from the first file.
        /// </summary>
        private int UpdataFiles=0;
        /// <summary>
        /// Folders already done: the task total minus the pending rows, then counted up after each
        /// folder.
        /// </summary>
        private int UpdataForders = 0;
        /// <summary>
        /// UpDateInf id of the folder being uploaded, or "-1" when none is in flight.
        /// </summary>
        private string ForderId = "-1";
        /// <summary>
        /// Stored in name_rand and handed to PutFolder, so a resumed folder reuses the same value.
        /// </summary>
        private string Rand;
        private Button btn_STOP;
        private System.Data.DataTable dtt;
        private string MonthForderStr;
        private string DayForderStr;
        private Button button1;
        /// <summary>
        /// Remote root path of the server of the current row.
        /// </summary>
        private string FtpRoad;


        System.IO.FileInfo[] dirs;
        DirectoryInfo dir;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        private Button btn_pahse;
        private Button btn_begin;

        public UpDateContrl()
        {
            //
            // Windows 窗体设计器支持所必需的
            //
            InitializeComponent();
            ftp = new FTPClient();
        }

        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Picks the first unfinished task, in the same order as the UpDataTask list. With no such
        /// task, the thread is created but never started and IsUpData stays false.
        /// </summary>
        public void SetTaskSatrt()
        {
            dao = DataFactory.GetDao();
            dao.CommandText = @"select top 1 task_id,forders from TaskInf where state<2 order by state desc,task_id asc";
            System.Data.DataTable dt = dao.GetTable();
            mf = (MainFrom)this.MdiParent;
            thread = new System.Threading.Thread(new ThreadStart(ThreadFunc));
            // A background thread does not keep the process alive after the main window closes.
            thread.IsBackground = true;
            if (dt.Rows.Count != 0)
            {
                IsUpData = true;
                taskNumber = dt.Rows[0][0].ToString();
                forders = int.Parse(dt.Rows[0][1].ToString());
                thread.Start();
            }
        }
        /// <summary>
        /// Starts the given task and reuses the connection from an earlier run if there is one.
        /// IsUpData is set before the folder count is read.
        /// </summary>
        public void SetTaskSatrt(string TaskNo)
        {
            taskNumber = TaskNo;
            mf = (MainFrom)this.MdiParent;
            thread = new System.Threading.Thread(new ThreadStart(ThreadFunc));
            thread.IsBackground = true;
            IsUpData = true;
            if (dao == null)
            {
                dao = DataFactory.GetDao();
            }
            dao.CommandText = "select forders from TaskInf where task_id='" + SqlText(taskNumber) + "'";
           
            forders = int.Parse((dao.GetScalar()).ToString());
            thread.Start();
        }


        public void ThreadFunc()
        {
   

            try

            {
                dao.Open();
                // State 1 marks the task as started, and the task lists sort started tasks first.
                dao.CommandText = "update TaskInf set state=1 where task_id='" + SqlText(taskNumber) + "'";
                dao.RunSql();
                // State DESC puts a folder already in progress (state 1) first, so it resumes
                // before new ones.
                dao.CommandText = @"SELECT ForderInf.forder_road, UpDateInf.id,UpDateInf.state, FtpServerInf.ftp_ip, FtpServerInf.ftp_username, FtpServerInf.ftp_pwd, FtpServerInf.ftp_ftpRoad
FROM (UpDateInf Left JOIN FtpServerInf ON FtpServerInf.server_id = UpDateInf.server_id) Left JOIN ForderInf ON UpDateInf.forder_id = ForderInf.forder_id
WHERE (((UpDateInf.task_id)='" + SqlText(taskNumber) + "' and UpDateInf.state<2)) ORDER BY UpDateInf.state DESC , UpDateInf.id;";
                dt = dao.GetTable();
                if (dt.Rows.Count == 0)
                {
                    //没有文件夹 表示完成
                    dao.CommandText = "update TaskInf set state=2 where task_id='" + SqlText(taskNumber) + "'";
                    dao.RunSql();
                    // Ends the worker through the abort in SetTheardStop, so the first-row reads
                    // below are never reached with an empty table.
                    SetTheardStop();
                }
                //判断待执行的队列是否为空
                dao.Close();
                // Example: a task of 5 folders with 2 still pending gives 3, and the display then
                // shows 4/5.
                UpdataForders = forders - dt.Rows.Count;
                // The first row's server is connected; a later row on another host reconnects at
                // the end of the loop.
                ftp = new FTPClient();
                ftp.RemoteHost = dt.Rows[0]["ftp_ip"].ToString();
                ftp.RemoteUser = dt.Rows[0]["ftp_username"].ToString();
                ftp.RemotePass = dt.Rows[0]["ftp_pwd"].ToString();
                ftp.RemotePath = dt.Rows[0]["ftp_ftpRoad"].ToString();
                mf.p_state.Text = "状态：上传";
                mf.p_taskid.Text = "任务：" + taskNumber;
                ftp.Connect();

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ForderId = "-1";
                    FtpRoad = dt.Rows[i]["ftp_ftpRoad"].ToString();
                    // Column 0 is forder_road, the local folder path.
                    dir = new DirectoryInfo(dt.Rows[i][0].ToString());
                    dao.Open();
                    if (dir.Exists)
                    {
                        //得到文件夹下的文件
                        dirs = dir.GetFiles();

                        //判断图片数是否相同
                        //判断类型是否齐全

                        dao.CommandText = "select forder_sumpin from ForderInf where forder_id=(select forder_id from UpDateInf where id=" + dt.Rows[i]["id"].ToString() + ")";

                        string fileLength = dao.GetScalar().ToString();
                        int nowLength = dirs.Length;
                        // The stored count comes back as text and is compared as a string;
                        // non-image files are only cleaned out when the counts differ.
                        if (nowLength.ToString() != fileLength)
                        {
                            //删除其中非图片的类型
                            for (int t = dirs.Length - 1; t > -1; t--)
                            {
                                string extension = dirs[t].Extension;
                                // Extension includes the leading dot, which Substring(1) drops.
                                // Local files with no extension, or one that is not a whole name
                                // of the list in any case, are deleted from disk.
                                if (extension == "" || "|jpeg|jpg|gif|bmp|".IndexOf("|" + extension.Substring(1).ToLowerInvariant() + "|")<0)
                                {
                                    dirs[t].Delete();
                                }
                            }
                            // Recounts after the deletions.
                            nowLength = dir.GetFiles().Length;
                            // Still differs after deleting: the stored count is updated and this
                            // folder restarts from its first file, so its stored sent count is
                            // reset too, which a started folder reads below.
                            if (nowLength.ToString() != fileLength)
                            {
                                // Stores the folder's real file count.
                                dao.CommandText = "update ForderInf set forder_sumpin=" + new DirectoryInfo(dt.Rows[i][0].ToString()).GetFiles().Length + " where forder_id=(select forder_id from UpDateInf where id=" + dt.Rows[i]["id"].ToString() + ")";
                                dao.RunSql();
                                dao.CommandText = "update UpDateInf set updata_number=0 where id=" + dt.Rows[i]["id"].ToString();
                                dao.RunSql();
                                UpdataFiles = 0;//意味着要从首文件开始上载
                            }
                            //文件数量发生变化。重新定义
                        }

                    }
                    else
                    {
                        //查询该任务的文件夹数
                        dao.CommandText = "select count(id) from UpDateInf where task_id='" + SqlText(taskNumber) + "'";
                        // The local folder is gone. If it is the task's only folder row, the task
                        // row is deleted as well; the folder row is always deleted and the loop
                        // moves on.
                        if (dao.GetScalar().ToString() == "1") //只有一个这样的文件夹呢
                        {
                            dao.CommandText = "delete from TaskInf where task_id='" + SqlText(taskNumber) + "'";
                            dao.RunSql();
                        }
                        dao.CommandText = "delete from UpDateInf where id=" + dt.Rows[i]["id"].ToString();
                        dao.RunSql();
                        continue;
                    }
                    dao.Close();
                    // A new remote folder is made unless the row was started before and its saved
                    // remote path still exists.
                    bool isNewCreat = true;
                    if (dt.Rows[i]["state"].ToString() == "1")//文件夹在上载中，查询已上载的文件数 
                    {
                        dao.CommandText = "select updata_number,road_url,name_rand from UpDateInf where id=" + dt.Rows[i]["id"].ToString();
                        dtt = dao.GetTable();
                        // An empty updata_number is treated as 0.
                        if (dtt.Rows[0]["updata_number"].ToString() == "")
                        {
                            UpdataFiles = 0;
                        }
                        else
                        {
                            UpdataFiles = int.Parse(dtt.Rows[0]["updata_number"].ToString()) ;
                        }
                        Rand = dtt.Rows[0]["name_rand"].ToString();
                        try
                        {
                            // If ChDir throws, the saved path is treated as missing, and the
                            // folder is uploaded again into a new path from file 0.
                            ftp.ChDir(FtpRoad + dtt.Rows[0]["road_url"].ToString());
                            isNewCreat = false;
                        }
                        catch
                        {
                            //不存在则重新上载
                            UpdataFiles = 0;
                        }
                    }

                    if (isNewCreat)//创建路径
                    {
                        dao.Open();
                        // The second column, today_upforder+1, is the next numbered subfolder for
                        // today.
                        dao.CommandText = "select last_upload,today_upforder+1 from FtpServerInf where server_id=(select server_id from UpDateInf where id=" + dt.Rows[i]["id"].ToString() + ")";
                        dtt = dao.GetTable();
                        string dateStr = dtt.Rows[0][0].ToString();
                        string roadUrl;
                        // The last upload date is compared as a string with today's date. Example:
                        // on the same day with today_upforder 3, subfolder "4" is made, the
                        // counter is stored as 4 and roadUrl ends in "/4/". On a new day,
                        // subfolder "1" is used, the date is updated and the counter is reset to
                        // 1.
                        if (dateStr == System.DateTime.Now.Date.ToString())
                        {
                            //在当天上载线程中可能上载量未满
                            //在根文件下寻找月份文件夹
                            ftp.ChDir(FtpRoad);
                            MonthForderStr = DateStringSuppot.getYearAndMonth();
                            ftp.ChDir(MonthForderStr);
                            DayForderStr = DateStringSuppot.getMonthAndDay();
                            ftp.ChDir(DayForderStr);
                            //crate Files forder;
                            ftp.MkDir(dtt.Rows[0][1].ToString());
                            ftp.ChDir(dtt.Rows[0][1].ToString());
                            dao.CommandText = "update FtpServerInf set today_upforder=" + dtt.Rows[0][1].ToString() + " where server_id=(select server_id from UpDateInf where id=" + dt.Rows[i]["id"].ToString() + ")";
                            dao.RunSql();
                            roadUrl = MonthForderStr + "/" + DayForderStr + "/" + dtt.Rows[0][1].ToString() + "/";
                        }
                        else//使用新的一天的日子
                        {
                            //ftpserverinf表中保存上传日期。
                            MonthForderStr = DateStringSuppot.getYearAndMonth();
                            ftp.ChDir(FtpRoad);
                            ftp.ChDir(MonthForderStr);
                            DayForderStr = DateStringSuppot.getMonthAndDay();
                            ftp.ChDir(DayForderStr);
                            //crate Files forder;
                            ftp.MkDir("1");
                            ftp.ChDir("1");
                            dao.CommandText = "update FtpServerInf set last_upload='" + System.DateTime.Now.Date.ToString() + "',today_upforder=1 where server_id=(select server_id from UpDateInf where id=" + dt.Rows[i]["id"].ToString() + ")";
                            dao.RunSql();
                            roadUrl = MonthForderStr + "/" + DayForderStr + "/1/";
                        }
                        // A fresh remote folder always starts at the first file. road_url and
                        // name_rand are saved so a later run can find and continue this folder.
                        UpdataFiles = 0;
                        Rand = DateStringSuppot.getFilesName();
                        dao.CommandText = @"update UpDateInf set  state=1,road_url='" + SqlText(roadUrl) + "',name_rand='" + SqlText(Rand) + "' where id=" + dt.Rows[i]["id"].ToString();
                        dao.RunSql();
                        dao.Close();
                    }
                    //显示当前状态
                    mf.P_forders.Text ="文件夹："+ (UpdataForders + 1).ToString() + "/" + forders;
                    mf.p_now.Text = dt.Rows[i]["forder_road"].ToString();
                    mf.p_ip.Text = "主机："+ftp.RemoteHost;

                    // Set just before the upload and cleared once the folder is done, so that
                    // zhanting saves progress only while a folder is in flight.
                    ForderId = dt.Rows[i]["id"].ToString();
                    //开始文件夹循环
                    ftp.PutFolder(dt.Rows[i][0].ToString(), UpdataFiles, mf.p_files,Rand);
                    dao.Open();
                    // State 2 marks the folder as done; column 1 is the UpDateInf id.
                    dao.CommandText = "update UpDateInf set state=2,update_finTime='" + DateTime.Now.Date + "' where id=" + dt.Rows[i][1].ToString();
                    dao.RunSql();
                    dao.Close();
                    ForderId = "-1";
                    UpdataForders++;
                    // Rows are ordered by state and id, not by server, so the connection is
                    // switched whenever the next row's host differs; hosts that alternate cause
                    // several reconnects.
                    if (i + 1 < dt.Rows.Count && dt.Rows[i]["ftp_ip"].ToString() != dt.Rows[i + 1]["ftp_ip"].ToString())
                    {
                        ftp.DisConnect();
                        ftp.RemoteHost = dt.Rows[i + 1]["ftp_ip"].ToString();
                        ftp.RemoteUser = dt.Rows[i + 1]["ftp_username"].ToString();
                        ftp.RemotePass = dt.Rows[i + 1]["ftp_pwd"].ToString();
                        ftp.RemotePath = dt.Rows[i + 1]["ftp_ftpRoad"].ToString();
                        ftp.Connect();
                    }
                }
                dt = null;
                dao.Open();
                // Every pending row was handled, so the task is marked finished with today's date.
                dao.CommandText = "update TaskInf set state=2,finTime='" + DateTime.Now.Date + "' where task_id='" + SqlText(this.taskNumber) + "'";
                dao.RunSql();
                dao.Close();
                // Unticked: the worker stops here. Ticked: Threading picks the next task and calls
                // ThreadFunc again, one call level deeper on the same thread.
                if (!checkBox1.Checked)
                {
                    SetTheardStop();
                }
                else
                {
                    Threading();
                }
            }
            catch(System.Threading.ThreadAbortException) 
            {
            }
            catch (Exception errmsg)
            {
                // On any other error, the position in the current folder is saved and the worker
                // stops itself.
                MessageBox.Show("任务已停止 线程遇到问题："+errmsg.Message);
                this.SetTheardStop(true);
            }
        }
        /// <summary>
        /// Uses the same selection as SetTaskSatrt() and runs the next task on the current thread,
        /// or stops when none is left.
        /// </summary>
        public void Threading()
        {
            dao.CommandText = @"select top 1 task_id,forders from TaskInf where state<2 order by state desc,task_id asc";
            System.Data.DataTable dt = dao.GetTable();
            if (dt.Rows.Count != 0)
            {
                taskNumber = dt.Rows[0][0].ToString();
                forders = int.Parse(dt.Rows[0][1].ToString());
                ThreadFunc();
            }
            else
            {
                SetTheardStop();
            }

        }
        /// <summary>
        /// Saves the in-flight folder's position before the stop.
        /// </summary>
        private void SetTheardStop(bool isSet)
        {
            zhanting();
            SetTheardStop();
        }
        /// <summary>
        /// When this runs on the worker thread, Abort throws right there, so nothing after it runs
        /// on that path. The ThreadAbortException is caught in ThreadFunc. From the UI thread the
        /// worker is ended first, so it no longer uses ftp and dao; a paused one is resumed first,
        /// as Abort on a suspended thread throws.
        /// </summary>
        private void SetTheardStop()
        {
            if (thread != Thread.CurrentThread)
            {
                if (IsPause)
                {
                    thread.Resume();
                }
                thread.Abort();
                thread.Join();
            }
            IsUpData = false;
            IsPause = false;
            ftp.DisConnect();
            // Cleared so that UpDataTask creates a new control window next time.
            FormMarkStatic.UpDateContrl = false;
            dao.Close();
            // Resets the parent's status labels to their idle texts.
            mf.p_state.Text = "状态：空闲";
            mf.p_taskid.Text = "任务：";
            mf.P_forders.Text = "文件夹：";
            mf.p_files.Text = "文件：";
            mf.p_now.Text = "";
            mf.p_ip.Text = "主机：";
            thread.Abort();
            // Only reached on the UI-thread path, because on the worker the abort just above ends
            // the call.
            this.Dispose();
        }
        /// <summary>
        /// 设置该线程暂停
        /// </summary>
        private void zhanting()
        {
            // Keeps state 1 and saves p_files.ToolTipText as updata_number, so a later run resumes
            // at that file. The text goes into the SQL unquoted, so it must be a number. ForderId
            // "-1" means no folder is in flight, and nothing is saved. It uses a connection of its
            // own, as the worker may be using the form's dao at the same time.
            if (ForderId != "-1")
            {
                // A local connection, which shadows the dao field.
                ICommonDAO dao = DataFactory.GetDao();
                try
                {
                    dao.Open();
                    dao.CommandText = "update UpDateInf set state=1,updata_number=" + mf.p_files.ToolTipText + " where id=" + ForderId;
                    dao.RunSql();
                    dao.Close();
                }
                catch (Exception errmsg)
                {
                    MessageBox.Show(errmsg.Message);
                }
            }
        }
        /// <summary>
        /// 设置该线程暂停
        /// </summary>
        private void SetTheardPause()
        {
        }



        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UpDateContrl));
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.btn_STOP = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.btn_pahse = new System.Windows.Forms.Button();
            this.btn_begin = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(16, 40);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(216, 24);
            this.checkBox1.TabIndex = 5;
            this.checkBox1.Text = "完成当前任务后自动上传其它任务";
            // 
            // btn_STOP
            // 
            this.btn_STOP.Location = new System.Drawing.Point(188, 8);
            this.btn_STOP.Name = "btn_STOP";
            this.btn_STOP.Size = new System.Drawing.Size(88, 24);
            this.btn_STOP.TabIndex = 6;
            this.btn_STOP.Text = "停止任务上传";
            this.btn_STOP.Click += new System.EventHandler(this.btn_STOP_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(224, 40);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "隐藏";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btn_pahse
            // 
            this.btn_pahse.Location = new System.Drawing.Point(4, 8);
            this.btn_pahse.Name = "btn_pahse";
            this.btn_pahse.Size = new System.Drawing.Size(88, 23);
            this.btn_pahse.TabIndex = 10;
            this.btn_pahse.Text = "暂停任务上传";
            this.btn_pahse.Click += new System.EventHandler(this.btn_pahse_Click);
            // 
            // btn_begin
            // 
            this.btn_begin.Location = new System.Drawing.Point(96, 8);
            this.btn_begin.Name = "btn_begin";
            this.btn_begin.Size = new System.Drawing.Size(88, 23);
            this.btn_begin.TabIndex = 11;
            this.btn_begin.Text = "继续上传任务";
            this.btn_begin.Click += new System.EventHandler(this.btn_begin_Click);
            // 
            // UpDateContrl
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(280, 69);
            this.Controls.Add(this.btn_begin);
            this.Controls.Add(this.btn_pahse);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btn_STOP);
            this.Controls.Add(this.checkBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UpDateContrl";
            this.Text = "上传控制窗口";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.UpDateContrl_Closing);
            this.Closed += new System.EventHandler(this.UpDateContrl_Closed);
            this.MinimumSizeChanged += new System.EventHandler(this.UpDateContrl_MinimumSizeChanged);
            this.ResumeLayout(false);

        }
        #endregion

        private void UpDateContrl_Closed(object sender, EventArgs e)
        {
            // Clears the flag that marks this control window as open.
            FormMarkStatic.UpDateContrl = false;
        }
        private void button1_Click(object sender, EventArgs e)
        {
            // Only hides the window, so the upload keeps running; UpDataTask can make it visible
            // again.
            this.Hide();
        }
  

        private void UpDateContrl_MinimumSizeChanged(object sender, EventArgs e)
        {
            // Also hides the window instead of closing it.
            this.Hide() ;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            MessageBox.Show(ftp.RemoteHost);
        }

        private void btn_STOP_Click(object sender, EventArgs e)
        {
            // Does nothing when no task is running. Stopping saves the folder position first.
            if (IsUpData)
            {
                SetTheardStop(true);
            }
        }

        private void btn_pahse_Click(object sender, EventArgs e)
        {
            if (IsUpData)
            {
                if (!IsPause)
                {
                    // The position is saved before the thread is suspended, so the database
                    // already holds it if the program ends while paused.
                    zhanting();
                    IsPause = true;
                    mf.p_state.Text = "状态：暂停";
                    thread.Suspend();
                }
            }
        }

        private void UpDateContrl_Closing(object sender, CancelEventArgs e)
        {
            // Closing during an upload asks for confirmation. Yes stops the task, saving its
            // position; No cancels the close.
            if(IsUpData)
            {
           if(MessageBox.Show(this,"要停止当前任务？","注意",MessageBoxButtons.YesNo,MessageBoxIcon.Question)==DialogResult.Yes)
           {
               SetTheardStop(false);
           }
           else
           {
               e.Cancel = true;
           }
            }
        }

        private void btn_begin_Click(object sender, EventArgs e)
        {
            // Does nothing unless the worker is suspended.
            if (IsPause)
            {
                thread.Resume();
                IsPause = false;
                mf.p_state.Text = "状态：上传";
            }
        }


    }

}
