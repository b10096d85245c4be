/*
 * Holds an address as display text paired with its identifier string.
 */
namespace Core.UI.Scene.NewProject
{
    public class AddressHelper
    {
        public string AddressString { get; set; }
        public string AddressID { get; set; }
    }
}
