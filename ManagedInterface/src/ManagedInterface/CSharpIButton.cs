/*
 * Declares what a managed button adds to CSharpIWidget: caption and hint text, six image setters,
 * a chevron caption and font settings, each taking a string.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedInterface
{
    public interface CSharpIButton : CSharpIWidget 
    {

        void destroy();

        void setCaption(String _s);

        void setHint(String _s);

        /// <summary>
        /// U1 marshals the result as a single byte, so native callers read a one-byte bool rather
        /// than a wider default form.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        Boolean setImage(string _s);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean setRolloverImage(string _s);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean setBackgroundImage(string _s);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean setRolloverBackgroundImage(string _s);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean setIconBackgroundImage(string _s);

        [return: MarshalAs(UnmanagedType.U1)]
        Boolean setIconRolloverBackgroundImage(string _s);

        void setChevronItemCaption(String _s);

        void setFontColor(String _s);

        void setFontHoverColor(String _s);

        void setFontWeight(String _s);

    }
}
