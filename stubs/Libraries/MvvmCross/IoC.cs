// Stands in for MvvmCross.IoC: a container with singletons, types and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.IoC
{
    /// <summary>Registers and resolves the app's services.</summary>
    public interface IMvxIoCProvider
    {
        void RegisterSingleton<T>(T instance);
        void RegisterSingleton<T>(Func<T> factory);
        TInterface ConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface;
        T Resolve<T>();
        object IoCConstruct(Type type);
    }

    /// <summary>The container: factories by type; unregistered concrete classes are built through their largest public constructor.</summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public static IMvxIoCProvider Initialize()
        {
            return Mvx.IoCProvider = new MvxIoCProvider();
        }

        public void RegisterSingleton<T>(T instance) => Register(typeof(T), () => instance);

        public void RegisterSingleton<T>(Func<T> factory)
        {
            var lazy = new Lazy<T>(factory);
            Register(typeof(T), () => lazy.Value);
        }

        public TInterface ConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface
        {
            var instance = (TType)IoCConstruct(typeof(TType));
            RegisterSingleton<TInterface>(instance);
            return instance;
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface
            => RegisterSingleton<TInterface>(() => (TType)IoCConstruct(typeof(TType)));

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> factory;
            lock (_factories) _factories.TryGetValue(type, out factory);
            if (factory != null) return factory();
            // An unresolvable type throws InvalidOperationException here, whereas MvvmCross throws
            // its own MvxIoCResolveException.
            if (!IsConstructible(type)) throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
            return IoCConstruct(type);
        }

        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        private void Register(Type type, Func<object> factory)
        {
            lock (_factories) _factories[type] = factory;
        }

        private static bool IsConstructible(Type type) => type.IsClass && !type.IsAbstract && type.GetConstructors().Length > 0;
    }
}
