/*
 * Holds two internal version-string constants, with warning 219 suppressed around them.
 */
namespace Core.DAL.SmartRock_Fody
{
#pragma warning disable 219
    internal class ProcessedByFody
    {
        internal const string FodyVersion = "6.1.0.0";
        internal const string Realm = "4.3.0.0";
    }
#pragma warning restore 219
}
