/*
 * Imported COM session interface: MediaStatusChange passes an array of property tags together with
 * an array of values, and Close ends the session.
 */
using System;
using System.Runtime.InteropServices;

namespace LcdWriter.SDK
{
    [ComImport, Guid("A70D81F2-C9D2-4053-AF0E-CDEA39BDD1AD"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaStatusSession
    {
        [DispId(1)]
        void MediaStatusChange(MEDIASTATUSPROPERTYTAG[] Tags, object[] Properties);
        [DispId(2)]
        void Close();
    }

}
