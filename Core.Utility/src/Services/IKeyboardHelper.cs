namespace Core.Utility.Services
{
    public interface IKeyboardHelper
    {
        /// <summary>
        /// Closes the on-screen keyboard if it is open.
        /// </summary>
        void HideKeyboard();
    }
}
