/*
 * Opens the image-upload screens on an STA thread through OnUi, fills their private controls and
 * calls their private handlers and helpers by reflection through Get, Set and Call. Each test then
 * checks labels, fields, files on disk and the MariaDB rows seeded and read through Db. The
 * constructor empties the six tables before each test, so counts over whole tables hold. Tests in
 * the "Screens" collection do not run in parallel with each other, as these shared tables need.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UpDateImg.Tests
{
    /// <summary>
    /// The screens of the image-upload version, opened under an X display (xvfb-run) with rows
    /// seeded in MariaDB, and their jobs run through their own handlers. Where a handler ends in
    /// a modal MessageBox, the logic beneath it is called instead.
    /// </summary>
    [Collection("Screens")]
    public class ScreenTests
    {
        public ScreenTests()
        {
            // xUnit builds a new instance per test, so this runs before every test; a leftover row
            // would change totals such as the ForderInf count.
            foreach (string table in new[] { "UpDateInf", "ForderInf", "TaskInf", "ChannelInf", "FtpServerInf", "SiteInf" })
                Db.Exec("delete from " + table);
        }

        [Fact]
        public void UpDatePic_scans_a_folder_and_adds_the_task_rows()
        {
            string root = TempDir();
            // The casts narrow the long ids that Exec answers; channel is the id of the new
            // ChannelInf row.
            int site = Site("site1"), ftp = Ftp(site, "ftp1"), channel = (int)Db.Exec("insert into ChannelInf (site_id,channel_name,channel_url) values (?p0,'ch1','u')", site);
            // 4.Jpg is a picture; 5.pg is not, though "pg" is part of a picture extension.
            Files(Path.Combine(root, "a"), "1.jpg", "2.JPG", "note.txt", "4.Jpg", "5.pg");
            // b is empty once its one file goes, c is empty from the start, and d holds only e,
            // which holds a picture.
            Files(Path.Combine(root, "b"), "readme.txt");
            Directory.CreateDirectory(Path.Combine(root, "c"));
            Files(Path.Combine(root, "d", "e"), "3.gif");
            // A folder already in ForderInf: its insert fails inside the transaction and the old id is used.
            Db.Exec("insert into ForderInf (forder_id,forder_road,forder_sumpin) values ('Fold',?p0,2)", Path.Combine(root, "a"));
            OnUi(() =>
            {
                var main = new MainFrom();
                main.Show();
                // The screen opens as an MDI child of a shown MainFrom; closing main at the end
                // closes both.
                var form = new UpDatePic { MdiParent = main };
                form.Show();
                Get<TextBox>(form, "txt_path").Text = root;
                // Handlers get a null sender, since they are invoked directly rather than through
                // a click.
                Call(form, "btn_PreUpData_Click", null, EventArgs.Empty);
                // Folders with pictures are a and d\e (2). The 7 files are counted before
                // deleting: 5 in a, 1 in b, 1 in d\e. The 3 non-pictures are note.txt, 5.pg and
                // readme.txt. The 2 empty folders are b, once emptied, and c.
                Assert.Equal("包含有图片的文件夹2个,文件7个,删除3个非图片文件,删除空文件夹2！", Get<Label>(form, "lbl_msg").Text);
                Assert.False(File.Exists(Path.Combine(root, "a", "note.txt")) || File.Exists(Path.Combine(root, "a", "5.pg")));
                Assert.True(File.Exists(Path.Combine(root, "a", "4.Jpg")));
                Assert.False(Directory.Exists(Path.Combine(root, "b")) || Directory.Exists(Path.Combine(root, "c")));
                Call(form, "btn_UpData_Click", null, EventArgs.Empty);
                Assert.Equal("成功添加上传任务。可以继续添加！", Get<Label>(form, "lbl_msg").Text);
                main.Close();
            });
            // The task keeps the scan's 2 folders and 7 files, in state 0.
            Assert.Equal(1L, Db.Scalar("select count(*) from TaskInf where forders=2 and files=7 and site_id=?p0 and channel_id=?p1 and state=0", site, channel));
            // The seeded row for a is reused, and one new row is added for d\e.
            Assert.Equal(2L, Db.Scalar("select count(*) from ForderInf"));
            // One upload row per folder, both on the one FTP host.
            Assert.Equal(2L, Db.Scalar("select count(*) from UpDateInf u join TaskInf t on t.task_id=u.task_id where u.server_id=?p0", ftp));
            // lower() because a holds .jpg, .JPG and .Jpg, any of which may name the row's
            // extension.
            Assert.Equal(".jpg", Db.Scalar("select lower(file_exten) from UpDateInf where forder_id='Fold'"));
            Assert.Equal(".gif", Db.Scalar("select u.file_exten from UpDateInf u join ForderInf f on f.forder_id=u.forder_id where f.forder_road=?p0 and f.forder_sumpin=1", Path.Combine(root, "d", "e")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void UpDataTask_deletes_a_task()
        {
            int site = Site("s");
            Db.Exec("insert into ChannelInf (site_id,channel_name,channel_url) values (?p0,'c','u')", site);
            // The tables were emptied, so the only channel row is this one.
            int channel = Convert.ToInt32(Db.Scalar("select channel_id from ChannelInf"));
            Db.Exec("insert into TaskInf (task_id,channel_id,forders,files,site_id,state) values ('T1',?p0,2,4,?p1,0),('T2',?p0,1,2,?p1,1)", channel, site);
            Db.Exec("insert into UpDateInf (task_id,forder_id,server_id,file_exten,state) values ('T1','F1',1,'.jpg',0),('T1','F2',1,'.jpg',2),('T2','F3',1,'.jpg',0)");
            OnUi(() =>
            {
                var form = new UpDataTask();
                form.Show();
                var tasks = Get<ComboBox>(form, "cbb_task");
                Assert.Equal(2, tasks.Items.Count);
                // T2 comes first; an item shows task, site and channel joined by |.
                Assert.Equal("T2|s|c", tasks.GetItemText(tasks.Items[0]));
                tasks.SelectedValue = "T1";
                Call(form, "btn_dele_Click", null, EventArgs.Empty);
                Assert.Single(tasks.Items);
                form.Close();
            });
            Assert.Equal(0L, Db.Scalar("select count(*) from TaskInf where task_id='T1'"));
            // Of T1's upload rows only F1, in state 0, goes; F2 in state 2 stays, and T2's row is
            // untouched.
            Assert.Equal("F2", Db.Scalar("select group_concat(forder_id) from UpDateInf where task_id='T1'"));
            Assert.Equal(1L, Db.Scalar("select count(*) from UpDateInf where task_id='T2'"));
        }

        [Fact]
        public void UpDateContrl_opens_in_MainFrom_and_finds_no_waiting_task()
        {
            // The only task is in state 2, so SetTaskSatrt finds none waiting and IsUpData stays
            // false.
            Db.Exec("insert into TaskInf (task_id,channel_id,forders,files,site_id,state) values ('T9',1,1,1,1,2)");
            OnUi(() =>
            {
                var main = new MainFrom();
                main.Show();
                var form = new UpDateContrl();
                form.MdiParent = main;
                form.Show();
                form.SetTaskSatrt();
                Assert.False(form.IsUpData);
                Assert.Same(form, main.MdiChildren[0]);
                main.Close();
            });
        }

        [Fact]
        public void AddChannel_adds_a_channel_and_refuses_an_empty_name()
        {
            int site = Site("s");
            OnUi(() =>
            {
                var form = new AddChannel();
                form.Show();
                Get<TextBox>(form, "txt_CUrl").Text = "http://example.org/mm/";
                // A URL without a name is refused with the label message, and no row is written.
                Call(form, "btn_ok_Click", null, EventArgs.Empty);
                Assert.Equal("名称和Url必须要填写，并且url格式一定要正确！", Get<Label>(form, "lbl_msg").Text);
                Assert.Equal(0L, Db.Scalar("select count(*) from ChannelInf"));
                // Spaces around the name and an apostrophe: the check expects it trimmed with the
                // apostrophe kept, written '' in the SQL literal.
                Get<TextBox>(form, "txt_CName").Text = " 清纯'美女 ";
                Call(form, "btn_ok_Click", null, EventArgs.Empty);
                Assert.Equal("已成功添加一个网站的频道！如果需要可以继承添加。", Get<Label>(form, "lbl_msg").Text);
                Assert.Equal("", Get<TextBox>(form, "txt_CName").Text);
                form.Close();
            });
            Assert.Equal(1L, Db.Scalar("select count(*) from ChannelInf where site_id=?p0 and channel_name='清纯''美女' and channel_url='http://example.org/mm/'", site));
        }

        [Fact]
        public void DeleteFTPAndSite_takes_a_host_out_of_use_and_deletes_its_unfinished_tasks()
        {
            int site = Site("s"), f1 = Ftp(site, "f1"), f2 = Ftp(site, "f2");
            Db.Exec("insert into TaskInf (task_id,channel_id,forders,files,site_id,state) values ('TA',1,1,1,?p0,0),('TB',1,2,2,?p0,0),('TC',1,1,1,?p0,2)", site);
            // TA's only upload is unfinished on f1, TB has unfinished uploads on f1 and f2, and TC
            // is finished, with its upload on f1 in state 2.
            Db.Exec("insert into UpDateInf (task_id,forder_id,server_id,file_exten,state) values ('TA','F1',?p0,'.jpg',0),('TB','F2',?p0,'.jpg',0),('TB','F3',?p1,'.jpg',0),('TC','F4',?p0,'.jpg',2)", f1, f2);
            OnUi(() =>
            {
                var form = new DeleteFTPAndSite();
                form.Show();
                var hosts = Get<ComboBox>(form, "cbb_ftp");
                Assert.Equal(2, hosts.Items.Count);
                hosts.SelectedValue = f1;
                Call(form, "btn_dele_ftp_Click", null, EventArgs.Empty);
                Assert.Single(hosts.Items);
                Assert.Equal(f2, hosts.SelectedValue);
                form.Close();
            });
            // The host row stays, with state 0.
            Assert.Equal(0, Db.Scalar("select state from FtpServerInf where server_id=?p0", f1));
            // TA goes, since its only upload was unfinished on f1. TB stays with F3 on f2, and TC
            // stays in state 2 with F4. F1 and F2, unfinished on f1, go.
            Assert.Equal("TB,TC", Db.Scalar("select group_concat(task_id order by task_id) from TaskInf"));
            Assert.Equal("F3,F4", Db.Scalar("select group_concat(forder_id order by forder_id) from UpDateInf"));
        }

        [Fact]
        public void FileDetes_counts_in_a_test_run_and_deletes_in_a_real_one()
        {
            string root = TempDir();
            // a holds 5 files, b 2 and c 6.
            Files(Path.Combine(root, "a"), "1.jpg", "2.jpg", "3.jpg", "4.jpg", "5.jpg");
            Files(Path.Combine(root, "b"), "1.jpg", "2.jpg");
            Files(Path.Combine(root, "c"), "1.jpg", "2.jpg", "3.jpg", "4.jpg", "5.jpg", "6.gif");
            OnUi(() =>
            {
                var form = new FileDetes();
                form.Show();
                Get<TextBox>(form, "txt_adds").Text = root;
                Assert.True((bool)Call(form, "precheck"));
                // What DeleteDirectoryInfo does before its closing MessageBox: a test run, then a real one.
                foreach (bool real in new[] { false, true })
                {
                    // Counters are reset so each pass counts on its own; setlength takes the
                    // minimum from mud_files.
                    Set(form, "IsDele", real);
                    Set(form, "sumDierctory", 0);
                    Set(form, "deleteforders", 0);
                    Set(form, "setlength", Get<NumericUpDown>(form, "mud_files").Value);
                    Call(form, "GetDirectoryInfos", new DirectoryInfo(root));
                    // Only b, with 2 files, is counted, so both counters read 1; only the real
                    // pass deletes it.
                    Assert.Equal(1, Get<int>(form, "sumDierctory"));
                    Assert.Equal(1, Get<int>(form, "deleteforders"));
                    Assert.Equal(!real, Directory.Exists(Path.Combine(root, "b")));
                }
                // A leaf at the minimum with a file lacking an extension goes; the chosen folder,
                // left without subfolders or files, stays.
                string lone = TempDir();
                Files(Path.Combine(lone, "x"), "1.jpg", "2.jpg", "3.jpg", "4.jpg", "5");
                Get<TextBox>(form, "txt_adds").Text = lone;
                // IsDele is still true and setlength unchanged from the last pass, so this call
                // deletes for real.
                Call(form, "GetDirectoryInfos", new DirectoryInfo(lone));
                Assert.True(Directory.Exists(lone) && !Directory.Exists(Path.Combine(lone, "x")));
                // A non-recursive Delete works only on an empty folder, so lone must be left
                // empty.
                Directory.Delete(lone);
                form.Close();
            });
            // a and c, with 5 and 6 files, survive both passes.
            Assert.True(Directory.Exists(Path.Combine(root, "a")) && Directory.Exists(Path.Combine(root, "c")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void ProessImg_crops_and_watermarks_a_picture()
        {
            string root = TempDir(), mark = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            Directory.CreateDirectory(Path.Combine(root, "a"));
            using (var pic = Fill(200, 100, Color.White)) pic.Save(Path.Combine(root, "a", "p.jpg"), ImageFormat.Jpeg);
            using (var wave = Fill(20, 10, Color.Red)) wave.Save(mark, ImageFormat.Png);
            // The batch must get past a file with no extension: Call rethrows, so an exception
            // would fail the test.
            File.WriteAllText(Path.Combine(root, "a", "notes"), "no extension");
            OnUi(() =>
            {
                var form = new ProessImg();
                form.Show();
                Get<TextBox>(form, "txt_selectPath").Text = root;
                // Choosing the source folder fills in the save path as that path plus "_new".
                Assert.Equal(root + "_new", Get<TextBox>(form, "txt_savePath").Text);
                // Refused for want of a watermark picture, a start leaves no save folder behind.
                using (var shut = new System.Windows.Forms.Timer { Interval = 300 })
                {
                    // Tick runs on this thread's message loop, which keeps running while the
                    // handler waits in a modal window, and closes every other open form. It counts
                    // down because closing a form takes it out of OpenForms.
                    shut.Tick += (s, e) =>
                    {
                        for (int i = Application.OpenForms.Count - 1; i >= 0; i--)
                            if (Application.OpenForms[i] != form) Application.OpenForms[i].Close();
                    };
                    shut.Start();
                    Call(form, "btn_proess_Click", null, EventArgs.Empty);
                }
                Assert.False(Directory.Exists(root + "_new"));
                Get<TextBox>(form, "txt_wavePath").Text = mark;
                // Margins give 200 − 10 − 20 = 170 by 100 − 5 − 15 = 80.
                Get<NumericUpDown>(form, "num_left").Value = 10;
                Get<NumericUpDown>(form, "num_right").Value = 20;
                Get<NumericUpDown>(form, "num_top").Value = 5;
                Get<NumericUpDown>(form, "num_bottom").Value = 15;
                // What btn_proess_Click and its worker do, short of the closing MessageBox.
                Set(form, "dirSelect", new DirectoryInfo(root));
                Set(form, "dirSave", Directory.CreateDirectory(root + "_new"));
                Assert.True((bool)Call(form, "CheckSet1"));
                Call(form, "GetDirectoryInfos", new DirectoryInfo(root));
                // While a batch runs, a control change leaves the worker's settings alone.
                Set(form, "thread", Thread.CurrentThread);
                Set(form, "ProViewImgPath", Path.Combine(root, "a", "p.jpg"));
                Get<NumericUpDown>(form, "num_left").Value = 30;
                // left still holds the 10 in force before num_left changed to 30.
                Assert.Equal(10, Get<int>(form, "left"));
                Set(form, "thread", null);
                form.Close();
            });
            // using releases the file before the folders are deleted below.
            using (var done = new Bitmap(Path.Combine(root + "_new", "a", "p.jpg")))
            {
                Assert.Equal(new Size(170, 80), done.Size);
                // Bottom-right mark, 5 pixels in from both edges: x 145..164, y 65..74.
                Color c = done.GetPixel(155, 70), w = done.GetPixel(100, 30);
                // Loose thresholds allow for JPEG compression: red inside the mark at (155,70),
                // white away from it at (100,30).
                Assert.True(c.R > 200 && c.G < 80 && c.B < 80, c.ToString());
                Assert.True(w.R > 200 && w.G > 200 && w.B > 200, w.ToString());
            }
            Directory.Delete(root, true);
            Directory.Delete(root + "_new", true);
            File.Delete(mark);
        }

        static int Site(string name)
        {
            // Exec answers a long, narrowed to the int ids the screens use.
            return (int)Db.Exec("insert into SiteInf (site_name,state) values (?p0,1)", name);
        }

        static int Ftp(int site, string name)
        {
            // Hosts start in state 1; the DeleteFTPAndSite test sees f1 go to 0.
            return (int)Db.Exec("insert into FtpServerInf (site_id,server_name,ftp_ip,ftp_username,ftp_pwd,state) values (?p0,?p1,'127.0.0.1','u','p',1)", site, name);
        }

        static string TempDir()
        {
            // A random name under the temp folder keeps each test's files apart.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "screens_" + Path.GetRandomFileName())).FullName;
        }

        static void Files(string dir, params string[] names)
        {
            Directory.CreateDirectory(dir);
            // Each file holds its own name, so none is empty.
            foreach (string name in names) File.WriteAllText(Path.Combine(dir, name), name);
        }

        static Bitmap Fill(int width, int height, Color color)
        {
            // The Graphics is disposed here; the caller disposes the bitmap.
            var bmp = new Bitmap(width, height);
            using (var g = Graphics.FromImage(bmp)) g.Clear(color);
            return bmp;
        }

        /// <summary>
        /// Instance members, public and non-public alike.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        static T Get<T>(object o, string field)
        {
            // GetField answers null for an unknown name, and the cast unboxes, so T must be the
            // field's exact type, such as int.
            return (T)o.GetType().GetField(field, Private).GetValue(o);
        }

        static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, Private).SetValue(o, value);
        }

        static object Call(object o, string method, params object[] args)
        {
            try
            {
                return o.GetType().GetMethod(method, Private).Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the handler's own exception with its stack in place of the reflection
                // wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                // Throw never returns, so this bare throw is never reached.
                throw;
            }
        }

        /// <summary>
        /// Runs the body on its own STA thread, as a WinForms screen expects; a body that hangs
        /// (e.g. on a modal MessageBox) fails the test after a minute.
        /// </summary>
        static void OnUi(Action body)
        {
            Exception error = null;
            // Exceptions are caught so they reach the test thread; a background thread keeps a
            // hung screen from holding the process open.
            var t = new Thread(() => { try { body(); } catch (Exception e) { error = e; } }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Join waits at most 60000 ms.
            Assert.True(t.Join(60000), "the screen did not return within a minute");
            // Capture keeps the stack from the UI thread.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
