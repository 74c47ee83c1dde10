/*
 * Captures an image of a web page by loading Option.Url in an off-screen WinForms WebBrowser sized
 * 1024 by 1280 and drawing it into a bitmap. Snapshot navigates, then pumps the message loop with
 * DoEvents until the browser reports Complete or 15 seconds pass. The DocumentCompleted handler
 * runs during that pumping: it waits another second, draws the control and stores the result in
 * Image. WebBrowser is an ActiveX control, so Snapshot must run on an STA thread, and Option must
 * be set before the call.
 */
using System.Drawing;
using System.Windows.Forms;

namespace System.WebSnapshot
{
    public class DefaultWebSnapshot : IWebSnapshot
    {
        const int timeout = 15;
        const int BrowserWidth = 1024;
        const int BrowserHeight = 1280;

        System.Windows.Forms.WebBrowser webBrowser;

        public WebSnapshotOption Option { get; set; }
        public Image Image { get; set; }

        public void Snapshot()
        {
            webBrowser = new System.Windows.Forms.WebBrowser();

            webBrowser.AllowNavigation = true;
            webBrowser.Width = BrowserWidth;
            webBrowser.Height = BrowserHeight;
            webBrowser.ScrollBarsEnabled = false;
            webBrowser.ScriptErrorsSuppressed = true;

            webBrowser.Navigate(Option.Url, false);

            // DocumentCompleted can fire once per frame, so Image may be replaced several times
            // during one load.
            webBrowser.DocumentCompleted += this.Finished;

            DateTime start = DateTime.Now;

            while (webBrowser.ReadyState != WebBrowserReadyState.Complete)
            {
                if ((DateTime.Now - start).TotalSeconds > timeout)
                {
                    break;
                }

                System.Windows.Forms.Application.DoEvents();
            }

            // If the timeout is reached first, Finished never runs and Image keeps whatever value
            // it had.
            webBrowser.Dispose();
        }

        private void Finished(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            DateTime start = DateTime.Now;

            while ((DateTime.Now - start).TotalMilliseconds < 1000)
            {
                System.Windows.Forms.Application.DoEvents();
            }

            webBrowser.Stop();

            var bmp = new System.Drawing.Bitmap(webBrowser.Width, webBrowser.Height);

            var rect = new System.Drawing.Rectangle(webBrowser.Location.X, webBrowser.Location.Y, webBrowser.Width, webBrowser.Height);

            webBrowser.DrawToBitmap(bmp, rect);

            // If either requested dimension is below the browser size, the capture becomes a
            // thumbnail scaled to exactly Option.Width by Option.Height without keeping the aspect
            // ratio. For example, a 1024 by 1280 capture with a 200 by 300 request gives a 200 by
            // 300 image. Otherwise the full capture is kept.
            if (Option.Width < BrowserWidth || Option.Height < BrowserHeight)
            {
                Image = bmp.GetThumbnailImage(Option.Width, Option.Height, null, IntPtr.Zero);
                bmp.Dispose();
            }
            else
            {
                Image = bmp;
            }
        }
    }
}
