using System;
using System.Runtime.InteropServices;

namespace ManagedInterface
{
    /// <summary>
    /// What the toolbar core asks of the browser hosting its views.
    /// </summary>
    public interface CSharpIBrowser
    {
        void navigateWithPost(String url, String target, String postData);

        void navigate(String url, String target);

        void navigateWithPostViewID(String url, String target, String postData, int viewID);

        void navigateViewID(String url, String target, int viewID);

        void setHomePage(String url);

        void displayAbout(String title, String copyright, String copyrightDescription, String toolbarName, String homeUrl, String homeUrlDisplay, String icon, String version);

        void LoadPreferences();

        void httpRequest(String url, ControllersWrapper.CHttpWrapper http, [MarshalAs(UnmanagedType.U1)]Boolean isPost, String @params);

        int getCurrentViewId();

        void @lock();

        void unlock();

        void setCookieListener(ControllersWrapper.CookieListenerWrapper l, String domain, String name);

        void unsetCookieListener(String domain, String name);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean copyRepository(String path);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean renameRepository(String path);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean uninstall(String path);

        void deleteCookie(String domain, String name);

        void buttonFlash(String button);
    }
}
