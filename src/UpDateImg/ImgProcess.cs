/*
 * Resizes, crops and watermarks images with GDI+ and writes the results as JPEG. MakeThumbnail
 * scales a file to a target size in one of several modes. CutAndAddWave and getCutAndAddWave trim
 * pixel margins, then stamp the shared watermark in waveImg at one of four corners; the first
 * saves to a path and the second hands the Bitmap back. waveImg, waveWidth and waveHeight are
 * static state shared by every call, so they must be set before any watermark type from 1 to 4 is
 * requested.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace UpDateImg
{
    public class ImgProcess
    {
        #region 图片水印
        /// <summary>
        /// Watermark drawn by both cut methods; only the waveWidth by waveHeight rectangle at its
        /// top-left is copied, at unchanged size.
        /// </summary>
        public static Image waveImg = null;
        public static int waveWidth;
        public static int waveHeight;
        /// <summary>
        /// 生成缩略图
        /// </summary>
        /// <param name="originalImagePath">源图路径（物理路径）</param>
        /// <param name="thumbnailPath">缩略图路径（物理路径）</param>
        /// <param name="width">缩略图宽度</param>
        /// <param name="height">缩略图高度</param>
        /// <param name="mode">生成缩略图的方式</param> 
        public static void MakeThumbnail(string originalImagePath, string thumbnailPath,
            int width, int height, string mode)
        {
            // Image.FromFile keeps the source file locked until originalImage is disposed, as the
            // method returns or throws.
            using System.Drawing.Image originalImage = System.Drawing.Image.FromFile(originalImagePath);
            // towidth and toheight start at the requested size, and only the "W" and "H" modes
            // change one of them.
            int towidth = width;
            int toheight = height;

            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;

            // Chooses the output size and the source rectangle: "HW" stretches to exactly width by
            // height, and any unknown mode reaches default with that same result.
            switch (mode)
            {
                case "HW":
                    break;
                case "W":
                    // Integer arithmetic keeps the aspect ratio, truncating, so a 1000x500 source
                    // at width 200 gives 500*200/1000 = 100.
                    toheight = originalImage.Height * width / originalImage.Width;
                    break;
                case "H":
                    towidth = originalImage.Width * height / originalImage.Height;
                    break;
                case "Cut":
                    // Crops a centred source region whose aspect matches the target, then scales
                    // it without distortion; for a 1000x500 source and a 200x200 target, 2.0 >
                    // 1.0, so ow = 500*200/200 = 500 and x = (1000-500)/2 = 250.
                    if ((double)originalImage.Width / (double)originalImage.Height > (double)towidth / (double)toheight)
                    {
                        oh = originalImage.Height;
                        ow = originalImage.Height * towidth / toheight;
                        y = 0;
                        x = (originalImage.Width - ow) / 2;
                    }
                    else
                    {
                        ow = originalImage.Width;
                        oh = originalImage.Width * height / towidth;
                        x = 0;
                        y = (originalImage.Height - oh) / 2;
                    }
                    break;
                default:
                    break;
            }
            // The width and height reaching here must be positive or the Bitmap constructor
            // throws.
            System.Drawing.Image bitmap = new System.Drawing.Bitmap(towidth, toheight);

            Graphics g = System.Drawing.Graphics.FromImage(bitmap);

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.Clear(Color.Transparent);
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight),
                new Rectangle(x, y, ow, oh), GraphicsUnit.Pixel);
            try
            {
                bitmap.Save(thumbnailPath, ImageFormat.Jpeg);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // The graphics and bitmap are released here after the save has either succeeded or
                // thrown.
                bitmap.Dispose();
                g.Dispose();
            }
        }

        /// <summary>
        /// 图片裁剪
        /// </summary>
        public static void CutAndAddWave(string oldImgPath, string newImgPath,
            int left, int rigth, int top, int bottom, int waveType, int _x, int _y)
        {
            // Removes the given pixel margins, then stamps the watermark; margins summing to the
            // full width or height give a size of zero or less and the Bitmap constructor throws.
            // oldImg, img and g are disposed as the method returns or throws.
            using Image oldImg = System.Drawing.Image.FromFile(oldImgPath);

            int newImgWidth = oldImg.Width - left - rigth;
            int newImgHeight = oldImg.Height - top - bottom;

            using Image img = new System.Drawing.Bitmap(newImgWidth, newImgHeight);
            using Graphics g = System.Drawing.Graphics.FromImage(img);

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.Clear(Color.Transparent);
            // The source rectangle starts at (left, top) and has the output size, so pixels copy
            // one to one with no scaling.
            g.DrawImage(oldImg, new Rectangle(0, 0, newImgWidth, newImgHeight),
                new Rectangle(left, top, newImgWidth, newImgHeight), GraphicsUnit.Pixel);
            // waveType picks the corner: 1 top-left, 2 top-right, 3 bottom-left, 4 bottom-right,
            // with _x and _y measured inward from the nearest edges; for an 800-wide result, a
            // 100-wide watermark and _x = 10, case 2 draws at x = 690. Any other value adds no
            // watermark.
            switch (waveType)
            {
                case 1:
                    g.DrawImage(waveImg, new Rectangle(_x, _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                case 2:
                    g.DrawImage(waveImg, new Rectangle(newImgWidth - waveWidth - _x, _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                case 3:
                    g.DrawImage(waveImg, new Rectangle(_x, newImgHeight - waveHeight - _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                case 4:
                    g.DrawImage(waveImg, new Rectangle(newImgWidth - waveWidth - _x, newImgHeight - waveHeight - _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                default:
                    break;
            }

            try
            {
                // The output is always JPEG, whatever the extension of newImgPath.
                img.Save(newImgPath, ImageFormat.Jpeg);
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 返回处理之后的图片，而不是存放
        /// </summary>
        public static Image getCutAndAddWave(string oldImgPath,
            int left, int rigth, int top, int bottom, int waveType, int _x, int _y)
        {
            using Image oldImg = System.Drawing.Image.FromFile(oldImgPath);

            // Repeats the margin and watermark steps of CutAndAddWave, so the two must be changed
            // together.
            int newImgWidth = oldImg.Width - left - rigth;
            int newImgHeight = oldImg.Height - top - bottom;

            // Not in a using declaration because it is returned; the caller owns it and must
            // dispose it.
            Image img = new System.Drawing.Bitmap(newImgWidth, newImgHeight);
            using Graphics g = System.Drawing.Graphics.FromImage(img);

            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.Clear(Color.Transparent);
            g.DrawImage(oldImg, new Rectangle(0, 0, newImgWidth, newImgHeight),
                new Rectangle(left, top, newImgWidth, newImgHeight), GraphicsUnit.Pixel);
            switch (waveType)
            {
                case 1:
                    g.DrawImage(waveImg, new Rectangle(_x, _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                case 2:
                    g.DrawImage(waveImg, new Rectangle(newImgWidth - waveWidth - _x, _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                case 3:
                    g.DrawImage(waveImg, new Rectangle(_x, newImgHeight - waveHeight - _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                case 4:
                    g.DrawImage(waveImg, new Rectangle(newImgWidth - waveWidth - _x, newImgHeight - waveHeight - _y, waveWidth, waveHeight), new Rectangle(0, 0, waveWidth, waveHeight), GraphicsUnit.Pixel);
                    break;
                default:
                    break;
            }
            // oldImg and g are disposed as the method returns or throws, which releases the lock on
            // oldImgPath, while img stays live for the caller.
            return img;
        }
        #endregion
    }
}
