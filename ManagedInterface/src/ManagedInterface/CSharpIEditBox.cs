/*
 * Declares the managed edit box contract: text access, width limits, auto-completion and search
 * flags, a history list, and captions and hints for its dropdown, input and button parts. It also
 * inherits CSharpIWidget and CSharpIMenu, so the box can hold menu items.
 */
using System;
using System.Runtime.InteropServices;


namespace ManagedInterface
{
    public interface CSharpIEditBox : CSharpIWidget, CSharpIMenu 
    { 
        void destroy();

        String getText();

        void setText(string text);

        void setWidth(uint width);

        void setMinWidth(uint minWidth);

        void setMaxWidth(uint maxWidth);

        /// <summary>
        /// Boolean flags cross as one byte.
        /// </summary>
        void setAutoCompletion([MarshalAs(UnmanagedType.U1)]Boolean autoCompletion);
        void setAutoSearch([MarshalAs(UnmanagedType.U1)] Boolean autoSearch);


        void setMaxVisibleHistoryItem(uint maxVisibleHistoryitem);
        
        void addToHistory(String historyItem);


        void clearHistory();

        void setResizeSplitterVisible([MarshalAs(UnmanagedType.U1)]Boolean ResizeSplitterVisible);

        void setSearchImage(String SearchImage);

        void refreshMenuTemplate();

        void enableHistory([MarshalAs(UnmanagedType.U1)] Boolean enableHistory);

        void setPlaceholder(String PlaceHolder);

        void setDropdownCaption(string _s);

        void setDropdownHint(string _s);

        void setInputHint(string _s);

        void setButtonCaption(string _s);

        void setButtonHint(string _s);

        /// <summary>
        /// Same signature as CSharpIMenu.createMenuItem, so one method implements both.
        /// </summary>
        CSharpIMenuItem createMenuItem(ControllersWrapper.CMenuItemWrapper wCMenuItem);
    }
}
