namespace Core.Utility.Exceptions
{
    /// <summary>
    /// Marks the exceptions the app raises for failed cloud requests, so a task result can be
    /// checked with "is IException" before it is used.
    /// </summary>
    public interface IException
    {
        string Message { get; }
    }
}
