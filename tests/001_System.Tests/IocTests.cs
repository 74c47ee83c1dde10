/*
 * Declares small shape types and a cache provider that forwards to SampleCacheProvider. It then
 * tests that the Ioc container, as configured, resolves the greeter and the cache provider. It
 * also checks that runtime registration maps an interface to a class that is constructed anew on
 * each New call.
 */
using System.Provider.Caching;
using Xunit;

namespace System.Tests
{
    public interface IShape { }

    public interface IPolygon { }

    public class Square : IShape, IPolygon { }

    class HiddenShape : IShape { }

    /// <summary>
    /// Passes each call straight to a private SampleCacheProvider, so an assertion on
    /// Cacher.Provider can tell from this type alone which provider the configuration selected.
    /// </summary>
    public class MemoryCacheProvider : ICacheProvider
    {
        private readonly SampleCacheProvider inner = new SampleCacheProvider();
        public object GetCache(string cacheId) { return inner.GetCache(cacheId); }
        public T GetCache<T>(string cacheId) { return inner.GetCache<T>(cacheId); }
        public void SetCache(string cacheId, object value, int expireSecounds = 60) { inner.SetCache(cacheId, value, expireSecounds); }
        public void SetCache(string cacheId, object value, DateTime expire) { inner.SetCache(cacheId, value, expire); }
        public void Remove(string cacheId) { inner.Remove(cacheId); }
        public void RemoveAll() { inner.RemoveAll(); }
    }

    public class IocTests
    {
        [Fact]
        public void TypesOfTheConfigSectionAreRegisteredUnderTheirBaseType()
        {
            Assert.IsType<WindsorIocProvider>(Ioc.Provider);
            Assert.True(Ioc.Exist<IGreeter>());
            Assert.Equal("hello world", Ioc.New<IGreeter>().Greet());
            // The extra string reaches the Greeter constructor, and the greeting uses it as the
            // name, giving "hello ioc".
            Assert.Equal("hello ioc", ((IGreeter)Ioc.New(typeof(IGreeter), "ioc")).Greet());
            Assert.Equal("hello reflectior", Reflectior.GetInstance<IGreeter>("reflectior").Greet());
            Assert.IsType<MemoryCacheProvider>(Cacher.Provider);
        }

        [Fact]
        public void RegisterGivesANewObjectAtEachNew()
        {
            // Expects IShape to be unregistered at the start; Ioc is static, so another test in
            // the same process that registered IShape would make this check fail.
            Assert.False(Ioc.Exist(typeof(IShape)));
            Ioc.Register(typeof(IShape), typeof(Square));
            Assert.True(Ioc.Exist(typeof(IShape)));
            Assert.NotSame(Ioc.New<IShape>(), Ioc.New<IShape>());
            // Square is registered again under a second interface, and New for that interface also
            // yields a Square.
            Ioc.Register(typeof(IPolygon), typeof(Square));
            Assert.IsType<Square>(Ioc.New<IPolygon>());
        }
    }
}
