/*
 * List screen interactor contract: load data, paired subscribe and unsubscribe calls for database
 * updates and for the heartbeat, a refresh-date update, an awaitable refresh, and add.
 */
using System.Threading.Tasks;
using Core.DAL.DBModel;

namespace SharedCode.UI.Models
{
    public interface IListInteractor:IInteractor
    {
        void LoadData();
        void SubscriptDBUpdate();
        void UnsubscripbDBUpdate();
        void SubscriptHeartBeat();
        void UnsubscriptHeartBeat();
        void RefreshDateUpdate();
        Task RefreshDataAsync();
        void Add();
    }
}
