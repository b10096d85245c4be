/*
 * Screen open modes; Undefine comes first, so it is the enum's default value.
 */
namespace SharedCode.UI.Models
{
    public enum OpenType { Undefine, Create, Edit, List, Selection, View }

}
