// Stand-in for Xamarin.Forms' Device, DependencyService and Color: the host this app runs on here
// reports itself as an Android phone; actions meant for the main thread are queued to the UI thread.
using System;
using System.Collections.Generic;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string UWP = "UWP";

        /// <summary>
        /// Fixed to Android here; in Xamarin.Forms the running platform supplies it.
        /// </summary>
        public static string RuntimePlatform { get; set; } = Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        public static void BeginInvokeOnMainThread(Action action) => UiThread.Enqueue(action);

        /// <summary>
        /// Both overloads ignore the target element and read a fixed size table, where
        /// Xamarin.Forms asks the platform.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Element targetElement) => Device_NamedSizes.Size(size);

        public static double GetNamedSize(NamedSize size, Type targetElementType) => Device_NamedSizes.Size(size);

        /// <summary>A timer of the running app: it ends with the app, once another has started in its place.</summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var app = Application.Current;
            var timer = new System.Threading.Timer(_ => { });
            // Unlike Xamarin.Forms, the timer also stops once Application.Current is no longer the
            // app that started it.
            timer = new System.Threading.Timer(_ => UiThread.Enqueue(() => { if (app != Application.Current || !callback()) timer.Dispose(); }), null, interval, interval);
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Type> Implementations = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register<T, T>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Instances)
            {
                Implementations[typeof(T)] = typeof(TImpl);
                Instances.Remove(typeof(T));
            }
        }

        public static void RegisterSingleton<T>(T instance) where T : class
        {
            lock (Instances)
            {
                Implementations[typeof(T)] = instance.GetType();
                Instances[typeof(T)] = instance;
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Instances)
            {
                if (!Implementations.TryGetValue(typeof(T), out var type))
                    return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance)
                    return (T)Activator.CreateInstance(type);
                if (!Instances.TryGetValue(typeof(T), out var instance))
                    Instances[typeof(T)] = instance = Activator.CreateInstance(type);
                return (T)instance;
            }
        }
    }
}
