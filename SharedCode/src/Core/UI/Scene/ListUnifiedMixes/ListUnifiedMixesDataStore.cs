/*
 * Open mode and the currently selected ConcreteMix, with change notifications for observers.
 */
using System.ComponentModel;

using Core.DAL.DBModel;
using SharedCode.UI.Models;

namespace Core.UI.Scene.ListUnifiedMixes
{
	public interface ListUnifiedMixesDataStore : INotifyPropertyChanged
	{
		OpenType OpenFor { get; set; }
		ConcreteMix SelectedConcreteMix { get; set; }
	}
}
