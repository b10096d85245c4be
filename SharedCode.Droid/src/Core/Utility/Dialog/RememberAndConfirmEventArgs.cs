namespace Core.Utility.Dialog
{
    /// <summary>
    /// The answer of a remember-and-confirm dialog: Result is true for OK, Remembered tells
    /// whether the user asked to keep the answer.
    /// </summary>
    public class RememberAndConfirmEventArgs : System.EventArgs
    {
        public bool Result { get; set; }

        public bool Remembered { get; set; }
    }
}
