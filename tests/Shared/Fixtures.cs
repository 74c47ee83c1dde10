/*
 * Types that both parts' tests create, register and reflect on; compiled into each test project.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Tests
{
    /// <summary>
    /// ProviderType.Create resolves this interface in the extension tests, which expect a Greeter
    /// back.
    /// </summary>
    public interface IGreeter
    {
        string Greet();
    }

    public class Greeter : IGreeter
    {
        private readonly string name;

        /// <summary>
        /// The parameterless constructor delegates to the named one, so Greet returns hello world.
        /// </summary>
        public Greeter() : this("world") { }

        public Greeter(string name) { this.name = name; }

        public string Greet() { return "hello " + name; }
    }

    /// <summary>
    /// Gives reflection tests a static property, a private field and method, a self-referencing
    /// Parent for dotted paths and includes, an enum property, and an Echo overload pair told apart
    /// by argument count.
    /// </summary>
    public class Owner
    {
        public static string Kind { get { return "owner"; } }

        private string secret = "field";

        public Owner Parent { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }

        public DayOfWeek Day { get; set; }

        private int Add(int a, int b) { return a + b; }

        public string Echo(string text) { return text; }

        public string Echo(string text, int times) { return string.Concat(Enumerable.Repeat(text, times)); }
    }

    /// <summary>
    /// Forms a three-level inheritance chain over a closed generic base.
    /// </summary>
    public class Repository<T> { }

    public class OwnerRepository : Repository<Owner> { }

    public class CachedOwnerRepository : OwnerRepository { }
}
