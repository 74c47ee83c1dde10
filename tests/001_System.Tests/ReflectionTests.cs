/*
 * Exercises Reflectior, the name-based reflection helper. It covers value conversion through its
 * converters and calling methods or reading and writing properties and fields by name or dotted
 * path. It also covers choosing method overloads by parameter count or by types, with generic
 * arguments closed in, and scanning loaded assemblies for types derived from a base type or an
 * open generic. Plus.EnumConverter is also called on its own to show what it gives for a null
 * value.
 */
using System.Linq;
using System.Reflection;
using Xunit;

namespace System.Tests
{
    public class ReflectionTests
    {
        [Fact]
        public void ConvertValueGoesThroughTheConvertersAndGivesTheDefaultForBlankText()
        {
            Assert.True(Reflectior.ConvertValue<bool>("1"));
            Assert.False(Reflectior.ConvertValue<bool>("no"));
            Assert.Equal(DayOfWeek.Friday, Reflectior.ConvertValue<DayOfWeek>("Friday"));
            Assert.Equal(5, Reflectior.ConvertValue<int?>("5"));
            // A DateTime converted to string comes out in the yyyy-MM-dd HH:mm:ss layout, not in a
            // culture-dependent format.
            Assert.Equal("2020-01-02 15:05:09", Reflectior.ConvertValue<string>(new DateTime(2020, 1, 2, 15, 5, 9)));
            Assert.Equal(12, Reflectior.ConvertValue(typeof(int), "12"));
            // Blank or whitespace text gives the target type's default: 0 for int, and null for
            // int? and for string.
            Assert.Equal(0, Reflectior.ConvertValue<int>(" "));
            Assert.Null(Reflectior.ConvertValue<int?>(""));
            Assert.Null(Reflectior.ConvertValue<string>(" "));

            object empty = null;
            // Given a null value, the enum converter reports success and replaces the value with
            // the enum's zero member, which is Sunday for DayOfWeek.
            Assert.True(new Plus.EnumConverter().Convert(typeof(DayOfWeek), ref empty));
            Assert.Equal(DayOfWeek.Sunday, empty);
        }

        [Fact]
        public void MembersAreReachedByName()
        {
            var owner = new Owner { Name = "child", Parent = new Owner { Name = "parent" } };

            // Invoke finds the method by name on the instance's type and returns its result as
            // object; the generic overload casts it to the requested type.
            Assert.Equal(5, Reflectior.Invoke(owner, "Add", 2, 3));
            Assert.Equal("abab", Reflectior.Invoke<string>(owner, "Echo", "ab", 2));
            // An unknown method name raises InvalidOperationException rather than returning null.
            Assert.Throws<InvalidOperationException>(() => Reflectior.Invoke(owner, "Missing", 1));
            Assert.Equal("x", Reflectior.Invoke(typeof(Owner).GetMethod("Echo", new[] { typeof(string) }), new object[] { "x" }));
            // A lone null must be wrapped in an object array; written bare, C# would pass it as
            // the params array itself instead of as one argument.
            Assert.Equal(false, Reflectior.Invoke(owner, "Equals", new object[] { null }));

            // A dotted path reads one property per segment, Parent then Name; with true as the
            // last argument the lookup ignores case, so "parent.name" resolves too.
            Assert.Equal("parent", Reflectior.GetProperty(owner, "Parent.Name"));
            Assert.Equal("parent", Reflectior.GetProperty<string>(owner, "parent.name", true));
            // Given a Type instead of an instance, a static property is read, and the path can go
            // on into its value: Kind.Length is 5 for "owner".
            Assert.Equal("owner", Reflectior.GetProperty(typeof(Owner), "Kind"));
            Assert.Equal("owner", Reflectior.GetProperty<string>(typeof(Owner), "Kind"));
            Assert.Equal(5, Reflectior.GetProperty(typeof(Owner), "Kind.Length"));

            // The property receives text, yet ends up holding int 42 and DayOfWeek.Monday, so the
            // value is converted to the property's type before it is assigned.
            Reflectior.SetProperty(owner, "Count", "42", true);
            Reflectior.SetProperty(owner, "Day", "Monday", true);
            Assert.Equal(42, owner.Count);
            Assert.Equal(DayOfWeek.Monday, owner.Day);

            // Fields are set and read by name; the generic GetField casts the result to string.
            Reflectior.SetField(owner, "secret", "changed");
            Assert.Equal("changed", Reflectior.GetField(owner, "secret"));
            Assert.Equal("changed", Reflectior.GetField<string>(owner, "secret"));

            // GetPropertyName is tried with an int and with a string property, and returns the
            // member name in both cases.
            Assert.Equal("Count", Reflectior.GetPropertyName<Owner>(x => x.Count));
            Assert.Equal("Name", Reflectior.GetPropertyName<Owner>(x => x.Name));
        }

