/*
 * Base router contract with one member, back navigation.
 */
namespace SharedCode.UI.Models
{
    public interface IRouter
    {
        void RouteBack();   
    }
}
