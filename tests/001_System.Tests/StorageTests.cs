/*
 * Tests storage helpers against the disk and the cache. Cacher stores and drops entries and keeps
 * nothing written while it is disabled. FileHelper keeps paths under its App_Data root and rejects
 * names that would leave it. The two template helpers fill placeholders, and WebSnapshotHelper
 * renders through whatever IWebSnapshot the container supplies. ZipHelper finds, reads and
 * extracts entries; PaintedSnapshot only makes a blank bitmap of the requested size, so the
 * snapshot output can be checked without a browser.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Helpers;
using System.IO;
using System.Text;
using System.WebSnapshot;
using Ionic.Zip;
using Xunit;

namespace System.Tests
{
    /// <summary>
    /// Option must be set before Snapshot is called, or reading Option.Width throws
    /// NullReferenceException.
    /// </summary>
    public class PaintedSnapshot : IWebSnapshot
    {
        public WebSnapshotOption Option { get; set; }

        public Image Image { get; set; }

        public void Snapshot()
        {
            Image = new Bitmap(Option.Width, Option.Height);
        }
    }

    public class StorageTests
    {
        [Fact]
        public void CacheKeepsEntriesWhileItIsEnabled()
        {
            // Three SetCache overloads are used: no expiry argument, an absolute DateTime, and a
            // count of seconds.
            Cacher.SetCache("seconds", "a");
            Cacher.SetCache("date", 7, DateTime.Now.AddMinutes(1));
            Cacher.SetCache("null", null, 60);
            Assert.Equal("a", Cacher.GetCache("seconds"));
            Assert.Equal(7, Cacher.GetCache<int>("date"));
            // A missing key read as int gives 0, the type's default, and no exception.
            Assert.Equal(0, Cacher.GetCache<int>("absent"));
            Assert.Null(Cacher.GetCache("null"));

            Cacher.Remove("seconds");
            Assert.Null(Cacher.GetCache("seconds"));
            Cacher.RemoveAll();
            Assert.Null(Cacher.GetCache("date"));

            // While the cache is disabled the write is dropped, as the read after re-enabling
            // still finds nothing. The finally block restores IsEnable because Cacher is static
            // and shared with other tests.
            Cacher.IsEnable = false;
            try
            {
                Cacher.SetCache("off", "b");
                Assert.Null(Cacher.GetCache("off"));
            }
            finally
            {
                Cacher.IsEnable = true;
            }
            Assert.Null(Cacher.GetCache("off"));
        }

        [Fact]
        public void FilesStayUnderTheRootDirectory()
        {
            // The root is App_Data under the application base directory, and MapPath resolves "~/"
            // against that base directory.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"), FileHelper.RootDirectory);
            Assert.Equal(FileHelper.RootDirectory, FileHelper.MapPath("~/App_Data"));

            Assert.True(FileHelper.SaveFile("Notes", "a.txt", "text"));
            Assert.Equal("text", FileHelper.ReadTxtFile("Notes", "a.txt"));
            // Reading a missing file returns null instead of throwing.
            Assert.Null(FileHelper.ReadTxtFile("Notes", "missing.txt"));
            Assert.True(FileHelper.SaveFile("Notes", "b.bin", new MemoryStream(new byte[] { 1, 2 })));
            using (var stream = FileHelper.OpenFile("Notes", "b.bin"))
            {
                Assert.Equal(2, stream.Length);
            }
            // The using block closes the stream before the file is read back, and the byte 65
            // reads as "A".
            using (var stream = FileHelper.CreateFile("Notes", "c.txt"))
            {
                stream.WriteByte(65);
            }
            Assert.Equal("A", File.ReadAllText(FileHelper.GetPath("Notes", "c.txt")));

            // SaveToTemp returns a path that OpenFile accepts on its own, without a folder name.
            var temp = FileHelper.SaveToTemp(new MemoryStream(new byte[] { 9 }));
            using (var stream = FileHelper.OpenFile(temp))
            {
                Assert.Equal(9, stream.ReadByte());
            }
            // A stream that SaveToTemp cannot save makes it return null rather than throw.
            Assert.Null(FileHelper.SaveToTemp(new IO.Compression.GZipStream(new MemoryStream(), IO.Compression.CompressionMode.Decompress)));

            FileHelper.CreateDirectory("Made", "Deep");
            Assert.True(Directory.Exists(Path.Combine(FileHelper.GetDirectory("Made"), "Deep")));

            // ".." as a folder name would leave the root, so GetPath and CreateDirectory throw
            // ArgumentException. SaveFile rejects whitespace-only text with the base Exception
            // type.
            Assert.Throws<ArgumentException>(() => FileHelper.GetPath("..", "outside.txt"));
            Assert.Throws<ArgumentException>(() => FileHelper.CreateDirectory("..", "outside"));
            Assert.Throws<Exception>(() => FileHelper.SaveFile("Notes", "d.txt", " "));
        }

        [Fact]
        public void MapPathStaysOnTheApplicationFolderOutsideARequest()
        {
            // System.Web is loaded by its full name, yet with no current request MapPath still
            // resolves against the application folder.
            Reflection.Assembly.Load("System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            Assert.Equal(FileHelper.RootDirectory, FileHelper.MapPath("~/App_Data"));
        }

        [Fact]
        public void CreateDirectoryRefusesANullOrEmptyList()
        {
            // Both a null array and an empty argument list throw the base Exception type.
            Assert.Throws<Exception>(() => FileHelper.CreateDirectory((string[])null));
            Assert.Throws<Exception>(() => FileHelper.CreateDirectory());
        }

        [Fact]
        public void TemplatesFillTheirPlaceholders()
        {
            var datas = new Dictionary<string, object> { { "name", "Ann" }, { "total", 3.5 } };
            // The total placeholder is formatted with two decimals, so 3.5 becomes 3.50.
            Assert.Equal("Dear Ann, you owe 3.50.", TemplateHelper.Transform("Mail.txt", datas));
            // Missing keys and null values both render as empty text.
            Assert.Equal("Dear , you owe .", TemplateHelper.Transform("Mail.txt", new Dictionary<string, object>()));
            Assert.Equal("Dear , you owe 1.00.", TemplateHelper.Transform("Mail.txt", new Dictionary<string, object> { { "name", null }, { "total", 1 } }));
            // A value that looks like a placeholder is inserted as is and not expanded again, so
            // each placeholder is filled only once.
            Assert.Equal("Dear ${total:0.00}, you owe 1.00.", TemplateHelper.Transform("Mail.txt", new Dictionary<string, object> { { "name", "${total:0.00}" }, { "total", 1 } }));

            // A missing template throws a plain Exception whose message names the file.
            var missing = Assert.Throws<Exception>(() => TemplateHelper.Transform("Missing.txt", datas));
            Assert.Contains("Missing.txt", missing.Message);
        }

        [Fact]
        public void RazorTemplatesRenderWithAndWithoutAModel()
        {
            Assert.Equal("Hello Ann, 3 items", RazorTemplateHelper.Transform("Hello.cshtml", new Owner { Name = "Ann", Count = 3 }));
            // The overload with a folder name reads the template from Templates, and a null model
            // still renders.
            Assert.Equal("3 items", RazorTemplateHelper.Transform<Owner>("Templates", "Plain.cshtml", null));
        }

        [Fact]
        public void SnapshotGoesThroughTheRegisteredWebSnapshot()
        {
            // Registering PaintedSnapshot makes WebSnapshotHelper, which gets its IWebSnapshot
            // from the container, draw a 40 by 30 bitmap instead of loading the page.
            Ioc.Register(typeof(IWebSnapshot), typeof(PaintedSnapshot));
            var option = new WebSnapshotOption { Url = "http://localhost/", Width = 40, Height = 30 };

            var image = WebSnapshotHelper.Snapshot(option);
            Assert.Equal(new Size(40, 30), image.Size);

            var file = Path.Combine(FileHelper.GetDirectory("Temp"), "snapshot.jpg");
            // Save writes JPEG: the file starts with FF D8, the JPEG start-of-image marker.
            WebSnapshotHelper.Save(option, file);
            var bytes = File.ReadAllBytes(file);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { bytes[0], bytes[1] });
        }

        [Fact]
        public void ZipEntriesAreFoundAndRead()
        {
            byte[] zip;
            // Builds a zip in memory that holds an explicit directory entry "docs/" and the file
            // "docs/a.txt".
            using (var file = new ZipFile())
            using (var stream = new MemoryStream())
            {
                file.AddDirectoryByName("docs");
                file.AddEntry("docs/a.txt", "inside", Encoding.UTF8);
                file.Save(stream);
                zip = stream.ToArray();
            }

            // Each call gets a fresh MemoryStream over the same bytes, so no call depends on where
            // an earlier one left the stream.
            Assert.True(ZipHelper.HasFile(new MemoryStream(zip), "docs/a.txt"));
            Assert.False(ZipHelper.HasFile(new MemoryStream(zip), "docs/b.txt"));
            // HasPath matches the directory entry; the file entry's name does not count as a path.
            Assert.True(ZipHelper.HasPath(new MemoryStream(zip), "docs/"));
            Assert.False(ZipHelper.HasPath(new MemoryStream(zip), "docs/a.txt"));
            using (var reader = new StreamReader(ZipHelper.OpenFile(new MemoryStream(zip), "docs/a.txt")))
            {
                Assert.Equal("inside", reader.ReadToEnd());
            }
            // An unknown entry name makes OpenFile throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ZipHelper.OpenFile(new MemoryStream(zip), "nope"));

            // A GUID in the folder name keeps each run's extraction apart, and Extract recreates
            // the docs folder beneath it.
            var target = FileHelper.GetDirectory("Unzipped-" + Guid.NewGuid());
            ZipHelper.Extract(new MemoryStream(zip), target);
            Assert.Equal("inside", File.ReadAllText(Path.Combine(target, "docs", "a.txt")));
        }
    }
}
