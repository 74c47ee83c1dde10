/*
 * Runs checks on Reflector and the helpers beside it. These cover container creation, including
 * registered instances; value conversion; member access by name and path; generic overload
 * selection; and scans for derived types. They also cover Cacher on SampleCacheProvider,
 * FileHelper and PathHelper under the Data directory, templates, typed app settings and
 * schema-validating XML readers. Speaker and LoudSpeaker form an abstract base with one concrete
 * subclass in this assembly, so creating the abstract type has a single class to choose.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Provider.Caching;
using System.Reflection;
using System.Text;
using System.Xml;
using Xunit;

namespace System.Tests
{
    /// <summary>
    /// LoudSpeaker is its only subclass in this assembly, as the derived-type scan below confirms.
    /// </summary>
    public abstract class Speaker
    {
        public abstract string Say();
    }

    public class LoudSpeaker : Speaker
    {
        public override string Say() { return "HEY"; }
    }

    public class CoreTests
    {
        [Fact]
        public void IocCreatesTheTypesOfTheConfigSection()
        {
            Assert.True(Ioc.Exist<IGreeter>());
            Assert.True(Ioc.Exist(typeof(Owner)));
            Assert.Equal("hello world", Ioc.New<IGreeter>().Greet());
            Assert.Equal("hello ioc", ((IGreeter)Ioc.New(typeof(IGreeter), "ioc")).Greet());
            // CreateInstance of the abstract Speaker yields LoudSpeaker, the one class derived
            // from it here.
            Assert.Equal("HEY", Reflector.CreateInstance<Speaker>().Say());
            Assert.Equal("HEY", Ioc.New<LoudSpeaker>().Say());
            // The type name selects what to create, and the extra argument reaches the Greeter
            // constructor, giving "hello name".
            Assert.Equal("hello name", Reflector.CreateInstance<IGreeter>("System.Tests.IGreeter, 002_System.Tests", "name").Greet());
            Assert.Equal("hello world", ((IGreeter)Reflector.CreateInstance(typeof(Greeter))).Greet());
            // A type name that cannot be resolved throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Reflector.CreateInstance<IGreeter>("No.Such.Type"));

            Assert.False(Ioc.Exist<IComparable>());
            // After IComparable is registered with Version, CreateInstance goes through the
            // container and builds a Version.
            Ioc.Register(typeof(IComparable), typeof(Version));
            Assert.IsType<Version>(Reflector.CreateInstance<IComparable>());
            var version = new Version(1, 2);
            // RegisterInstance maps a type to one existing object, so New returns that same
            // instance for the interface and for the object's own class.
            Ioc.Provider.RegisterInstance(typeof(ICloneable), version);
            Ioc.Provider.RegisterInstance(typeof(Version), version);
            Assert.Same(version, Ioc.New<ICloneable>());
            Assert.Same(version, Ioc.New<Version>());
        }

        [Fact]
        public void ConvertValueGoesThroughTheConverterThenChangeType()
        {
            // "1" becomes true and "no" false, whitespace becomes the type's default, and
            // ConvertValue can also be called as an extension on a string.
            Assert.True(Reflector.ConvertValue<bool>("1"));
            Assert.False(Reflector.ConvertValue<bool>("no"));
            Assert.Equal(5, Reflector.ConvertValue(typeof(int), "5"));
            Assert.Equal(0, "  ".ConvertValue<int>());
            // Empty text converted to string gives null, not an empty string.
            Assert.Null(Reflector.ConvertValue<string>(""));
        }

        [Fact]
        public void MembersAreReachedByName()
        {
            var owner = new Owner { Parent = new Owner { Name = "parent" } };

            Assert.Equal(5, Reflector.Invoke(owner, "Add", 2, 3));
            Assert.Equal("abab", Reflector.Invoke<string>(owner, "Echo", "ab", 2));
            // This Invoke overload takes the target first, null here for the one-argument Echo,
            // then the MethodInfo and its arguments.
            Assert.Equal("x", Reflector.Invoke(null, typeof(Owner).GetMethod("Echo", new[] { typeof(string) }), "x"));
            // With no arguments after the MethodInfo, Greet runs on the Greeter built with
            // "given".
            Assert.Equal("hello given", Reflector.Invoke(new Greeter("given"), typeof(Greeter).GetMethod("Greet")));
            // Wrapping null in an object array passes one null argument rather than a null params
            // array.
            Assert.Equal(false, Reflector.Invoke(owner, "Equals", new object[] { null }));
            Assert.Throws<InvalidOperationException>(() => Reflector.Invoke(owner, "Missing", 1));

            Assert.Equal("parent", Reflector.GetProperty(owner, "parent.name", true));
            Assert.Equal("parent", Reflector.GetProperty<string>(owner, "Parent.Name"));
            Assert.Equal("owner", Reflector.GetProperty(typeof(Owner), "Kind"));
            Assert.Equal(5, Reflector.GetProperty(typeof(Owner), "Kind.Length"));
            Assert.Equal("owner", Reflector.GetProperty<string>(typeof(Owner), "kind", true));
            // A new Owner has no Parent, so reading Name through it throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => Reflector.GetProperty(new Owner(), "Parent.Name"));

            // The text "42" ends up as int 42 in Count, so the value is converted to the
            // property's type.
            Reflector.SetProperty(owner, "Count", "42", true);
            Assert.Equal(42, owner.Count);
            Reflector.SetField(owner, "secret", "7");
            // With ignore-case, "SECRET" matches the field written as "secret".
            Assert.Equal("7", Reflector.GetField(owner, "SECRET", true));
            Assert.Equal("7", Reflector.GetField<string>(owner, "secret"));

            Assert.Equal("Count", Reflector.GetPropertyName<Owner>(x => x.Count));
            Assert.Equal("Name", Reflector.GetPropertyName<Owner>(x => x.Name));

            // Given only a name, GetMethod returns the Add method. Given a count, it returns the
            // overload with that many parameters, or null when none has it, as for Echo with
            // three.
            Assert.Equal("Add", Reflector.GetMethod(typeof(Owner), "Add").Name);
            Assert.Equal(2, Reflector.GetMethod(typeof(Owner), "Echo", 2).GetParameters().Length);
            Assert.Null(Reflector.GetMethod(typeof(Owner), "Echo", 3));
            // An empty generic-argument array and the parameter type string select the
            // one-parameter Echo.
            Assert.Single(Reflector.GetMethod(typeof(Owner), "Echo", new Type[0], new[] { typeof(string) }).GetParameters());
        }

        [Fact]
        public void GetMethodMakesTheFirstMatchingGenericOverload()
        {
            // Select has several overloads taking a sequence and a delegate. The first match is
            // closed over int and string, and invoking it with a Func<int, string> succeeds.
            var select = Reflector.GetMethod(typeof(Enumerable), "Select",
                new[] { typeof(int), typeof(string) }, new[] { typeof(Collections.IEnumerable), typeof(Delegate) });
            Assert.Equal(new[] { typeof(int), typeof(string) }, select.GetGenericArguments());
            // An int[] is not an object[], so C# passes it as a single argument next to the
            // delegate.
            var result = (IEnumerable<string>)Reflector.Invoke(null, select, new[] { 1, 2 }, new Func<int, string>(x => "n" + x));
            Assert.Equal(new[] { "n1", "n2" }, result);

            var cast = Reflector.GetMethod(typeof(Enumerable), "Cast", new[] { typeof(int) }, new[] { typeof(Collections.IEnumerable) });
            // An object[] would become the params array itself, so it is wrapped in another object
            // array to arrive as the single source argument.
            Assert.Equal(new[] { 1, 2 }, (IEnumerable<int>)Reflector.Invoke(null, cast, new object[] { new object[] { 1, 2 } }));

            // Owner has no WriteLine overload, so the match falls to WriteLine(object), which
            // shows parameters are matched by assignability.
            var writeLine = Reflector.GetMethod(typeof(Console), "WriteLine", null, new[] { typeof(Owner) });
            Assert.Equal(typeof(object), writeLine.GetParameters().Single().ParameterType);
            // With null parameter types only the generic arguments guide the choice, giving
            // Create<int, string>.
            var create = Reflector.GetMethod(typeof(Tuple), "Create", new[] { typeof(int), typeof(string) }, null);
            Assert.Equal(Tuple.Create(1, "a"), Reflector.Invoke(null, create, 1, "a"));
        }

        [Fact]
        public void DerivedTypesAreFoundInTheLoadedAssemblies()
        {
            Assert.Contains(typeof(CoreTests).Assembly, Reflector.GetAssemblies());
            Func<Assembly, bool> tests = x => x == typeof(CoreTests).Assembly;
            // The filter limits the scan to this assembly, where LoudSpeaker is the only class
            // derived from Speaker.
            Assert.Equal(new[] { typeof(LoudSpeaker) }, Reflector.FindDerivedTypes(typeof(Speaker), filter: tests));
            // The open generic Repository<> matches its closed subclasses; the overload that takes
            // an assembly needs no filter.
            Assert.Equal(new[] { typeof(OwnerRepository), typeof(CachedOwnerRepository) }, Reflector.FindDerivedTypes(typeof(CoreTests).Assembly, typeof(Repository<>)));
        }

        [Fact]
        public void CacheKeepsEntriesWhileItIsEnabled()
        {
            Assert.IsType<SampleCacheProvider>(Cacher.Provider);
            // An expiry of 0 seconds still lets the immediate read find the entry.
            Cacher.SetCache("kept", "a", 0);
            Cacher.SetCache("date", 7, DateTime.Now.AddMinutes(1));
            Cacher.SetCache("default", "d");
            Assert.Equal("a", Cacher.GetCache("kept"));
            Assert.Equal(7, Cacher.GetCache<int>("date"));
            // A missing key read as int gives 0.
            Assert.Equal(0, Cacher.GetCache<int>("absent"));
            Cacher.Remove("default");
            Assert.Null(Cacher.GetCache("default"));
            Cacher.RemoveAll();
            Assert.Null(Cacher.GetCache("kept"));

            // While the cache is disabled nothing is stored, as the read after re-enabling still
            // gives null. The finally block restores IsEnable because Cacher is static and shared
            // with other tests.
            Cacher.IsEnable = false;
            try
            {
                Cacher.SetCache("off", "b", 10);
                Assert.Null(Cacher.GetCache<string>("off"));
            }
            finally
            {
                Cacher.IsEnable = true;
            }
            Assert.Null(Cacher.GetCache("off"));
        }

        [Fact]
        public void FilesStayInTheDataDirectory()
        {
            // DataDirectory is Data under the base directory. MapPath resolves "~/" against the
            // base directory and returns the base directory itself for blank input.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"), FileHelper.DataDirectory);
            Assert.Equal(FileHelper.DataDirectory, PathHelper.MapPath("~/Data"));
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, PathHelper.MapPath(" "));
            // A ".." step makes a path count as relative; a leading "./" alone does not.
            Assert.True(PathHelper.IsRelativePath("a/../b"));
            Assert.False(PathHelper.IsRelativePath("./a"));

            Assert.True(FileHelper.SaveFile("Notes", "a.txt", "text"));
            Assert.Equal("text", FileHelper.ReadTxtFile("Notes", "a.txt"));
            Assert.Null(FileHelper.ReadTxtFile("Notes", "missing.txt"));
            Assert.True(FileHelper.SaveFile("Notes", "b.bin", new MemoryStream(new byte[] { 1, 2 })));
            using (var stream = FileHelper.OpenFile("Notes", "b.bin"))
            {
                Assert.Equal(2, stream.Length);
            }
            // The two-argument overload saves a file by name alone, and Exists finds it by the
            // same name.
            Assert.True(FileHelper.SaveFile("c.bin", new MemoryStream(new byte[] { 3 })));
            Assert.True(FileHelper.Exists("c.bin"));
            Assert.False(FileHelper.Exists("none.bin"));
            using (var stream = FileHelper.CreateFile("Notes", "d.txt"))
            {
                stream.WriteByte(65);
            }
            Assert.Equal("A", File.ReadAllText(FileHelper.GetPath("Notes", "d.txt")));
            // SaveFileInternal takes a full path instead of a folder and file name; a whitespace
            // path throws the base Exception type.
            Assert.True(FileHelper.SaveFileInternal(Path.Combine(FileHelper.DataDirectory, "e.bin"), new MemoryStream(new byte[] { 4 })));
            Assert.Throws<Exception>(() => FileHelper.SaveFileInternal(" ", new MemoryStream()));

            var temp = FileHelper.SaveToTemp(new MemoryStream(new byte[] { 9 }));
            using (var stream = FileHelper.OpenFile(temp))
            {
                Assert.Equal(9, stream.ReadByte());
            }
            // A stream that SaveToTemp cannot save makes it return null.
            Assert.Null(FileHelper.SaveToTemp(new GZipStream(new MemoryStream(), CompressionMode.Decompress)));

            FileHelper.CreateDirectory("Made", "Deep");
            // ExistsDirectory resolves the relative path the same way CreateDirectory did, so
            // Made/Deep is found.
            Assert.True(FileHelper.ExistsDirectory(Path.Combine("Made", "Deep")));
            Assert.False(FileHelper.ExistsDirectory("Never"));
        }

        [Fact]
        public void CreateDirectoryRefusesANullOrEmptyList()
        {
            Assert.Throws<Exception>(() => FileHelper.CreateDirectory((string[])null));
            Assert.Throws<Exception>(() => FileHelper.CreateDirectory());
        }

        [Fact]
        public void TemplatesFillTheirPlaceholders()
        {
            var datas = new Dictionary<string, object> { { "name", "Ann" }, { "total", 3.5 } };
            Assert.Equal("Dear Ann, you owe 3.50.", TemplateHelper.Transform("Mail.txt", datas));
            // Null values render as empty text, and a value that contains placeholder syntax is
            // copied as is and not expanded.
            Assert.Equal("Dear , you owe 1.00.", TemplateHelper.Transform("Mail.txt", new Dictionary<string, object> { { "name", null }, { "total", 1 } }));
            Assert.Equal("Dear ${total:0.00}, you owe 1.00.", TemplateHelper.Transform("Mail.txt", new Dictionary<string, object> { { "name", "${total:0.00}" }, { "total", 1 } }));
            // A missing template throws a plain Exception whose message names the file.
            Assert.Contains("Missing.txt", Assert.Throws<Exception>(() => TemplateHelper.Transform("Missing.txt", datas)).Message);
        }

        [Fact]
        public void AppSettingsAreReadTyped()
        {
            // Values are converted to the requested type. A supplied default is returned only when
            // the key is absent, as "Absent" with 3 shows.
            Assert.Equal(12, ConfigHelper.GetAppSetting<int>("Number"));
            Assert.True(ConfigHelper.GetAppSetting<bool>("Flag", false));
            Assert.Equal("dd.MM.yyyy", ConfigHelper.GetAppSetting("DateFormat"));
            Assert.Equal(3, ConfigHelper.GetAppSetting("Absent", 3));
            // Without a default, an absent key throws NullReferenceException with the key in
            // brackets in its message.
            Assert.Contains("[Absent]", Assert.Throws<NullReferenceException>(() => ConfigHelper.GetAppSetting<int>("Absent")).Message);
        }

        [Fact]
        public void SchemasComeFromAResourceOrAStream()
        {
            // The schema is loaded from an embedded resource by name, and the set then holds the
            // configuration namespace.
            var schemaSet = XmlHelper.GetXmlSchemaSet("System.Applications.Configuration.ApplicationSchema.xsd");
            Assert.True(schemaSet.Contains("urn:applicaion-configuration-1.0"));

            var xsd = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='a' type='xs:int'/></xs:schema>";
            // Schemas can also be read from a stream; CreateReaderSettings attaches the set so
            // that reading validates as it goes.
            var settings = XmlHelper.CreateReaderSettings(XmlHelper.GetXmlSchemaSet(new MemoryStream(Encoding.UTF8.GetBytes(xsd))));
            using (var valid = XmlReader.Create(new StringReader("<a>1</a>"), settings))
            {
                // Validation happens while the document is read, so it is read to the end; the
                // value 1 is a valid int.
                while (valid.Read()) { }
            }
            using (var invalid = XmlReader.Create(new StringReader("<a>x</a>"), settings))
            {
                // A non-integer value fails validation, and the failure surfaces from Read as
                // ConfigurationErrorsException.
                Assert.Throws<ConfigurationErrorsException>(() => { while (invalid.Read()) { } });
            }
        }
    }
}
