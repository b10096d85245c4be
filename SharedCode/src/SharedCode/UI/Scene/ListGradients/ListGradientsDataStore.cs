using SharedCode.UI.Models;

namespace SharedCode.UI.Scene.ListGradients
{
    /// <summary>
    /// Input of the gradient list: why it was opened. The side menu opens it as a plain list.
    /// </summary>
    public interface ListGradientsDataStore
    {
        OpenType OpenFor { get; set; }
    }
}
