/*
 * Section form state: the edited Section, a separate CreatedSection, and a Project.
 */
using Core.DAL.DBModel;

namespace Core.UI.Scene.NewSection
{
    public interface NewSectionDataStore
	{
        Section Section { get; set; }

        Section CreatedSection { get; set; }

        Project Project { get; set; }
    }
}
