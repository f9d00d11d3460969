// Stand-in for Unity's Android bridge (device stand-in, no Java): UnityEngine.AndroidJavaObject,
// AndroidJavaClass, AndroidJavaRunnable. Every AndroidJavaRunnable argument runs at once (as
// runOnUiThread would); an AndroidJavaObject result is a new object, any other result default(T).
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            Run(args);
        }

        public void Call(string methodName, params object[] args) => Run(args);
        public T Call<T>(string methodName, params object[] args) => Result<T>(args);
        public void CallStatic(string methodName, params object[] args) => Run(args);
        public T CallStatic<T>(string methodName, params object[] args) => Result<T>(args);
        public void Set<T>(string fieldName, T val)
        {
        }

        public T GetStatic<T>(string fieldName) => Result<T>(null);
        public void Dispose()
        {
        }

        static void Run(object[] args)
        {
            if (args != null)
                foreach (var a in args)
                    (a as AndroidJavaRunnable)?.Invoke();
        }

        static T Result<T>(object[] args)
        {
            Run(args);
            if (typeof(T) == typeof(AndroidJavaClass))
                return (T)(object)new AndroidJavaClass("");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
