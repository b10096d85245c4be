// Stand-in for Mono.Android's Java.Lang types: the base object of bound Java classes, Class,
// JavaSystem and the Java exceptions the host throws (plain .NET underneath).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Handle is always zero here because no Java peer exists; in Mono.Android it is the JNI
        /// reference to the object's Java peer.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Class : Object
    {
        Class(Type type) { Type = type; }

        internal Type Type { get; }

        public string Name => Type.FullName;

        public static Class FromType(Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            return new Class(type);
        }
    }

    public sealed class JavaSystem : Object
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }
}
