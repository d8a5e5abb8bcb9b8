/*
 * Joins the button and menu contracts and redeclares destroy.
 */
namespace ManagedInterface
{
    public interface CSharpIDropDown : CSharpIButton, CSharpIMenu
    {
        void destroy();
    }
}
