/*
 * Declares one logging call that takes a message type and text.
 */
using System;


namespace ManagedInterface
{
    public interface CSharpILog 
    { 

        void ClogMessage(String type, String message);

    }
}
