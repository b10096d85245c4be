/*
 * HideKeyboard does nothing here.
 */
namespace Core.Utility.Services
{
    public class KeyBoardHelperMock : IKeyboardHelper
    {
        public void HideKeyboard()
        {
        }
    }
}
