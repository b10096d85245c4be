/*
 * Carries the project, the name of the page navigated from, and a list of project UUID strings.
 */
using Core.DAL.DBModel;
using System.Collections.Generic;

namespace SharedCode.UI.Scene.InviteUser
{
    public interface InviteUserDataStore
    {
        Project Project { get; set; }
        string NavigatedFrom { get; set; }
        List<string> ProjectUUIDList { get; set; } 
    }
}
