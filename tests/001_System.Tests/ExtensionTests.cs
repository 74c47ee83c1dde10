/*
 * xUnit tests of the library's extension and helper methods. Each fact calls a group of helpers on
 * small fixed inputs and asserts exact results, including null, empty, out-of-range and failing
 * cases. The Color flags enum and the Tagged class supply the attributes, a get-only property and
 * an empty string those checks need. The constructor pins the culture so date and number strings
 * are the same on any machine. Two private helpers pull a MemberExpression out of a lambda and
 * compare the three paging numbers of an IPagedList.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Ioc;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using Xunit;

namespace System.Tests
{
    /// <summary>
    /// Values are powers of two, so Red | Blue can be tested bit by bit, and (Color)3 is a
    /// combination with no single name.
    /// </summary>
    [Flags]
    public enum Color
    {
        /// <summary>
        /// Only Red has a Description, so the attribute tests find one on Red and none on Green.
        /// </summary>
        [Description("red one")]
        Red = 1,
        Green = 2,
        Blue = 4
    }

    /// <summary>
    /// This is the class-level attribute that HasAttribute on a Tagged instance looks for.
    /// </summary>
    [Serializable]
    public class Tagged
    {
        /// <summary>
        /// Name has both Map and Description, while Code has neither; the attribute tests compare
        /// the two.
        /// </summary>
        [Map("target")]
        [Description("name")]
        public string Name { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Get-only, so SetValue through the default descriptor must leave it unchanged.
        /// </summary>
        public string Fixed { get { return "fixed"; } }

        public string Blank { get; set; }
    }

    public class ExtensionTests
    {
        public ExtensionTests()
        {
            // With the invariant culture, ToDateString gives month/day/year with slashes and
            // ToMoneyString uses a comma for thousands, which is what the expected strings assume.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void StringsFormatConvertAndTrim()
        {
            var date = new DateTime(2020, 1, 2, 15, 5, 0);
            Assert.Equal("01/02/2020", date.ToDateString());
            // A null date gives an empty string, while null money gives 0 and a null discount
            // gives 0.00.
            Assert.Equal("", ((DateTime?)null).ToDateString());
            // The argument goes between the date and the time, giving the T before 15:05.
            Assert.Equal("01/02/2020T15:05", ((DateTime?)date).ToDateTimeString("T"));
            Assert.Equal("1,234", 1234.ToMoneyString());
            Assert.Equal("0", ((int?)null).ToMoneyString());
            Assert.Equal("0.50", 0.5.ToDiscountString());
            Assert.Equal("0.00", ((double?)null).ToDiscountString());

            // ToEnum returns the member; ToEnumValue returns its integer value, chosen by a type
            // argument or by a Type.
            Assert.Equal(Color.Green, "Green".ToEnum<Color>());
            Assert.Equal(4, "Blue".ToEnumValue<Color>());
            Assert.Equal(2, "Green".ToEnumValue(typeof(Color)));
            Assert.Equal(12, "12".ToInt32());
            // Unparsable text gives 0 from ToInt32OrZero, and whitespace gives null from
            // ToNullableInt32, with no exception in either case.
            Assert.Equal(0, "x".ToInt32OrZero());
            Assert.Null(" ".ToNullableInt32());
            Assert.Equal(date, "2020-01-02 15:05".ToDateTime());
            // Unparsable text falls back to the given default date.
            Assert.Equal(date, "bad".ToDateTime(date));

            Assert.Equal("1-b", "{0}-{1}".FormatWith(1, "b"));
            // Named placeholders are read from the object's properties and keep their format, so
            // Count 7 with 00 gives 07.
            Assert.Equal("Ann has 07", "{Name} has {Count:00}".FormatWith(new Owner { Name = "Ann", Count = 7 }));

            // Enums are serialised as names, not numbers.
            var json = new Owner { Name = "Ann", Day = DayOfWeek.Monday }.ToJson();
            Assert.Contains("\"Day\":\"Monday\"", json);
            // The three ConventJson forms take a type argument, a Type, or no type at all and
            // return a dynamic object.
            Assert.Equal("Ann", json.ConventJson<Owner>().Name);
            Assert.Equal(DayOfWeek.Monday, ((Owner)json.ConventJson(typeof(Owner))).Day);
            Assert.Equal("Ann", ((dynamic)json.ConventJson()).Name.ToString());

            Assert.Equal("é", "é".ConvertEncoding(Encoding.UTF8, Encoding.Unicode));
            Assert.Equal("中文", "中文".ToBase64().FromBase64());
            // The suffix is added only when the text is cut: six letters cut to three get it, and
            // two letters stay as they are.
            Assert.Equal("abc...", "abcdef".Left(3, "..."));
            Assert.Equal("ab", "ab".Left(3, "..."));
            Assert.Equal("ef", "abcdef".Right(2));
            Assert.True("a".HasValue());
            Assert.False(" ".HasValue());
            // Empty pieces between separators are skipped, and a comma is the default separator.
            Assert.Equal(new[] { 1, 2, 3 }, "1,2,,3".Split<int>());
            Assert.Equal(new[] { 1, 2 }, "1;2".Split<int>(new[] { ';' }));
            // For this four-character input, the expected output keeps the first character and the
            // last two and puts * in place of the second.
            Assert.Equal("1*34", "1234".Encrypted());
        }

        [Fact]
        public void CollectionsJoinSplitAndDecode()
        {
            // The null in the middle is skipped by Join, giving a;b.
            var owners = new[] { new Owner { Name = "a" }, null, new Owner { Name = "b" } };
            Assert.Equal("a;b", owners.Join("Name", ";"));
            Assert.Equal("a,b", owners.Join(x => x.Name));
            Assert.Equal("1,2", new object[] { 1, 2 }.Join());
            // A property name the element lacks makes Join throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new object[] { new Owner() }.Join("Missing"));

            var table = new DataTable();
            table.Columns.Add("Name");
            table.Rows.Add("x");
            table.Rows.Add("y");
            // Join also reads a named column from a DataRow collection.
            Assert.Equal("x,y", table.Rows.Join("Name"));

            // Five items in batches of two give 2, 2 and 1, and a batch size of 0 throws.
            var batches = Enumerable.Range(1, 5).Split(2);
            Assert.Equal(new[] { 2, 2, 1 }, batches.Select(x => x.Count()));
            Assert.Throws<InvalidOperationException>(() => Enumerable.Range(1, 5).Split(0));

            var lazy = new List<int[]>();
            // The callback overload hands each batch to the action, and enumerating the batch
            // inside the callback yields the same groups.
            Enumerable.Range(1, 5).Split(2, batch =>
            {
                var items = new List<int>();
                foreach (var item in batch) items.Add(item);
                lazy.Add(items.ToArray());
            });
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, lazy);
            var counts = new List<int>();
            Enumerable.Range(1, 4).Split(2, batch => counts.Add(batch.Count()));
            // An empty source never calls the action, so counts holds only the two batches of the
            // four-item source.
            new int[0].Split(2, batch => counts.Add(batch.Count()));
            Assert.Equal(new[] { 2, 2 }, counts);
            Assert.Throws<ArgumentNullException>(() => Enumerable.Range(1, 5).Split(2, null));

            var list = new List<int> { 1 };
            list.AddRange(new[] { 2, 3 });
            Assert.Equal(3, list.Count);

            var messages = new Dictionary<int, string> { { 1, "one" }, { 2, "two" } };
            // A key that is found returns its value; the missing key 9 gives two here unless a
            // default is passed.
            Assert.Equal("one", 1.Decode(messages));
            Assert.Equal("two", 9.Decode(messages));
            Assert.Equal("none", 9.Decode(messages, "none"));
            // The number picks a value by zero-based position: 1 gives b, and the out-of-range 7
            // or a null gives the last value, c.
            Assert.Equal("b", 1.Decode("a", "b", "c"));
            Assert.Equal("c", 7.Decode("a", "b", "c"));
            Assert.Equal("c", ((int?)null).Decode("a", "b", "c"));
            Assert.Equal("two", ((int?)null).Decode(messages));
            Assert.Equal("other", ((int?)7).Decode(messages, "other"));
        }

        [Fact]
        public void CoreExtensionsCompareCountAndCombine()
        {
            // True when the value is among the arguments; a null argument array gives false rather
            // than throwing.
            Assert.True(3.Exists(1, 2, 3));
            Assert.False(3.Exists(null));

            var counts = new Dictionary<string, int>();
            // On an int dictionary, TryAdd adds to an existing key's value, so 2 and then 3 leave
            // 5.
            counts.TryAdd("a", 2);
            counts.TryAdd("a", 3);
            Assert.Equal(5, counts["a"]);

            var settings = new Dictionary<string, string> { { "n", "5" }, { "zero", "0" }, { "text", "x" }, { "big", "11" } };
            // The arguments are the key, a default, whether 0 is allowed, and a maximum. A missing
            // key gives the default 1, and 0 passes only when allowed. Text, a disallowed 0, and
            // 11 over the maximum of 10 each throw with the messages asserted.
            Assert.Equal(5, settings.TryGetIntValue("n", 1, false, 10));
            Assert.Equal(1, settings.TryGetIntValue("missing", 1, false, 10));
            Assert.Equal(0, settings.TryGetIntValue("zero", 1, true, 10));
            Assert.Equal("Value_must_be_positive_integer", Assert.Throws<ArgumentException>(() => settings.TryGetIntValue("zero", 1, false, 10)).Message);
            Assert.Equal("Value_must_be_non_negative_integer", Assert.Throws<ArgumentException>(() => settings.TryGetIntValue("text", 1, true, 10)).Message);
            Assert.Equal("Value_too_big", Assert.Throws<ArgumentException>(() => settings.TryGetIntValue("big", 1, true, 10)).Message);
            // TryGetValue returns the stored string, or the default when the key is missing.
            Assert.Equal("5", settings.TryGetValue("n", "d"));
            Assert.Equal("d", settings.TryGetValue("none", "d"));

            var owners = new[] { new Owner { Name = "a", Count = 1 }, new Owner { Name = "b", Count = 2 } }.AsQueryable();
            // The null entry is skipped, and both remaining filters apply, which leaves only b.
            var wheres = new List<Expression<Func<Owner, bool>>> { x => x.Count > 0, null, x => x.Name == "b" };
            Assert.Equal("b", owners.Combine(wheres).Single().Name);
            // The steps are applied in turn: order by Count descending, then take one, which
            // leaves b with Count 2.
            var steps = new List<Expression<Func<IQueryable<Owner>, IQueryable<Owner>>>> { q => q.OrderByDescending(x => x.Count), q => q.Take(1) };
            Assert.Equal("b", owners.Combine(steps).Single().Name);

            // Contrains checks whether a flag's bit is set in the combined value.
            Assert.True((Color.Red | Color.Blue).Contrains(Color.Blue));
            Assert.False(Color.Red.Contrains(Color.Green));
            // EqualsValue compares enums and integers by numeric value in either order, including
            // a nullable int; two different members are not equal.
            Assert.True(Color.Green.EqualsValue(2));
            Assert.True(4.EqualsValue(Color.Blue));
            Assert.True(((int?)1).EqualsValue(Color.Red));
            Assert.False(Color.Green.EqualsValue(Color.Red));

            var target = new Tagged { Name = "old" };
            // The map sends the source's Name into the target's Code. The target's own Name stays
            // old, so a mapped property is not also copied under its own name.
            target.Inject(new Owner { Name = "new", Count = 3 }, new Dictionary<string, string> { { "Name", "Code" } });
            Assert.Equal("old", target.Name);
            Assert.Equal("new", target.Code);

            // The expected form is the full type name and the assembly name joined by a comma,
            // with no version and no space.
            Assert.Equal("System.Tests.Owner,001_System.Tests", typeof(Owner).GetAssemblyQualifiedShortName());
        }

        [Fact]
        public void ObjectExtensionsConvertValues()
        {
            // 1000 is taken as milliseconds after the UTC instant written in the expectation, so
            // it lands one second later, then converted to local time.
            Assert.Equal(new DateTime(1912, 1, 1, 0, 0, 1, DateTimeKind.Utc).ToLocalTime(), 1000L.ToLocalTime());
            var tagged = new Tagged { Name = "", Code = "c" };
            // EmptyToNull sets empty string properties to null and leaves non-empty ones alone.
            tagged.EmptyToNull();
            Assert.Null(tagged.Name);
            Assert.Equal("c", tagged.Code);
            // Between includes both bounds: 5 lies in 1..5, and 6 does not.
            Assert.True(5.Between(1, 5));
            Assert.False(6.Between(1, 5));
            Assert.Equal(42, "42".ToNullable<int>());
            // DBNull converts to null instead of a value.
            Assert.Null(DBNull.Value.ToNullable<int>());
        }

        [Fact]
        public void AttributesAreReadFromEnumValuesAndMembers()
        {
            Assert.Equal("red one", AttributeHelper.GetAttribute<DescriptionAttribute>(Color.Red).Description);
            Assert.Null(AttributeHelper.GetAttribute<DescriptionAttribute>(Color.Green));
            // (Color)3 is Red | Green, which is not a single defined member, and the lookup is
            // expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => AttributeHelper.GetAttribute<DescriptionAttribute>((Color)3));
            Assert.Single(AttributeHelper.GetAttributes<DescriptionAttribute>(Color.Red));

            var name = typeof(Tagged).GetProperty("Name");
            Assert.Equal("target", AttributeHelper.GetAttribute<MapAttribute>(name).Target);
            Assert.Single(AttributeHelper.GetAttributes<MapAttribute>(name));
            // With several attribute types, the member must carry every one of them.
            Assert.True(AttributeHelper.HasAttribute(name, typeof(MapAttribute), typeof(DescriptionAttribute)));
            Assert.False(AttributeHelper.HasAttribute(typeof(Tagged).GetProperty("Code"), typeof(MapAttribute)));
            // Given an instance, the check looks at the attributes on its class.
            Assert.True(AttributeHelper.HasAttribute(new Tagged(), typeof(SerializableAttribute)));
            Assert.True(AttributeHelper.HasAttribute<Tagged>(x => x.Name, typeof(MapAttribute)));
            // An empty list of attribute types is satisfied by any member, here a method call.
            Assert.True(AttributeHelper.HasAttribute<Tagged>(x => x.ToString(), new Type[0]));
            Assert.False(AttributeHelper.HasAttribute<Owner>(x => x.Count, typeof(MapAttribute)));
            // Every listed type must be among the attributes, so a Map on its own, with no
            // Description, fails.
            Assert.False(AttributeHelper.CompareAttributies(new[] { typeof(MapAttribute), typeof(DescriptionAttribute) }, new object[] { new MapAttribute(1) }));
            // Expected to find no types for MapAttribute.
            Assert.Empty(AttributeHelper.FindAssignTypes(typeof(MapAttribute)));
        }

        [Fact]
        public void PropertiesAreReadAndWrittenThroughTheDefaultDescriptor()
        {
            var tagged = new Tagged { Name = "a" };
            // The default descriptor lists public instance properties in Tagged's declaration
            // order, including the get-only Fixed and the never-set Blank.
            Assert.Equal(new[] { "Name", "Code", "Fixed", "Blank" }, PropertyHelper.GetProperties(tagged).Select(x => x.Name));

            var property = PropertyHelper.GetProperty(tagged, "Name");
            Assert.Equal(typeof(string), property.PropertyType);
            Assert.Equal("a", property.GetValue());
            property.SetValue("b");
            Assert.Equal("b", tagged.Name);

            // Fixed has no setter, so SetValue does nothing and raises no exception.
            PropertyHelper.GetProperty(tagged, "Fixed").SetValue("changed");
            Assert.Equal("fixed", tagged.Fixed);
            // An unknown name gives null, and a null instance is expected to throw
            // ArgumentNullException.
            Assert.Null(PropertyHelper.GetProperty(tagged, "Missing"));
            Assert.Throws<ArgumentNullException>(() => PropertyHelper.GetProperties(null));
        }

        [Fact]
        public void QueriesAreOrderedAndPagedByName()
        {
            // The parents' names run opposite to the owners' names, so sorting by the path gives a
            // different order from sorting by Name.
            var owners = new[]
            {
                new Owner { Name = "b", Count = 1, Parent = new Owner { Name = "z" } },
                new Owner { Name = "a", Count = 2, Parent = new Owner { Name = "y" } },
                new Owner { Name = "c", Count = 1, Parent = new Owner { Name = "x" } }
            }.AsQueryable();

            // Sorting by the path Parent.Name orders x, y, z, which belong to c, a and b.
            Assert.Equal("cab", string.Concat(owners.OrderBy("Parent.Name").Select(x => x.Name)));
            // Count descending puts a (2) first, and the tie between b and c (1) is broken by Name
            // ascending, giving abc. The next line reverses both sorts, giving cba.
            Assert.Equal("abc", string.Concat(owners.OrderByDescending("Count").ThenBy("Name").Select(x => x.Name)));
            Assert.Equal("cba", string.Concat(owners.OrderBy("Count").ThenByDescending("Name").Select(x => x.Name)));

            var option = new QueryOption<Owner>();
            // Sets the ordering expression and its direction together.
            option.OrderBy(x => x.Count, OrderDirections.Descending);
            Assert.Equal(OrderDirections.Descending, option.OrderDirection);
            var byCount = owners.OrderByDescending(option.OrderbyExpression);
            // byCount puts a first and breaks the Count 1 tie by Name, so the first two are a and
            // b. The next line puts Count 1 first with Name descending, so c comes before b.
            Assert.Equal("ab", string.Concat(byCount.ThenBy(MemberOf<Owner, string>(x => x.Name)).Take(2).Select(x => x.Name)));
            Assert.Equal("cb", string.Concat(owners.OrderBy(MemberOf<Owner, int>(x => x.Count)).ThenByDescending(MemberOf<Owner, string>(x => x.Name)).Take(2).Select(x => x.Name)));
            // A lambda whose body is not a plain member access is expected to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => option.OrderBy(x => x.Count + 1));

            // The string overload stores the property path as given.
            option.OrderBy<string>("Parent.Name", OrderDirections.Ascending);
            Assert.Equal("Parent.Name", option.OrderbyProperty);
            option.OfType<Owner>();
            Assert.Equal(typeof(Owner), option.LimitType);
            option.Includes.Add(x => x.Parent);
            // Only what Includes holds counts as included, and asking about Count is expected to
            // throw ArgumentException rather than return false.
            Assert.True(option.HasInclude(x => x.Parent));
            Assert.False(option.HasInclude(x => x.Name));
            Assert.Throws<ArgumentException>(() => option.HasInclude(x => x.Count));

            // Page index 2 with size 2 skips the first two of 1..5 and yields 3 and 4, so pages
            // count from 1; index 0 also yields the first page.
            var page = Enumerable.Range(1, 5).AsQueryable().ToPagedList(2, 2);
            Assert.Equal(new[] { 3, 4 }, page);
            IPagedListOf(page, 2, 2, 5);
            Assert.Equal(new[] { 1, 2 }, Enumerable.Range(1, 5).AsQueryable().ToPagedList(0, 2));
        }

        [Fact]
        public void ConfigurationCollectionsHoldTheSection()
        {
            // Opens the test assembly's own config file by path and reads the section from it
            // through OpenMappedExeConfiguration.
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var section = IocSection.GetSection(ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None));
            Assert.Equal("System.WindsorIocProvider, System.Plus", section.Provider);
            // The config registers two types, the second being Greeter, and Contains finds an
            // element by its type name.
            Assert.Equal(2, section.Types.Count);
            Assert.Equal("System.Tests.Greeter, 001_System.Tests", section.Types[1].Type);
            Assert.True(section.Types.Contains("System.Tests.Greeter, 001_System.Tests"));
            Assert.Throws<ArgumentNullException>(() => IocSection.GetSection(null));

            // A collection built in code and keyed by the Type string: B is found by name and by
            // position, and removing A and then the item at 0 empties it.
            var types = new TypeElementCollection();
            var first = new TypeElement { Type = "A" };
            types.Add(first);
            types.Add(new TypeElement { Type = "B", BaseType = "I" });
            Assert.Equal("I", types["B"].BaseType);
            Assert.Same(first, types[0]);
            Assert.Equal(1, types.IndexOf(types["B"]));
            types.Remove(first);
            Assert.False(types.Contains("A"));
            types.RemoveAt(0);
            Assert.Equal(0, types.Count);
            types.Add(first);
            types.Clear();
            Assert.Equal(0, types.Count);
        }

        /// <summary>
        /// Casts the lambda body to MemberExpression for the ordering overloads that take one; a
        /// body that is not a member access makes the cast throw InvalidCastException.
        /// </summary>
        private static MemberExpression MemberOf<T, TResult>(Expression<Func<T, TResult>> expression)
        {
            return (MemberExpression)expression.Body;
        }

        /// <summary>
        /// Puts the three paging numbers in one array so that a mismatch shows all of them in a
        /// single assertion.
        /// </summary>
        private static void IPagedListOf(Collections.IPagedList page, int index, int size, int total)
        {
            Assert.Equal(new[] { index, size, total }, new[] { page.CurrentPageIndex, page.PageSize, page.TotalItemCount });
        }
    }
}
