namespace Core.UI.Scene.About
{
    /// <summary>
    /// The About screen hands no data to the scenes it opens.
    /// </summary>
    public interface AboutPageDataStore
    {
    }
}
