/*
 * Hosts the process. Main starts the WebSocket server, the HTTP listener and a recurring timer,
 * then blocks on console input to keep running. Each timer tick checks the local hour. Depending
 * on the hour, it runs either the merchant account freeze or a catch-up pass that pays out unpaid
 * task commissions through ActionClass.SendMoney_Core. The file also holds helpers to read a
 * request body as a JSON dictionary and to shrink or recompress images with System.Drawing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Tools;
using UpdateImg;
using UpdateImg.Model;
using WebSocketSharp.Server;

namespace UpdateImg
{
    class Program
    {
        /// <summary>
        /// Kept static and internal so the running WebSocket server stays reachable from the rest
        /// of the assembly after Main starts it.
        /// </summary>
        internal static WebSocketBox _WebH5 = null;

        static void Main(string[] args)
        {
            string socket_ip = ConfigurationManager.AppSettings["WebSocketBox_IP"];
            int socket_port = Convert.ToInt32(ConfigurationManager.AppSettings["WebSocketBox_Port"]);


            _WebH5 = new WebSocketBox(socket_ip, socket_port);
            _WebH5.Start();
            MyWebListener.Start();
            RunTime();

            Console.WriteLine("开始监视：http://127.0.0.1:9877/Task ,请不要关闭当前窗口");
            // Blocks the main thread while the listeners and the timer run on background threads;
            // a key press lets Main return and the process end.
            Console.Read();
        }

        #region 定时器任务

        /// <summary>
        /// 已经达到可提现金额而没有转账的任务，商家未支付money的处理
        /// </summary>
        private static void DoNotPayTask_SendMoney()
        {
            // Selects user tasks with status 4 or higher and an order number whose id has no
            // commission-type cash log row with a positive increase, that is, tasks still owed
            // their payout.
            string sql = @"
SELECT  *  , FROM_UNIXTIME(addtime)  FROM   lorbetor_usertask
WHERE   status >=4 AND  ordersn  is not NULL AND id NOT IN  ( 
SELECT usertaskid FROM lorbetor_cashlog WHERE  type='任务佣金' AND increase > 0 
); ";
            DataTable dtable = AccessDB_MySql.ME.SelectTable(CommandType.Text, sql, null);

            Console.WriteLine("记录数：{0}", dtable.Rows.Count);

            int index = 0;
            // Rows are paid one at a time on the timer thread; later rows are still processed when
            // an earlier payout returns a failed Result.
            foreach (DataRow dr in dtable.Rows)
            {
                int taskID = Convert.ToInt32(dr["id"]);

                Result rs = ActionClass.SendMoney_Core(taskID);

                Console.WriteLine("{0}-->{1}-->{2}", index++, taskID, rs);

            }

        }

        private static void RunTime()
        {
            System.Timers.Timer timer = new System.Timers.Timer();
            // 50 minutes is 3,000,000 ms; being shorter than an hour, this interval normally gives
            // every clock hour one or two ticks.
            timer.Interval = 1000 * 60 * 50; //50分钟
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            // AutoReset keeps the timer firing repeatedly instead of only once.
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        private static void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            //商家在约定任务时间后，冻结账号
            int hour = DateTime.Now.Hour;
            // Hours 14 and 15 together span 120 minutes, so the freeze runs two or three times a
            // day; for example, ticks at 14:10, 15:00 and 15:50 give three runs.
            if (hour == 14 || hour == 15)
            {
                User.Update_UserStatusToNotPayPrincipal(1);

                Loger.LogW("冻结未在12点本金转账的商家计时事件-->" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else if (hour == 2)
            {
                // Hour 2 spans 60 minutes, so this pass runs once or twice: ticks at 02:05 and
                // 02:55 both trigger it, while ticks at 01:55 and 02:45 give one run.
                DoNotPayTask_SendMoney();

                Loger.LogW("对未支付佣金(刷手)的补充处理的事件计时-->" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else if (hour == 3)
            {

            }
        }


        #endregion

        /// <summary>
        /// Reads the whole request body, decodes it as UTF-8 and parses it as JSON; the result is
        /// null when the body is not a JSON object or parsing throws, so callers must handle null.
        /// </summary>
        public static Dictionary<string, object> ConvertMap(HttpListenerContext context)
        {
            Dictionary<string, object> ps = null;
            try
            {
                MemoryStream ms = new MemoryStream();
                byte[] by = new byte[1024];
                int bitsRead;
                do
                {
                    // Read returns 0 only at the end of the stream, which ends the loop after the
                    // last chunk.
                    bitsRead = context.Request.InputStream.Read(by, 0, by.Length);
                    ms.Write(by, 0, bitsRead);
                }
                while (bitsRead > 0);
                byte[] msByte = ms.ToArray();

                string strJson = System.Text.Encoding.UTF8.GetString(msByte);
                ms.Close();

                // The as cast yields null for JSON arrays or plain values rather than throwing.
                ps = Tools.PublicMethod._Jserialize.Deserialize(strJson, null) as Dictionary<string, object>;
            }
            catch (Exception ex)
            {
                Loger.LogW(ex);
            }
            return ps;
        }

        #region 图片压缩


        /// <summary>
        /// Scales both sides to 80% and re-encodes as JPEG with the given quality; for example,
        /// 1000x600 becomes 800x480.
        /// </summary>
        private static byte[] CompressionImage(System.Drawing.Image img, long quality)
        {
            float proportionNum = 0.8F;
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img, Convert.ToInt32(img.Width * proportionNum), Convert.ToInt32(img.Height * proportionNum)))
            {
                System.Drawing.Imaging.ImageCodecInfo codecInfo = GetEncoder(System.Drawing.Imaging.ImageFormat.Jpeg);
                System.Drawing.Imaging.EncoderParameters encParams = new System.Drawing.Imaging.EncoderParameters(1);
                System.Drawing.Imaging.EncoderParameter encParam = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                encParams.Param[0] = encParam;
                using (System.IO.MemoryStream msn1 = new System.IO.MemoryStream())
                {
                    bmp.Save(msn1, codecInfo, encParams);
                    encParams.Dispose();
                    encParam.Dispose();
                    return msn1.ToArray();
                }
            }
        }

        private static System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            // Matches codecs on FormatID and returns null when none matches.
            System.Drawing.Imaging.ImageCodecInfo[] codecs = System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders();
            foreach (System.Drawing.Imaging.ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Stretches the whole source onto a new transparent 32-bit ARGB canvas of exactly Width by
        /// Height, so aspect ratio is not kept and the caller owns the result. Any failure, such as
        /// a zero size, is logged and gives null.
        /// </summary>
        public static System.Drawing.Image GetReducedImage(System.Drawing.Image imgSource, int Width, int Height)
        {
            try
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.Transparent);
                    graphics.DrawImage(imgSource, new System.Drawing.Rectangle(0, 0, Width, Height));
                }
                return bitmap;
            }
            catch (Exception ex)
            {
                Loger.LogW(ex);
                return null;
            }
        }

        /// <summary>
        /// The source file is disposed after drawing, so the returned bitmap does not depend on the
        /// file; a missing file gives null.
        /// </summary>
        public static System.Drawing.Image GetReducedImage(string sourceImgFile, int width, int height)
        {
            if (!File.Exists(sourceImgFile)) return null;
            using (System.Drawing.Image sourceImg = System.Drawing.Image.FromFile(sourceImgFile))
                return GetReducedImage(sourceImg, width, height);
        }

        public static System.Drawing.Image GetReducedImage(string sourceImgFile, float proportionNum)
        {
            // Only factors strictly between 0 and 1 are accepted, so this overload can only
            // shrink.
            if (proportionNum <= 0 || proportionNum >= 1) return null;

            if (!File.Exists(sourceImgFile)) return null;
            using (System.Drawing.Image sourceImg = System.Drawing.Image.FromFile(sourceImgFile))
            {
                // Convert.ToInt32 rounds halves to even: 0.5 on 1201x800 gives 600x400. A tiny
                // factor can round a side to 0, which the inner overload turns into null.
                int width = Convert.ToInt32(sourceImg.Size.Width * proportionNum);
                int height = Convert.ToInt32(sourceImg.Size.Height * proportionNum);

                return GetReducedImage(sourceImg, width, height);
            }
        }

        #endregion





    }
}
