// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and Display (Unity engine), written from this project's callers.
using System;
namespace UnityEngine
{
    /// <summary>There is no Java VM here, as on any non-Android player: making a Java object fails.</summary>
    public partial class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw NoJava(className); }
        protected AndroidJavaObject() { }
        protected static Exception NoJava(string what) => new PlatformNotSupportedException("AndroidJavaObject " + what + ": no Java VM on this platform");
        public T Get<T>(string fieldName) => throw NoJava(fieldName);
        public T GetStatic<T>(string fieldName) => throw NoJava(fieldName);
        public T Call<T>(string methodName, params object[] args) => throw NoJava(methodName);
        public void Call(string methodName, params object[] args) => throw NoJava(methodName);
        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NoJava(className); }
    }

    /// <summary>The one display: the stand-in screen.</summary>
    public partial class Display
    {
        public static Display main { get; } = new Display();
        public int systemHeight => Screen.height;
    }
}
