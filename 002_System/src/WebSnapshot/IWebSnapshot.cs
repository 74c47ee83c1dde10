/*
 * Takes a picture of the page that Option names; Snapshot leaves it in Image, or null when it
 * could not.
 */
using System.Drawing;

namespace System.WebSnapshot
{
    public interface IWebSnapshot
    {
        WebSnapshotOption Option { get; set; }

        Image Image { get; set; }

        void Snapshot();
    }
}
