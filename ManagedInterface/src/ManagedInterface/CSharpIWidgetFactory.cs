/*
 * Creates each managed widget kind from its controller wrapper, a context string, a type name and
 * an id, and refreshes either all views or only one context.
 */
namespace ManagedInterface
{
    public interface CSharpIWidgetFactory 
    {

        void initView();

        void globalRefresh();

        void refreshBox(string context);
        
        /// <summary>
        /// CButtonWrapper forwards click to its native pointer, so the created button can call back
        /// through it.
        /// </summary>
        CSharpIButton createButton(ControllersWrapper.CButtonWrapper _CButtonWrapper, string context, string typeOf, string id);

        CSharpIEditBox createEditBox(ControllersWrapper.CEditBoxWrapper _CEditBoxWrapper, string context, string typeOf, string id);

        CSharpIDropDown createDropDown(ControllersWrapper.CDropDownWrapper _CDropDownWrapper, string context, string typeOf, string id);

        CSharpIDropDownButton createDropDownButton(ControllersWrapper.CDropDownButtonWrapper _CDropDownButtonWrapper, string context, string typeOf, string id);

        /// <summary>
        /// The factory is also the popup factory of its view.
        /// </summary>
        CSharpIWebPopup createWebPopup();
    }
}
