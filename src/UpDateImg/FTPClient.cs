using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace UpDateImg
{
    /// <summary>
    /// FTP 上传客户端。Each command is one FtpWebRequest; the class keeps the login and the current
    /// remote folder between them, so ChDir and MkDir work as on a single session.
    /// </summary>
    public class FTPClient
    {
        private string strRemoteHost = "";
        private string strRemoteUser = "";
        private string strRemotePass = "";
        private string strRemotePath = "";
        /// <summary>
        /// Current remote folder, from the login folder, always starting and ending with "/".
        /// </summary>
        private string strNowPath = "/";

        public FTPClient()
        {
        }

        /// <summary>
        /// Host name or IP, optionally with ":port" (21 when none is given).
        /// </summary>
        public string RemoteHost
        {
            get { return strRemoteHost; }
            set { strRemoteHost = value; }
        }

        public string RemoteUser
        {
            get { return strRemoteUser; }
            set { strRemoteUser = value; }
        }

        public string RemotePass
        {
            get { return strRemotePass; }
            set { strRemotePass = value; }
        }

        /// <summary>
        /// The site's root folder on the server, which Connect checks. UpDateContrl enters it by
        /// itself (ChDir of ftp_ftpRoad), so Connect leaves the current folder at the login one.
        /// </summary>
        public string RemotePath
        {
            get { return strRemotePath; }
            set { strRemotePath = value; }
        }

        /// <summary>
        /// Logs in and lists RemotePath (the login folder when empty). Throws when the login fails
        /// or the folder is missing. The current folder is then the login folder.
        /// </summary>
        public void Connect()
        {
            strNowPath = "/";
            ListDir(CombinePath(strNowPath, strRemotePath));
        }

        /// <summary>
        /// Ends the session: every request opens and closes its own connection, so only the
        /// current folder is forgotten. Safe when not connected, and from another thread.
        /// </summary>
        public void DisConnect()
        {
            strNowPath = "/";
        }

        /// <summary>
        /// Enters a folder: a path starting with "/" from the login folder, otherwise from the
        /// current one ("a/b/", ".." allowed). An empty path stays. Throws when the folder is
        /// missing, and the current folder is then unchanged.
        /// </summary>
        public void ChDir(string strDirName)
        {
            string path = CombinePath(strNowPath, strDirName);
            try
            {
                // Listing a path ending in "/" does a CWD into it first, which fails with 550
                // when the folder is missing or is a file.
                ListDir(path);
            }
            catch (WebException e)
            {
                throw new IOException("FTP目录不存在：" + path + " " + e.Message, e);
            }
            strNowPath = path;
        }

        /// <summary>
        /// Creates a folder in the current one. Throws when the server refuses, e.g. when it
        /// already exists.
        /// </summary>
        public void MkDir(string strDirName)
        {
            string path = CombinePath(strNowPath, strDirName);
            FtpWebRequest req = CreateRequest(path.TrimEnd('/'), WebRequestMethods.Ftp.MakeDirectory);
            using (FtpWebResponse res = (FtpWebResponse)req.GetResponse())
            {
            }
        }

        /// <summary>
        /// Uploads the files of localFolder, sorted by name, into the current remote folder,
        /// starting at index startIndex. File i is stored as rand + i + its extension, so the same
        /// rand and count resume at the same name and a half sent file is overwritten.
        /// filesPanel.Text shows the progress; filesPanel.ToolTipText holds the count of files
        /// completely sent (startIndex at first), which a pause saves to resume from.
        /// </summary>
        public void PutFolder(string localFolder, int startIndex, StatusBarPanel filesPanel, string rand)
        {
            FileInfo[] files = new DirectoryInfo(localFolder).GetFiles();
            Array.Sort(files, delegate (FileInfo a, FileInfo b) { return string.CompareOrdinal(a.Name, b.Name); });
            filesPanel.ToolTipText = startIndex.ToString();
            for (int i = startIndex; i < files.Length; i++)
            {
                filesPanel.Text = "文件：" + (i + 1).ToString() + "/" + files.Length + " " + files[i].Name;
                PutFile(files[i].FullName, rand + i.ToString() + files[i].Extension);
                filesPanel.ToolTipText = (i + 1).ToString();
            }
            filesPanel.Text = "文件：" + files.Length + "/" + files.Length;
        }

        /// <summary>
        /// Sends one local file, in binary, as remoteName in the current folder.
        /// </summary>
        private void PutFile(string localFile, string remoteName)
        {
            FtpWebRequest req = CreateRequest(strNowPath + remoteName, WebRequestMethods.Ftp.UploadFile);
            using (FileStream fs = new FileStream(localFile, FileMode.Open, FileAccess.Read))
            {
                req.ContentLength = fs.Length;
                using (Stream rs = req.GetRequestStream())
                {
                    byte[] buffer = new byte[8192];
                    int n;
                    while ((n = fs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        rs.Write(buffer, 0, n);
                    }
                }
            }
            using (FtpWebResponse res = (FtpWebResponse)req.GetResponse())
            {
            }
        }

        private void ListDir(string path)
        {
            FtpWebRequest req = CreateRequest(path, WebRequestMethods.Ftp.ListDirectory);
            using (FtpWebResponse res = (FtpWebResponse)req.GetResponse())
            using (StreamReader sr = new StreamReader(res.GetResponseStream()))
            {
                sr.ReadToEnd();
            }
        }

        private FtpWebRequest CreateRequest(string path, string method)
        {
            FtpWebRequest req = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + strRemoteHost + path));
            req.Method = method;
            req.Credentials = new NetworkCredential(strRemoteUser, strRemotePass);
            req.UseBinary = true;
            req.UsePassive = true;
            req.KeepAlive = false;
            return req;
        }

        /// <summary>
        /// Resolves dir against the current folder, e.g. "/a/" and "b/c" give "/a/b/c/", "/a/b/"
        /// and ".." give "/a/".
        /// </summary>
        private static string CombinePath(string nowPath, string dir)
        {
            if (dir == null)
            {
                dir = "";
            }
            dir = dir.Replace('\\', '/').Trim();
            string full = dir.StartsWith("/") ? dir : nowPath + dir;
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            foreach (string p in full.Split('/'))
            {
                if (p == "" || p == ".")
                {
                    continue;
                }
                if (p == "..")
                {
                    if (parts.Count > 0)
                    {
                        parts.RemoveAt(parts.Count - 1);
                    }
                    continue;
                }
                parts.Add(p);
            }
            return parts.Count == 0 ? "/" : "/" + string.Join("/", parts.ToArray()) + "/";
        }
    }
}
