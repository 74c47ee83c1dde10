/*
 * Exercises a library of extension and helper methods through xUnit facts, pinning down their
 * observable results. The areas covered are formatting, parsing, encoding and hashing of strings;
 * joining and batching of sequences; cloning and injecting values; reading attributes; reaching
 * properties through descriptors; and collecting query settings. The enum and class declared here
 * give the attribute and property tests fixed shapes to inspect. The shared fixture types add
 * nested, static, private and overloaded members. Each fact stands alone, and the constructor only
 * fixes the culture so that text results compare equal on any machine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace System.Tests
{
    /// <summary>
    /// Flag values are distinct powers of two, so Red | Blue is 5 and single bits can be tested.
    /// None is zero, and the EnumHelper assertions expect it to be left out, giving three names and
    /// three dictionary entries.
    /// </summary>
    [Flags]
    public enum Color
    {
        None = 0,
        /// <summary>
        /// Only Red carries a description, so the attribute tests can check both a found attribute
        /// and a null result for Green.
        /// </summary>
        [Description("red one")]
        Red = 1,
        Green = 2,
        Blue = 4
    }

    /// <summary>
    /// This class-level attribute is what HasAttribute is expected to find on an instance.
    /// </summary>
    [Serializable]
    public class Tagged
    {
        /// <summary>
        /// Name is the only described member; Code has no attribute, and the negative HasAttribute
        /// check relies on that.
        /// </summary>
        [Description("name")]
        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Getter-only, so setting it through PropertyHelper's descriptor is expected to leave the
        /// value at fixed rather than throw.
        /// </summary>
        public string Fixed { get { return "fixed"; } }
    }

    public class ExtensionTests
    {
        public ExtensionTests()
        {
            // xUnit builds a new instance for each fact, so this runs before every one. Invariant
            // culture keeps results such as 1,234 and 0.50 from changing with the machine's
            // settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void StringsUseTheConfiguredDateFormats()
        {
            var date = new DateTime(2020, 1, 2, 15, 5, 0);
            // Date strings use day.month.year with dots regardless of the invariant culture. A
            // null date gives an empty string, not an exception.
            Assert.Equal("02.01.2020", date.ToDateString());
            Assert.Equal("02.01.2020 15:05", ((DateTime?)date).ToDateTimeString());
            Assert.Equal("", ((DateTime?)null).ToDateString());
            Assert.Equal("1,234", ((int?)1234).ToMoneyString());
            Assert.Equal("0.50", 0.5.ToDiscountString());

            Assert.Equal(Color.Green, "Green".ToEnum<Color>());
            Assert.Equal(4, "Blue".ToEnumValue<Color>());
            // Parsing helpers fall back instead of throwing: unparsable text yields zero, or the
            // supplied default date.
            Assert.Equal(0, "x".ToInt32OrZero());
            Assert.Equal(7, "7".ToNullableInt32());
            Assert.Equal(date, "bad".ToDateTime(date));
            // FormatWith takes either named placeholders read from an object's properties, where a
            // specifier such as 00 turns 7 into 07, or positional arguments as string.Format does.
            Assert.Equal("Ann 07", "{Name} {Count:00}".FormatWith(new Owner { Name = "Ann", Count = 7 }));
            Assert.Equal("1-b", "{0}-{1}".FormatWith(1, "b"));

            // The same JSON text must round-trip through the generic, Type-based and dynamic
            // FromJson overloads.
            var json = new Owner { Name = "Ann" }.ToJson();
            Assert.Equal("Ann", json.FromJson<Owner>().Name);
            Assert.Equal("Ann", ((Owner)json.FromJson(typeof(Owner))).Name);
            Assert.Equal("Ann", ((dynamic)json.FromJson()).Name.ToString());

            // These round-trips check that non-ASCII text survives Base64 and encoding conversion
            // unchanged.
            Assert.Equal("中文", "中文".ToBase64().FromBase64());
            Assert.Equal("é", "é".ConvertEncoding(Encoding.UTF8, Encoding.Unicode));
            // Left keeps the first 2 characters and appends the marker, so abc gives ab~.
            Assert.Equal("ab~", "abc".Left(2, "~"));
            Assert.Equal("bc", "abc".Right(2));
            // The static Split drops empty entries, so the doubled comma yields two items; the
            // generic overload converts each piece to int.
            Assert.Equal(new[] { "a", "b" }, StringExtensions.Split("a,,b"));
            Assert.Equal(new[] { 1, 2 }, "1;2".Split<int>(new[] { ';' }));
            Assert.True(" ".IsNullOrWhiteSpace());
            Assert.False("a".IsNullOrWhiteSpace());
            Assert.True("a".HasValue());
            // Expects the digest as uppercase hexadecimal with no separators.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", "abc".GetSha1Hash());
        }

        [Fact]
        public void CollectionsAndValuesAreJoinedSplitAndCloned()
        {
            // The null element checks that Join skips nulls, so three entries give a;b.
            var owners = new[] { new Owner { Name = "a" }, null, new Owner { Name = "b" } };
            Assert.Equal("a;b", owners.Join("Name", ";"));
            // Without a separator argument the expected result is comma-joined.
            Assert.Equal("a,b", owners.Join(x => x.Name));
            // A property name the element type lacks must throw rather than join empty values.
            Assert.Throws<InvalidOperationException>(() => new object[] { new Owner() }.Join("Missing"));
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("x");
            // Rows of a DataTable are joined by column name, just as objects are joined by
            // property name.
            Assert.Equal("x", table.Rows.Join("Name"));

            // Batching 5 items by 2 yields sizes 2, 2, 1: full batches first, then the remainder.
            Assert.Equal(new[] { 2, 2, 1 }, Enumerable.Range(1, 5).Split(2).Select(x => x.Count()));
            var batches = new List<int[]>();
            new List<int> { 1, 2, 3, 4, 5 }.Split(2, batch => batches.Add(batch.ToArray()));
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, batches);
            // A batch size of zero is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => new[] { 1 }.Split(0, x => { }));
            var lazy = new List<int[]>();
            // Each batch is enumerated once inside the callback and must still hold the right
            // items when the source is a lazy range rather than a list.
            Enumerable.Range(1, 5).Split(2, batch =>
            {
                var items = new List<int>();
                foreach (var item in batch) items.Add(item);
                lazy.Add(items.ToArray());
            });
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, lazy);
            var counts = new List<int>();
            // Four items by 2 give two callbacks and an empty array gives none, so counts ends up
            // holding exactly 2, 2.
            Enumerable.Range(1, 4).Split(2, batch => counts.Add(batch.Count()));
            new int[0].Split(2, batch => counts.Add(batch.Count()));
            Assert.Equal(new[] { 2, 2 }, counts);

            // Duplicates collapse, and copying the set out is expected to give 1, 2 in that order.
            var set = new[] { 1, 1, 2 }.ToHashSet();
            Assert.Equal(2, set.Count);
            var list = new List<int>();
            list.AddRange(set);
            Assert.Equal(new[] { 1, 2 }, list);

            // Decode maps a value through a dictionary, and an absent key falls back to the
            // default argument. With null input, the two-value overload is expected to give b.
            Assert.Equal("two", 2.Decode(new Dictionary<int, string> { { 1, "one" }, { 2, "two" } }));
            Assert.Equal("other", ((int?)7).Decode(new Dictionary<int, string> { { 1, "one" } }, "other"));
            Assert.Equal("b", ((int?)null).Decode("a", "b"));

            Assert.True("b".Exists("a", "b"));
            // Contrains is true when the argument's bits are all set: Red|Blue holds Blue, but Red
            // lacks Green's bit.
            Assert.True((Color.Red | Color.Blue).Contrains(Color.Blue));
            Assert.False(Color.Red.Contrains(Color.Red | Color.Green));
            Assert.True(Color.Green.EqualsValue(2));
            // 9 exceeds the maximum of 5, so TryGetIntValue throws, and the message text is
            // expected verbatim.
            Assert.Equal("Value_too_big", Assert.Throws<ArgumentException>(() => new Dictionary<string, string> { { "n", "9" } }.TryGetIntValue("n", 1, true, 5)).Message);

            var source = new Owner { Name = "a", Count = 2 };
            // Clone must produce a distinct object with equal property values.
            var clone = source.Clone();
            Assert.NotSame(source, clone);
            Assert.Equal(new object[] { "a", 2 }, new object[] { clone.Name, clone.Count });
            // When the object already is the target type, the generic Clone returns the same
            // reference. From another type it copies properties by name, as Name from Tagged
            // shows.
            Assert.Same(source, ((object)source).Clone<Owner>());
            Assert.Equal("a", new Tagged { Name = "a" }.Clone<Owner>().Name);
            // A null source clones to null.
            Assert.Null(((Owner)null).Clone());
            // Inject copies Hashtable entries onto properties with matching names.
            var target = new Tagged().Inject(new Hashtable { { "Name", "from table" } });
            Assert.Equal("from table", ((Tagged)target).Name);

            var tagged = new Tagged { Name = "" };
            // EmptyToNull turns empty string properties into null in place.
            tagged.EmptyToNull();
            Assert.Null(tagged.Name);
            // Between includes its lower bound.
            Assert.True(3.Between(3, 4));
            Assert.Equal(5, "5".ToNullable<int>());
            // 1000 is expected to map to one second past the base instant built on the left,
            // converted to local time.
            Assert.Equal(new DateTime(1912, 1, 1, 0, 0, 1, DateTimeKind.Utc).ToLocalTime(), 1000L.ToLocalTime());
            // Create instantiates the stored type as the requested interface, and throws
            // ArgumentNullException when no type is set.
            Assert.IsType<Greeter>(new ProviderType { Type = typeof(Greeter) }.Create<IGreeter>());
            Assert.Throws<ArgumentNullException>(() => new ProviderType().Create<IGreeter>());

            // RoundUp rounds upward at the given precision, so 1.231 at two places becomes 1.24,
            // not 1.23.
            Assert.Equal(1.24, 1.231.RoundUp(2));
            Assert.Equal(new[] { "Red", "Green", "Blue" }, EnumHelper.ToArray<Color>());
            Assert.Equal(4, EnumHelper.ToDictionary<Color>()["Blue"]);
            Assert.Equal(3, EnumHelper.ToDictionary(typeof(Color)).Count);
        }

        [Fact]
        public void AttributesAreReadFromEnumValuesAndMembers()
        {
            // Attributes are read from enum members as well as from PropertyInfo, and a member
            // without one gives null.
            Assert.Equal("red one", AttributeHelper.GetAttribute<DescriptionAttribute>(Color.Red).Description);
            Assert.Null(AttributeHelper.GetAttribute<DescriptionAttribute>(Color.Green));
            Assert.Single(AttributeHelper.GetAttributes<DescriptionAttribute>(Color.Red));
            var name = typeof(Tagged).GetProperty("Name");
            Assert.Equal("name", AttributeHelper.GetAttribute<DescriptionAttribute>(name).Description);
            Assert.Single(AttributeHelper.GetAttributes<DescriptionAttribute>(name));
            Assert.True(AttributeHelper.HasAttribute(new Tagged(), typeof(SerializableAttribute)));
            // The expression overload finds the property from the lambda, so Tagged.Name has the
            // attribute and Owner.Count does not.
            Assert.True(AttributeHelper.HasAttribute<Tagged>(x => x.Name, typeof(DescriptionAttribute)));
            Assert.False(AttributeHelper.HasAttribute<Owner>(x => x.Count, typeof(DescriptionAttribute)));
            Assert.False(AttributeHelper.HasAttribute(typeof(Tagged).GetProperty("Code"), typeof(DescriptionAttribute)));
            // An empty attribute array compared against a required type gives false.
            Assert.False(AttributeHelper.CompareAttributies(new[] { typeof(DescriptionAttribute) }, new object[0]));
            Assert.Empty(AttributeHelper.FindAssignTypes(typeof(DescriptionAttribute)));
        }

        [Fact]
        public void PropertiesAreReachedThroughTheirDescriptor()
        {
            var dictionary = new Hashtable { { "a", 1 } };
            // For a dictionary, the descriptor's type comes from the stored value, and setting
            // through it writes back into the Hashtable.
            var entry = PropertyHelper.GetProperty(dictionary, "a");
            Assert.Equal(typeof(int), entry.PropertyType);
            entry.SetValue(2);
            // An absent key still returns a descriptor, and setting it adds the key, so the table
            // ends with two entries.
            PropertyHelper.GetProperty(dictionary, "b").SetValue("new");
            Assert.Equal(new object[] { 2, "new" }, new[] { dictionary["a"], dictionary["b"] });
            Assert.Equal(2, PropertyHelper.GetProperties(dictionary).Count());

            var names = new NameValueCollection { { "x", "1" } };
            Assert.Equal("1", PropertyHelper.GetProperty(names, "x").GetValue());
            // NameValueCollection behaves the same way, and its keys are listed in insertion
            // order.
            PropertyHelper.GetProperty(names, "y").SetValue("2");
            Assert.Equal("2", PropertyHelper.GetProperty(names, "y").GetValue());
            Assert.Equal("2", names["y"]);
            Assert.Equal(new[] { "x", "y" }, PropertyHelper.GetProperties(names).Select(x => x.Name));

            var tagged = new Tagged { Name = "a" };
            // Properties of an ordinary object come back in declaration order, and an unknown name
            // gives null instead of throwing.
            Assert.Equal(new[] { "Name", "Code", "Fixed" }, PropertyHelper.GetProperties(tagged).Select(x => x.Name));
            PropertyHelper.GetProperty(tagged, "Name").SetValue("b");
            PropertyHelper.GetProperty(tagged, "Fixed").SetValue("changed");
            Assert.Equal(new[] { "b", "fixed" }, new[] { tagged.Name, tagged.Fixed });
            Assert.Null(PropertyHelper.GetProperty(tagged, "Missing"));
        }

        [Fact]
        public void QueryOptionCollectsTheQuerySettings()
        {
            // The constructor argument turns on paging, and the default status is Enabled.
            var option = new QueryOption<Owner>(true) { NamedQuery = "byName" };
            Assert.True(option.UsePagedList);
            Assert.Equal(VisibleEntityStatus.Enabled, option.DefaultQueryStatus);
            // OrderBy accepts only a plain member access; an arithmetic expression throws
            // ArgumentException.
            option.OrderBy(x => x.Name, OrderDirections.Descending);
            Assert.Equal("Name", option.OrderbyExpression.Member.Name);
            Assert.Equal(OrderDirections.Descending, option.OrderDirection);
            Assert.Throws<ArgumentException>(() => option.OrderBy(x => x.Name.Length + 1));
            // The string overload stores a dotted path as given.
            option.OrderBy<string>("Parent.Name");
            Assert.Equal("Parent.Name", option.OrderbyProperty);
            option.OfType<Owner>();
            Assert.Equal(typeof(Owner), option.LimitType);
            // Includes holds lambdas, and HasInclude matches them by the member they select.
            option.Includes.Add(x => x.Parent);
            Assert.True(option.HasInclude(x => x.Parent));
            Assert.False(option.HasInclude(x => x.Name));
        }
    }
}
