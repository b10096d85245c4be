/*
 * Base interactor contract: refresh the title, the subtitle and the bottom button.
 */
namespace SharedCode.UI.Models
{
    public interface IInteractor
    {
        void UpdateTitle();
        void UpdateSubtitle();
        void UpdateBottomButton();
    }

}
