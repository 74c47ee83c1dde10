/*
 * Takes web page screenshots through whichever IWebSnapshot the Ioc container supplies, runs the
 * capture on its own thread, and can save the result as JPEG.
 */
using System.Linq;
using System.Threading;
using System.WebSnapshot;
using System.Drawing;

namespace System
{
    public static class WebSnapshotHelper
    {
        static WebSnapshotHelper()
        {
            // The default is registered only when nothing is registered yet, so an earlier
            // registration takes precedence.
            if (!Ioc.Exist(typeof(IWebSnapshot)))
            {
                Ioc.Register(typeof(IWebSnapshot), typeof(DefaultWebSnapshot));
            }
        }

        public static Image Snapshot(WebSnapshotOption option)
        {
            var instance = Ioc.New<IWebSnapshot>();

            instance.Option = option;

            var task = new Thread(instance.Snapshot);
            // The capture thread uses a single-threaded apartment, which Windows Forms components
            // require; Join blocks the caller until it ends.
            task.SetApartmentState(ApartmentState.STA);
            task.Start();


            task.Join();

            return instance.Image;
        }

        public static void Save(WebSnapshotOption option, string filePath)
        {
            var image = Snapshot(option);
            if (image != null)
            {
                image.Save(filePath, Drawing.Imaging.ImageFormat.Jpeg);
                image.Dispose();
            }
        }
    }
}
