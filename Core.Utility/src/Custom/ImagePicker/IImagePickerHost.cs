namespace Core.Utility.Custom.ImagePicker
{
    /// <summary>
    /// Binding context of an ImagePickerView: says whether the user may change the image.
    /// </summary>
    public interface IImagePickerHost
    {
        bool IsImageEditable { get; }
    }
}
