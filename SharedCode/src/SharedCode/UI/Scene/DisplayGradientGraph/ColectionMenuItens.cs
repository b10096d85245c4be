namespace SharedCode.UI.Scene.DisplayGradientGraph
{
    /// <summary>
    /// Codes of the gradient graph's more-menu entries, stored in ImageMenuItem.Code.
    /// </summary>
    public enum ColectionMenuItens
    {
        EDIT_GRADIENT,
        EXPORT_DATA,
        DELETE_GRADIENT
    }
}
