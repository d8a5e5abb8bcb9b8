/*
 * Declares a menu item's caption, image, hint and Boolean state flags; since it is itself a
 * CSharpIMenu, an item can hold nested items.
 */
using System;
using System.Runtime.InteropServices;


namespace ManagedInterface
{
    public interface CSharpIMenuItem : CSharpIMenu
    {
        void setCaption(String _s);

        void setImage(string _s);

        void setHint(String _s);

        /// <summary>
        /// Each Boolean flag below is marshalled as a single byte.
        /// </summary>
        void setSeparator([MarshalAs(UnmanagedType.U1)]Boolean b);

        void setChecked([MarshalAs(UnmanagedType.U1)] Boolean b);

        void setEnabled([MarshalAs(UnmanagedType.U1)] Boolean b);

        void setRadioMark([MarshalAs(UnmanagedType.U1)] Boolean b);
        void setVisible([MarshalAs(UnmanagedType.U1)] Boolean b);

        CSharpIMenuItem createMenuItemAfter(ControllersWrapper.CMenuItemWrapper wCMenuItem);
    }
}
