/*
 * Builds the user's avatar as a generated picture of the first letter of their first name. On
 * load, the letter is uppercased and drawn in white Times New Roman 22 onto a 40x40 System.Drawing
 * bitmap filled with #065B89. The bitmap then goes through an in-memory BMP into a WPF BitmapImage
 * shown by ProfileImage. Unloading detaches both the load and unload handlers, so a later reload
 * does not redraw the image.
 */
using evranex.com.magic.vm;
using evranex.com.utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace evranex.com.magic.view
{
    /// <summary>
    /// Interaction logic for UserProfileImage.xaml
    /// </summary>
    public partial class UserProfileImage : UserControl
    {
        public UserProfileImage()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDefaultImage();
        }

        private void LoadDefaultImage()
        {
            System.Drawing.Color backColor = System.Drawing.ColorTranslator.FromHtml("#065B89");
            System.Drawing.Color textColor = System.Drawing.Color.White;

            // If the first name is empty, FirstOrDefault returns the default char '\0', and that
            // character is what gets drawn.
            string imageText = LoginVM.Instance.UserInfo.FirstName.FirstOrDefault().ToString().ToUpper();
            var image = ConvertTextToImage(imageText, "Times New Roman", 22, backColor, textColor, 40, 40);

            if (image != null)
            {
                ProfileImage.Source = BitmapToImageSource(image);
            }
        }

        private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
            {
                // The GDI bitmap is written as BMP and the stream is rewound to 0 so the decoder
                // reads it from the start.
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                // OnLoad decodes the whole image during EndInit, so the image stays usable after
                // the using block disposes the stream.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Creates a width x Height bitmap, fills all of it with the background brush, then draws
        /// the text on top. The caller receives the bitmap.
        /// </summary>
        public System.Drawing.Bitmap ConvertTextToImage(string txt, string fontname, int fontsize, System.Drawing.Color bgColor, System.Drawing.Color fgColor, int width, int Height)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, Height);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp))
            {
                System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
                sf.LineAlignment = System.Drawing.StringAlignment.Center;
                sf.Alignment = System.Drawing.StringAlignment.Center;

                System.Drawing.Font font = new System.Drawing.Font(fontname, fontsize);

                System.Drawing.SolidBrush backColorBrush = new System.Drawing.SolidBrush(bgColor);
                System.Drawing.SolidBrush textColorBrush = new System.Drawing.SolidBrush(fgColor);

                graphics.FillRectangle(backColorBrush, 0, 0, bmp.Width, bmp.Height);
                // Centre alignment on both axes centres the text on the point (20, 20). That point
                // is the middle only for the 40x40 size LoadDefaultImage passes.
                graphics.DrawString(txt, font, textColorBrush, 20, 20, sf);
                graphics.Flush();
                font.Dispose();
            }

            return bmp;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // After this runs, a later Loaded no longer calls LoadDefaultImage on this instance.
            this.Loaded -= UserControl_Loaded;
            this.Unloaded -= UserControl_Unloaded;
        }
    }
}
