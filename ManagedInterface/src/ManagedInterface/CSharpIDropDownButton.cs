/*
 * Extends the dropdown contract, adding only another declaration of destroy.
 */
namespace ManagedInterface
{
    public interface CSharpIDropDownButton : CSharpIDropDown
    {
        void destroy();
    }
}
