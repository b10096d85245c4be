/*
 * Holds an address string, longitude and latitude as doubles, a project, a created project and the
 * project form fields. As an INotifyPropertyChanged it can announce changes.
 */
using Core.DAL.DBModel;
using Core.UI.Scene.NewProject;
using System;

namespace SharedCode.UI.Scene.ProjectLocation
{ 
    public interface ProjectLocationDataStore : System.ComponentModel.INotifyPropertyChanged
    {
        String Address { get; set; }
        Double Longitude { get; set; }
        Double Latitude { get; set; }
        Project Project { get; set; }
        Project CreatedProject { get; set; }
        ProjectFormFields FormFields { get; set; }
    }
}
