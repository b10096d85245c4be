/*
 * Presenter contract for the about screen, adding its bound field set to IPresenter.
 */
using SharedCore.UI.Scene.About;
using SharedCode.UI.Models;

namespace Core.UI.Scene.About
{
    public interface AboutPageDisplayLogic : IPresenter
	{
		AboutPageFields Fields { get; set; }
	}
}
