/*
 * Declares the SC mixes presenter: a settable list of ConcreteMixList entries and a switch for the
 * list's visibility.
 */
using System.Collections.Generic;
using SharedCode.UI.Models;
using Plugin.Geolocator.Abstractions;
using Core.DAL;

namespace SharedCode.UI.Scene.ListSCMixes
{
    public interface ListSCMixesDisplayLogic : IPresenter
    {
        IList<ConcreteMixList> PlantAndMixList { get; set; }
        void SetListVisable(bool v);
    }
}
