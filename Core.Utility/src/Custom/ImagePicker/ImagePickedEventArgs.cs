namespace Core.Utility.Custom.ImagePicker
{
    /// <summary>
    /// Result of the image picker. ImageBytes is null when nothing was picked; IsToDelete asks to
    /// remove the current image; IsToClear asks to show no image without deleting it.
    /// </summary>
    public class ImagePickedEventArgs : System.EventArgs
    {
        public byte[] ImageBytes { get; set; }

        public bool IsToDelete { get; set; }

        public bool IsToClear { get; set; }
    }
}
