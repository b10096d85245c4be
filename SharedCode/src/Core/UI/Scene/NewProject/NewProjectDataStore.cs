/*
 * Project form state: the Project being edited, a separate CreatedProject, the form fields, and a
 * text address with latitude and longitude as doubles.
 */
using Core.DAL.DBModel;
using Core.UI.Scene.NewSection;

namespace Core.UI.Scene.NewProject
{
    public interface NewProjectDataStore
    {
        Project Project { get; set; }

        Project CreatedProject { get; set; }

        ProjectFormFields form { get; set; }

        string Address { get; set; }

        double Latitude { get; set; }

        double Longitude { get; set; }

    }
}
