/*
 * Input for a web snapshot: the page URL and the output width and height in pixels.
 */
namespace System
{
    public class WebSnapshotOption
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public string Url { get; set; }
    }
}
