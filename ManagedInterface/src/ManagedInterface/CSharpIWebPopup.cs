/*
 * Declares a web popup's placement, by geometry or by alignment to left, right, center or a widget
 * id, its Boolean behaviour flags, and show variants taking a URL, optionally POST parameters and
 * a view ID.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedInterface
{
    public interface CSharpIWebPopup 
    {
        /// <summary>
        /// top and left are signed, so negative positions can be passed; width and height are
        /// unsigned.
        /// </summary>
        void setGeometry(int top, int left, uint width, uint height);

        void alignLeft();

        void alignRight();

        void alignCenter();

        void alignWidget(String id);

        void setResizable([MarshalAs(UnmanagedType.U1)]Boolean p0);

        void setShowScollBars([MarshalAs(UnmanagedType.U1)]Boolean p0);

        void setAutoClose([MarshalAs(UnmanagedType.U1)]Boolean p0);

        void setButtonPush([MarshalAs(UnmanagedType.U1)]Boolean p0);
        
        void setButtonFlash([MarshalAs(UnmanagedType.U1)]Boolean p0);

        void show(String url, [MarshalAs(UnmanagedType.U1)]Boolean grabFocus);

        void showWithPost(string url, string postParams, [MarshalAs(UnmanagedType.U1)]Boolean grabFocus);
        
        void showPreferences(string url, string postParams, [MarshalAs(UnmanagedType.U1)]Boolean grabFocus, int viewID);
        
        void hide();

    }
}