        [Fact]
        public void IgnoreCaseFindsFieldsAndStaticProperties()
        {
            // With ignore-case set, "SECRET" finds the field that holds "field" on a new Owner.
            Assert.Equal("field", Reflectior.GetField(new Owner(), "SECRET", true));
            Assert.Equal("owner", Reflectior.GetProperty<string>(typeof(Owner), "kind", true));
        }

        [Fact]
        public void GetMethodPicksTheOverloadByLengthOrByTypes()
        {
            // Given a count, GetMethod picks the Echo overload with that many parameters.
            Assert.Equal(2, Reflectior.GetMethod(typeof(Owner), "Echo", 2).GetParameters().Length);
            Assert.Single(Reflectior.GetMethod(typeof(Owner), "Echo", 1).GetParameters());

            // Generic arguments int and string plus parameter types IEnumerable and Delegate
            // select a Select overload and close it. The result is directly invocable, and a
            // Func<int, string> argument works, so the chosen overload is the one whose selector
            // takes only the element.
            var select = Reflectior.GetMethod(typeof(Enumerable), "Select",
                new[] { typeof(int), typeof(string) }, new[] { typeof(Collections.IEnumerable), typeof(Delegate) });
            Assert.False(select.ContainsGenericParameters);
            var result = (Collections.Generic.IEnumerable<string>)select.Invoke(null,
                new object[] { new[] { 1, 2 }, new Func<int, string>(x => "n" + x) });
            Assert.Equal(new[] { "n1", "n2" }, result);

            // An empty generic-argument array with parameter types string and int selects the
            // two-parameter Echo.
            var echo = Reflectior.GetMethod(typeof(Owner), "Echo", new Type[0], new[] { typeof(string), typeof(int) });
            Assert.Equal(2, echo.GetParameters().Length);

            // Cast is closed over int, which turns the object array {1, 2} into a sequence of
            // ints.
            var cast = Reflectior.GetMethod(typeof(Enumerable), "Cast", new[] { typeof(int) }, new[] { typeof(Collections.IEnumerable) });
            Assert.Equal(new[] { 1, 2 }, (Collections.Generic.IEnumerable<int>)cast.Invoke(null, new object[] { new object[] { 1, 2 } }));

            // Owner has no WriteLine overload, so the match falls to WriteLine(object): parameters
            // are matched by assignability. With null parameter types, only the two generic
            // arguments decide the choice for Create.
            var writeLine = Reflectior.GetMethod(typeof(Console), "WriteLine", null, new[] { typeof(Owner) });
            Assert.Equal(typeof(object), writeLine.GetParameters().Single().ParameterType);
            var create = Reflectior.GetMethod(typeof(Tuple), "Create", new[] { typeof(int), typeof(string) }, null);
            Assert.Equal(Tuple.Create(1, "a"), create.Invoke(null, new object[] { 1, "a" }));
        }

        [Fact]
        public void DerivedTypesAreFoundInTheLoadedAssemblies()
        {
            // The loaded assemblies include at least this test assembly and the one that defines
            // Reflectior.
            var assemblies = Reflectior.GetAssemblies().ToList();
            Assert.Contains(typeof(ReflectionTests).Assembly, assemblies);
            Assert.Contains(typeof(Reflectior).Assembly, assemblies);

            Func<Assembly, bool> tests = x => x == typeof(ReflectionTests).Assembly;
            // The library assembly holds no IShape implementation, so the scan there is empty.
            Assert.Empty(Reflectior.FindDerivedTypes(typeof(Reflectior).Assembly, typeof(IShape)));
            Assert.Equal(new[] { typeof(Square) }, Reflectior.FindDerivedTypes(typeof(IShape), filter: tests));
            // An open generic base matches classes derived from a closed form of it; the expected
            // array also fixes the order, OwnerRepository first.
            Assert.Equal(new[] { typeof(OwnerRepository), typeof(CachedOwnerRepository) }, Reflectior.FindDerivedTypes(typeof(Repository<>), filter: tests));
            Assert.Contains(typeof(Greeter), Reflectior.FindDerivedTypes(typeof(ReflectionTests).Assembly, typeof(IGreeter)));
            // HiddenShape is not public, and the filtered scan above returns only Square; it
            // appears here only because the third argument is true.
            Assert.Contains(typeof(HiddenShape), Reflectior.FindDerivedTypes(typeof(ReflectionTests).Assembly, typeof(IShape), true));
        }
    }
}
