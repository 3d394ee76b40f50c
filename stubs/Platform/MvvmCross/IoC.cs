// Stand-in for MvvmCross' IoC (7.x API): a container with constructor injection, singletons and
// lazy singletons, reached through Mvx.IoCProvider, Mvx.TryResolve and MvxSingleton<IMvxIoCProvider>.Instance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
    }

    public class MvxIoCContainer : MvvmCross.Base.MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        readonly object _lock = new object();

        public MvxIoCContainer() { }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _factories.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
                throw new InvalidOperationException($"Failed to resolve type {type.FullName}");
            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = value as T;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> factory;
            lock (_lock)
                _factories.TryGetValue(type, out factory);
            resolved = factory?.Invoke();
            return resolved != null;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>Builds the type through its constructor with the most parameters that can all be resolved.</summary>
        public object IoCConstruct(Type type)
        {
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                var ok = true;
                for (int i = 0; i < parameters.Length && ok; i++)
                {
                    if (TryResolve(parameters[i].ParameterType, out var argument))
                        arguments[i] = argument;
                    else if (parameters[i].HasDefaultValue)
                        arguments[i] = parameters[i].DefaultValue;
                    else
                        ok = false;
                }
                if (ok)
                {
                    try
                    {
                        return constructor.Invoke(arguments);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
            throw new InvalidOperationException($"No constructor of {type.FullName} can be satisfied");
        }

        void Set(Type type, Func<object> factory)
        {
            lock (_lock)
                _factories[type] = factory;
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => Set(typeof(TInterface), constructor);

        public void RegisterType(Type tFrom, Type tTo) => Set(tFrom, () => IoCConstruct(tTo));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class => Set(typeof(TInterface), () => theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class => LazyConstructAndRegisterSingleton(theConstructor);

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface =>
            LazyConstructAndRegisterSingleton<TInterface>(() => (TInterface)IoCConstruct(typeof(TType)));

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            var lazy = new Lazy<TInterface>(theConstructor, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            Set(typeof(TInterface), () => lazy.Value);
        }

        /// <summary>Starts a new, empty container and makes it the current one.</summary>
        public static IMvxIoCProvider Initialize()
        {
            ClearAllSingletons();
            return new MvxIoCContainer();
        }
    }
}

namespace MvvmCross.Base
{
    public abstract class MvxSingleton<TInterface> where TInterface : class
    {
        public static TInterface Instance { get; private set; }

        protected MvxSingleton()
        {
            // Each new container silently replaces Instance, whereas MvvmCross throws when a
            // second singleton of the same type is created while one is still set.
            Instance = this as TInterface;
        }

        /// <summary>
        /// The stub only nulls this TInterface's Instance and disposes nothing, whereas MvvmCross's
        /// ClearAllSingletons disposes and forgets every registered singleton of every type.
        /// </summary>
        public static void ClearAllSingletons() => Instance = null;
    }
}

namespace MvvmCross
{
    using MvvmCross.IoC;

    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider => MvvmCross.Base.MvxSingleton<IMvxIoCProvider>.Instance;

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            resolved = null;
            return IoCProvider != null && IoCProvider.TryResolve(out resolved);
        }

        public static T Resolve<T>() where T : class => IoCProvider.Resolve<T>();
    }
}
