// Stand-in for Mono.Android's Java.Interop namespace: JavaCast, which on .NET objects is a plain cast.
namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult>(this Java.Lang.Object instance) where TResult : class
            => (TResult)(object)instance;
    }
}
