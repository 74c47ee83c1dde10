/*
 * Contract for a dependency-injection provider. It is initialised from an IocSection and an
 * extension callback, and then registers types or instances, creates objects, tests registrations
 * and exposes its container.
 */
using System;
using System.Configuration.Ioc;

namespace System
{
    public interface IIocProvider
    {
        void Initialize(IocSection config, Action<object> extenstion);

        void Register(Type baseType, Type targetType);

        void RegisterInstance(Type baseType, object instance);

        T New<T>(params object[] args);

        object New(Type type, params object[] args);

        bool Exist<T>();

        bool Exist(Type type);

        object Container { get; }
    }
}
