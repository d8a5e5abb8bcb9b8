/*
 * Declares the base widget contract: destroy, enable and visibility flags, and its edges and size
 * as integers.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedInterface
{
    public interface CSharpIWidget 
    {
        void destroy();

        void setEnabled([MarshalAs(UnmanagedType.U1)]Boolean p0);

        void setVisible([MarshalAs(UnmanagedType.U1)] Boolean p0);

        int getTop();

        int getBottom();

        int getLeft();

        int getRight();

        int getHeight();

        int getWidth(); 
    }
}
