using Xamarin.Forms;

namespace Core.Utility.Custom
{
    /// <summary>
    /// Multi-line text input that grows with its text.
    /// </summary>
    public class CustomEditor : Editor
    {
        public CustomEditor()
        {
            AutoSize = EditorAutoSizeOption.TextChanges;
        }
    }
}
