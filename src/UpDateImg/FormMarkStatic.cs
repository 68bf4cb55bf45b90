/*
 * Holds process-wide static flags, each false until some caller sets it; nothing here reads or
 * writes them, so what each one marks rests entirely on the code that uses them.
 */
namespace UpDateImg
{
    public class FormMarkStatic
    {
        public static bool AddSiteAndServer = false;
        public static bool FaBu = false;
        public static bool UpDatePic = false;
        public static bool SystemSet = false;
        public static bool AddChannel = false;
        public static bool AddImgClass = false;
        public static bool UpDataTask = false;
        public static bool UpDateContrl = false;
        public static bool DeleteFTPAndSite = false;
        public static bool FileDetes = false;
        public static bool ProessImg = false;
    }
}
