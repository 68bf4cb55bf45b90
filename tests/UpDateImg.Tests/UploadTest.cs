/*
 * Runs the WinForms upload screens inside the test process against a pyftpdlib server on a free
 * loopback port and against database rows seeded for a single task. Each test makes a GUID-named
 * work folder holding an FTP root and a picture folder, seeds the site, channel and FTP server,
 * then the task, folder and upload rows, and starts the upload. The test thread then pumps window
 * messages until TaskInf.state becomes "2". Afterwards it checks the database rows and the files
 * that arrived under the FTP root. CleanUp runs in finally, so the form, the FTP process, the rows
 * and the work folder are removed even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UpDateImg.Tests
{
    /// <summary>
    /// A task of one folder of pictures, started from UpDataTask as the program does,
    /// is uploaded by UpDateContrl through FTPClient to an FTP server on loopback.
    /// </summary>
    [Collection("Screens")]
    public class UploadTest
    {
        [Fact]
        public void StartedTaskUploadsItsPicturesAndIsFinished()
        {
            string work = Path.Combine(Path.GetTempPath(), "upload_test_" + Guid.NewGuid().ToString("N"));
            string root = Path.Combine(work, "ftp"), pics = Path.Combine(work, "pics");
            // These are the same helpers that give the remote month and day folders, so the
            // folders made here match the path the upload later stores in road_url.
            string month = DateStringSuppot.getYearAndMonth(), day = DateStringSuppot.getMonthAndDay();
            // The site's server holds the month and day folders; UpDateContrl only enters them.
            Directory.CreateDirectory(Path.Combine(root, month, day));
            Directory.CreateDirectory(pics);
            // The three pictures differ in width (20, 21 and 22) and in red level (0, 40 and 80),
            // so each JPEG has distinct bytes and each one can be matched to its uploaded copy.
            for (int i = 0; i < 3; i++)
                using (var bmp = new Bitmap(20 + i, 10))
                {
                    using (var g = Graphics.FromImage(bmp)) g.Clear(Color.FromArgb(40 * i, 90, 200));
                    bmp.Save(Path.Combine(pics, "p" + i + ".jpg"), ImageFormat.Jpeg);
                }

            // Port 0 makes the OS pick a free port, which is released again before pyftpdlib binds
            // to it.
            int port = FreePort();
            var ftpd = StartFtp(root, port);

            // Tick-based ids keep the rows of this run apart from rows left by other runs.
            string key = DateTime.Now.Ticks.ToString(), taskId = "T" + key, forderId = "F" + key;
            long site = 0, channel = 0, server = 0;
            MainFrom mf = null;
            try
            {
                server = SeedServer(port, key, out site, out channel);
                // TaskInf declares one folder and three files, and its state is left at the column
                // default.
                Db.Exec("insert into TaskInf (task_id,channel_id,forders,files,site_id) values (?p0,?p1,1,3,?p2)", taskId, channel, site);
                Db.Exec("insert into ForderInf (forder_id,forder_road,forder_sumpin) values (?p0,?p1,3)", forderId, pics);
                Db.Exec("insert into UpDateInf (task_id,forder_id,server_id,file_exten) values (?p0,?p1,?p2,'.jpg')", taskId, forderId, server);

                // As the program: UpDataTask in the MainFrom MDI parent, the task chosen, then its
                // start button's handler, which opens UpDateContrl and starts the upload thread.
                mf = new MainFrom();
                mf.Show();
                FormMarkStatic.UpDateContrl = false;
                var chooser = new UpDataTask { MdiParent = mf };
                chooser.Show();
                // cbb_task is a private field, so it is read through reflection.
                var cbb = (ComboBox)Member(chooser, "cbb_task");
                cbb.SelectedValue = taskId;
                // SelectedValue only takes the id if the combo's data source lists the task, so
                // this shows UpDataTask loaded it.
                Assert.Equal(taskId, Convert.ToString(cbb.SelectedValue));
                // Calls the private click handler directly, with the chooser as sender, instead of
                // sending a real click.
                typeof(UpDataTask).GetMethod("btn_ok_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(chooser, new object[] { chooser, EventArgs.Empty });

                // Returns after 120 seconds even if the task has not finished, and the assertions
                // below then report the failure.
                WaitFinished(taskId);

                Assert.Equal("2", Convert.ToString(Db.Scalar("select state from TaskInf where task_id=?p0", taskId)));
                Assert.Equal("2", Convert.ToString(Db.Scalar("select state from UpDateInf where task_id=?p0", taskId)));
                string n = Convert.ToString(Db.Scalar("select today_upforder from FtpServerInf where server_id=?p0", server));
                // today_upforder names the day's subfolder n, and the stored road_url must equal
                // month/day/n/.
                Assert.Equal(month + "/" + day + "/" + n + "/", Convert.ToString(Db.Scalar("select road_url from UpDateInf where task_id=?p0", taskId)));
                // Exactly three files must arrive, and each local picture must have one remote
                // file with identical bytes.
                string[] sent = Directory.GetFiles(Path.Combine(root, month, day, n));
                Assert.Equal(3, sent.Length);
                foreach (string pic in Directory.GetFiles(pics))
                    Assert.Contains(sent, f => File.ReadAllBytes(f).SequenceEqual(File.ReadAllBytes(pic)));
            }
            finally
            {
                CleanUp(mf, ftpd, taskId, forderId, site, channel, server, work);
            }
        }

        /// <summary>
        /// A started folder (state 1, 2 files sent) whose pictures changed since the scan
        /// restarts from its first file in its stored remote folder. Its mixed-case picture is kept
        /// and sent; a file whose extension is only part of a picture extension is deleted.
        /// </summary>
        [Fact]
        public void StartedFolderWhosePicturesChangedRestartsFromItsFirstFile()
        {
            string work = Path.Combine(Path.GetTempPath(), "upload_test_" + Guid.NewGuid().ToString("N"));
            string root = Path.Combine(work, "ftp"), pics = Path.Combine(work, "pics");
            // The remote folder month/day/7/ is created in advance and stored as road_url, so the
            // restart has to reuse it.
            string road = DateStringSuppot.getYearAndMonth() + "/" + DateStringSuppot.getMonthAndDay() + "/7/";
            Directory.CreateDirectory(Path.Combine(root, road));
            Directory.CreateDirectory(pics);
            // Each file holds its own name as content. "n.pg" has an extension that is only part
            // of ".jpg", while "p2.Jpg" differs from ".jpg" only in case.
            foreach (string name in new[] { "p0.jpg", "p1.jpg", "p2.Jpg", "n.pg" })
                File.WriteAllText(Path.Combine(pics, name), name);
            int port = FreePort();
            var ftpd = StartFtp(root, port);
            string key = DateTime.Now.Ticks.ToString(), taskId = "T" + key, forderId = "F" + key;
            long site = 0, channel = 0, server = 0;
            MainFrom mf = null;
            try
            {
                server = SeedServer(port, key, out site, out channel);
                // The task and its upload row start in state 1 with two files counted as sent, and
                // name_rand is "R".
                Db.Exec("insert into TaskInf (task_id,channel_id,forders,files,site_id,state) values (?p0,?p1,1,2,?p2,1)", taskId, channel, site);
                Db.Exec("insert into ForderInf (forder_id,forder_road,forder_sumpin) values (?p0,?p1,2)", forderId, pics);
                Db.Exec("insert into UpDateInf (task_id,forder_id,server_id,file_exten,state,updata_number,road_url,name_rand) values (?p0,?p1,?p2,'.jpg',1,2,?p3,'R')",
                    taskId, forderId, server, road);

                mf = new MainFrom();
                mf.Show();
                // Here UpDateContrl is opened directly and SetTaskSatrt starts the task, without
                // going through UpDataTask.
                var form = new UpDateContrl { MdiParent = mf };
                form.Show();
                form.SetTaskSatrt(taskId);
                WaitFinished(taskId);

                Assert.Equal(new[] { "p0.jpg", "p1.jpg", "p2.Jpg" }, Directory.GetFiles(pics).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                // Although two files were already counted as sent, the remote names start again at
                // index 0: name_rand, then the index, then the original extension and its case.
                Assert.Equal(new[] { "R0.jpg", "R1.jpg", "R2.Jpg" }, Directory.GetFiles(Path.Combine(root, road)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
                // The folder's picture count is rewritten from 2 to the 3 pictures that are left.
                Assert.Equal(3, Db.Scalar("select forder_sumpin from ForderInf where forder_id=?p0", forderId));
            }
            finally
            {
                CleanUp(mf, ftpd, taskId, forderId, site, channel, server, work);
            }
        }

        /// <summary>A site, its channel and its FTP server on the loopback port, once that port answers.</summary>
        static long SeedServer(int port, string key, out long site, out long channel)
        {
            // Rows are seeded only after the FTP server answers, so the upload never starts
            // against a port that is not yet listening.
            WaitPort(port);
            // The value returned by Db.Exec is used as the new row's id, and later rows are linked
            // through it.
            site = Db.Exec("insert into SiteInf (site_name,state) values (?p0,1)", "upload test " + key);
            channel = Db.Exec("insert into ChannelInf (site_id,channel_name,channel_url) values (?p0,'pics','/pics/')", site);
            // ftp_ip carries host and port together, and the user name and password match the ones
            // pyftpdlib is started with.
            return Db.Exec("insert into FtpServerInf (site_id,server_name,ftp_ip,ftp_username,ftp_pwd,ftp_ftpRoad,state) values (?p0,'loopback',?p1,'up','uppwd','/',1)",
                site, "127.0.0.1:" + port);
        }

        /// <summary>Lets the screens run until the task reaches state 2, two minutes at most.</summary>
        static void WaitFinished(string taskId)
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(120) && Convert.ToString(Db.Scalar("select state from TaskInf where task_id=?p0", taskId)) != "2")
            {
                // DoEvents processes the UI thread's pending messages, so the screens keep running
                // while the test thread polls.
                Application.DoEvents();
                Thread.Sleep(100);
            }
        }

        static Process StartFtp(string root, int port)
        {
            // Uses /usr/bin/python3 if it exists and otherwise looks up python3 on the PATH; -w
            // allows writes, -u and -P set the login, and -d sets the served root.
            var ftpd = Process.Start(new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -u up -P uppwd -d \"" + root + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            // The empty handlers, together with the asynchronous reads, keep draining the
            // redirected output so the FTP process never stalls on a full pipe.
            ftpd.ErrorDataReceived += (s, e) => { };
            ftpd.OutputDataReceived += (s, e) => { };
            ftpd.BeginErrorReadLine();
            ftpd.BeginOutputReadLine();
            return ftpd;
        }

        /// <summary>
        /// The form is disposed before the FTP server is killed. Rows are deleted from the
        /// dependent ones to the ones they point at: the upload, folder and task rows, then the
        /// server, channel and site rows. The work folder is deleted last. Ids that were never set
        /// stay 0.
        /// </summary>
        static void CleanUp(MainFrom mf, Process ftpd, string taskId, string forderId, long site, long channel, long server, string work)
        {
            if (mf != null) mf.Dispose();
            try { ftpd.Kill(); } catch (InvalidOperationException) { }
            Db.Exec("delete from UpDateInf where task_id=?p0", taskId);
            Db.Exec("delete from ForderInf where forder_id=?p0", forderId);
            Db.Exec("delete from TaskInf where task_id=?p0", taskId);
            Db.Exec("delete from FtpServerInf where server_id=?p0", server);
            Db.Exec("delete from ChannelInf where channel_id=?p0", channel);
            Db.Exec("delete from SiteInf where site_id=?p0", site);
            Directory.Delete(work, true);
        }

        static object Member(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Binds to port 0 on loopback, reads the port the OS assigned, then stops so that port is
        /// free again.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Up to 100 tries, with 100 ms of sleep after each refused connection, which gives about
        /// 10 seconds before the TimeoutException.
        /// </summary>
        static void WaitPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", port); return; } }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("no FTP server on port " + port);
        }
    }
}
