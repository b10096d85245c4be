using Core.DAL.DBModel;

namespace Core.UI.Scene.NewSection
{
    /// <summary>
    /// What the section form opens with: the project of a new section, or the section to edit.
    /// The form reports the section it created in CreatedSection.
    /// </summary>
    public class NewSectionData : NewSectionDataStore
    {
        public Section Section { get; set; }
        public Section CreatedSection { get; set; }
        public Project Project { get; set; }
    }
}
