/*
 * Writes each message to debug output and appends a timestamped block to a per-day file,
 * Log(yy-MM-dd).txt, under the current working directory. The private instance NONE serves only as
 * the lock that keeps concurrent appends from interleaving.
 */
using System;
using System.Linq;
using System.Text;

namespace UpdateImg
{
    public class Loger
    {
        static readonly Loger NONE = new Loger();

        Loger() { }

        public static void LogW(string msg)
        {
            System.Diagnostics.Debug.WriteLine("{0}-->{1}", DateTime.Now.ToString("yy-MM-dd HH:mm:ss"), msg);

            StringBuilder nMsg = new StringBuilder("\r\n======");
            nMsg.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            nMsg.Append("======>>>\r\n");
            nMsg.Append(msg);
            nMsg.Append("\r\n===============================<<<\r\n");
            var fileName = "Log(" + DateTime.Now.ToString("yy-MM-dd") + ").txt";
            lock (NONE)
            {
                System.IO.File.AppendAllText(fileName, nMsg.ToString());
            }
        }

        public static void LogW(Exception err)
        {
            LogW(err.Message);
        }

    }
}
