/*
 * Declares creation of a menu item linked to a CMenuItemWrapper.
 */
namespace ManagedInterface
{   
    public interface CSharpIMenu
    {
        CSharpIMenuItem createMenuItem(ControllersWrapper.CMenuItemWrapper wCMenuItem);
    }
}
