/*
 * Checks whether the values entered in a project form still match a stored Project and returns
 * false when the project is null.
 */
using System;
using Core.DAL.DBModel;
using Core.UI.Scene.NewProject;
using Core.Utility.Custom;

namespace Core.UI.Scene.NewProject
{
    public static class NewProjectModelExtentions
    {
        public static bool ValuesEqualTo(this ProjectFormFields form, Project project)
        {
            if (project == null)
                return false;

            // An empty form name counts as a match, whatever the project's name is.
            var nameResult = string.IsNullOrEmpty(form.Name) || form.Name.Equals(project.Name);

            // If either side has a PlacesID, only the PlacesIDs are compared. Otherwise the
            // addresses are compared. For example, an empty form PlacesID against project PlacesID
            // "p1" gives false.
            var addressResult = (!string.IsNullOrEmpty(project.PlacesID) || !string.IsNullOrEmpty(form.PlacesID))
                ? (string.IsNullOrEmpty(form.PlacesID) ? string.IsNullOrEmpty(project.PlacesID) : form.PlacesID == project.PlacesID) : 
                (string.IsNullOrEmpty(form.LocationAddress) ? string.IsNullOrEmpty(project.LocationAddress) : form.LocationAddress == project.LocationAddress);

            return nameResult && addressResult;
        }
    }
}
