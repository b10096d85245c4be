/*
 * Declares an empty model class for the project location scene.
 */
namespace SharedCode.UI.Scene.ProjectLocation
{
    public class ProjectLocationModel
    {

    }
}
