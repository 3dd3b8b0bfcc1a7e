// Stand-in for the Android platform (Mono.Android): Java.Lang, Java.Util, Java.Net, Java.Interop and Android.Runtime,
// the Java bridge types. Java objects are plain .NET objects here; boxed Java values keep their .NET value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        static long s_next;
        internal object Value;
        public Object() { Handle = new IntPtr(Interlocked.Increment(ref s_next)); }
        /// <summary>
        /// The ownership argument is ignored, and a zero handle is replaced by a counter value
        /// instead of a JNI reference.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref s_next)); }
        internal Object(object value) : this() { Value = value; }
        public IntPtr Handle { get; private set; }
        public IntPtr PeerReference => Handle;
        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => Value != null ? Convert.ToString(Value, CultureInfo.InvariantCulture) : GetType().FullName + "@" + GetHashCode().ToString("x");
        public override bool Equals(object obj) => Value != null && obj is Object o ? Equals(Value, o.Value) : base.Equals(obj);
        public override int GetHashCode() => Value != null ? Value.GetHashCode() : base.GetHashCode();
        public static implicit operator Object(string s) => s == null ? null : new String(s);
        public static implicit operator Object(int v) => new Integer(v);
        public static implicit operator Object(long v) => new Long(v);
        public static implicit operator Object(bool v) => new Boolean(v);
        public static implicit operator Object(float v) => new Float(v);
        public static implicit operator Object(double v) => new Double(v);
        public static explicit operator int(Object o) => Convert.ToInt32(o.Value, CultureInfo.InvariantCulture);
        public static explicit operator long(Object o) => Convert.ToInt64(o.Value, CultureInfo.InvariantCulture);
        public static explicit operator float(Object o) => Convert.ToSingle(o.Value, CultureInfo.InvariantCulture);
        public static explicit operator double(Object o) => Convert.ToDouble(o.Value, CultureInfo.InvariantCulture);
        public static explicit operator bool(Object o) => Convert.ToBoolean(o.Value, CultureInfo.InvariantCulture);
        public static explicit operator string(Object o) => o?.ToString();
        internal static Object Wrap(object v) => v == null ? null : v as Object ?? new Object(v);
        internal static object Unwrap(Object o) => o == null ? null : o.Value ?? o;
    }

    public sealed class Class : Object
    {
        internal Class(Type t) { Type = t; }
        public Type Type { get; }
        /// <summary>
        /// Gives the .NET type name, not the Java class name that Mono.Android returns.
        /// </summary>
        public string Name => Type.FullName;
        public string SimpleName => Type.Name;
    }

    public interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string s) : base(s ?? "") { }
        public char CharAt(int index) => ((string)Value)[index];
        public int Length() => ((string)Value).Length;
        public IEnumerator<char> GetEnumerator() => ((string)Value).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Integer : Object { public Integer(int v) : base(v) { } public int IntValue() => (int)Value; }
    public sealed class Long : Object { public Long(long v) : base(v) { } public long LongValue() => (long)Value; }
    public sealed class Float : Object { public Float(float v) : base(v) { } public float FloatValue() => (float)Value; }
    public sealed class Double : Object { public Double(double v) : base(v) { } public double DoubleValue() => (double)Value; }
    public sealed class Boolean : Object { public Boolean(bool v) : base(v) { } public bool BooleanValue() => (bool)Value; }

    public interface IRunnable : Android.Runtime.IJavaObject { void Run(); }
    public sealed class Runnable : Object, IRunnable { readonly Action _a; public Runnable(Action a) { _a = a; } public void Run() => _a?.Invoke(); }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }
    public class Exception : Throwable { public Exception() { } public Exception(string message) : base(message) { } }
    public class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string message) : base(message) { } }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        readonly string _tag;
        Locale(string tag) { _tag = tag; }
        /// <summary>
        /// Taken from the .NET current culture, with en_US for the invariant culture, unlike
        /// Mono.Android, which asks Java for its default locale.
        /// </summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture.Name.Length > 0 ? CultureInfo.CurrentCulture.Name.Replace('-', '_') : "en_US");
        public string Language => _tag.Split('_')[0];
        public override string ToString() => _tag;
    }
}

namespace Java.Net
{
    /// <summary>
    /// Spaces come out as %20, the encoding argument is ignored and null gives an empty string,
    /// unlike Java's URLEncoder, which writes + for a space, uses the named charset and throws on
    /// null.
    /// </summary>
    public sealed class URLEncoder { public static string Encode(string s, string enc) => Uri.EscapeDataString(s ?? ""); }
    public sealed class URLDecoder { public static string Decode(string s, string enc) => Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute { public ExportAttribute() { } public ExportAttribute(string name) { Name = name; } public string Name { get; } }
    public static class JavaObjectExtensions { public static T JavaCast<T>(this Android.Runtime.IJavaObject o) where T : class => o as T; }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; }
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }
    [AttributeUsage(AttributeTargets.All)] public sealed class GeneratedEnumAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { public bool AllMembers { get; set; } public bool Conditional { get; set; } }

    public static class Extensions { public static T JavaCast<T>(this IJavaObject o) where T : class => o as T; }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(System.Exception e) { Exception = e; }
        public System.Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;
        internal static bool Raise(System.Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            try { UnhandledExceptionRaiser?.Invoke(null, args); } catch { }
            return args.Handled;
        }
    }

    public struct JValue
    {
        public JValue(IJavaObject o) { } public JValue(IntPtr p) { } public JValue(bool v) { } public JValue(int v) { }
        public JValue(long v) { } public JValue(float v) { } public JValue(double v) { }
    }

    public static class JNIEnv
    {
        /// <summary>
        /// Every JNIEnv lookup returns a new counter value rather than a JNI reference, and the
        /// calls do nothing: object calls give IntPtr.Zero and int calls give 0, unlike
        /// Mono.Android, which calls into the Java VM.
        /// </summary>
        static long s_next = 0x1000;
        static IntPtr Next() => new IntPtr(Interlocked.Increment(ref s_next));
        public static IntPtr FindClass(string name) => Next();
        public static IntPtr FindClass(Type type) => Next();
        public static IntPtr GetStaticMethodID(IntPtr cls, string name, string sig) => Next();
        public static IntPtr GetMethodID(IntPtr cls, string name, string sig) => Next();
        public static IntPtr GetStaticFieldID(IntPtr cls, string name, string sig) => Next();
        public static void SetStaticField(IntPtr cls, IntPtr field, IntPtr value) { }
        public static void CallStaticVoidMethod(IntPtr cls, IntPtr method, params JValue[] args) { }
        public static IntPtr CallStaticObjectMethod(IntPtr cls, IntPtr method, params JValue[] args) => IntPtr.Zero;
        public static void CallVoidMethod(IntPtr obj, IntPtr method, params JValue[] args) { }
        public static int CallIntMethod(IntPtr obj, IntPtr method, params JValue[] args) => 0;
        public static IntPtr NewGlobalRef(IntPtr p) => p;
        public static void DeleteGlobalRef(IntPtr p) { }
    }

    /// <summary>
    /// Handle is always zero and Dispose does nothing, unlike Mono.Android, where these types wrap
    /// Java collections.
    /// </summary>
    public class JavaDictionary<K, V> : Dictionary<K, V>, IJavaObject
    {
        public JavaDictionary() { }
        public JavaDictionary(IDictionary<K, V> d) : base(d) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }
    public class JavaList<T> : List<T>, IJavaObject
    {
        public JavaList() { }
        public JavaList(IEnumerable<T> items) : base(items) { }
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }
}
