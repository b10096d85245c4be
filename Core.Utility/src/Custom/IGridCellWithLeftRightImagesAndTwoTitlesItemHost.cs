namespace Core.Utility.Custom
{
    /// <summary>
    /// Binding context of a list whose rows are GridCellWithLeftRightImagesAndTwoTitles; told when
    /// the image at the right of a row is tapped, with the row's item.
    /// </summary>
    public interface IGridCellWithLeftRightImagesAndTwoTitlesItemHost
    {
        void OnRightImageTapped(object tappedObject);
    }
}
