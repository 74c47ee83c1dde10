/*
 * IIocProvider on Castle Windsor. Initialize registers each entry of the section's types under its
 * baseType, or under itself where that is empty, named after its base type and its class so that
 * one class may serve several base types, then hands the container to the extension
 * callback. Registered types give a new object at each New; New passes its arguments to the
 * constructor by their types. The same file serves both parts: one part's TypeElement gives type
 * names, the other's gives Type values.
 */
using System.Configuration.Ioc;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace System
{
    public class WindsorIocProvider : IIocProvider
    {
        private readonly WindsorContainer container = new WindsorContainer();

        public object Container
        {
            get { return container; }
        }

        public void Initialize(IocSection config, Action<object> extenstion)
        {
            foreach (TypeElement element in config.Types)
            {
                var targetType = ToType(element.Type);
                Register(ToType(element.BaseType) ?? targetType, targetType);
            }

            if (extenstion != null)
            {
                extenstion(container);
            }
        }

        public void Register(Type baseType, Type targetType)
        {
            container.Register(Component.For(baseType).ImplementedBy(targetType).Named(baseType.FullName + "|" + targetType.FullName).LifestyleTransient());
        }

        public void RegisterInstance(Type baseType, object instance)
        {
            container.Register(Component.For(baseType).Instance(instance).Named(baseType.FullName + "|" + instance.GetType().FullName));
        }

        public T New<T>(params object[] args)
        {
            return (T)New(typeof(T), args);
        }

        public object New(Type type, params object[] args)
        {
            return container.Resolve(type, new Arguments().AddTyped(args ?? new object[0]));
        }

        public bool Exist<T>()
        {
            return Exist(typeof(T));
        }

        public bool Exist(Type type)
        {
            return container.Kernel.HasComponent(type);
        }

        private static Type ToType(object value)
        {
            var name = value as string;
            if (name != null)
            {
                return string.IsNullOrWhiteSpace(name) ? null : Type.GetType(name, true);
            }
            return value as Type;
        }
    }
}
