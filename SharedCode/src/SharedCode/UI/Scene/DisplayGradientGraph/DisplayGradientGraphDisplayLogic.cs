/*
 * Declares the gradient graph presenter's contract. It draws a gradient graph from a sensor list
 * or a differential graph from a threshold, shows a titled more menu of image items, and holds the
 * graph model and a data-available flag.
 */
using System.Collections.Generic;
using Core.DAL;
using Core.DAL.DBModel;
using Core.Utility.Custom;
using SharedCode.UI.Models;
using Xamarin.Forms;
namespace SharedCode.UI.Scene.DisplayGradientGraph
{ 
    public interface DisplayGradientGraphDisplayLogic : IPresenter
    {
        void DisplayGradientGraph(List<Sensor> UpdateSensorList);
        void DisplayDifferentialGraph(ParameterThreshold threshold);
        void DisplayMoreMenu(string title, IList<ImageMenuItem> menuItems);
        bool IsDataAvailable { get; set; }
        void LoadTabUI();
        DisplayGradientGraphModel GraphItems { get; set; }
    }
}
