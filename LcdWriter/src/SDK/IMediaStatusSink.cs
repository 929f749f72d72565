/*
 * COM dual interface imported by GUID; the GUID and DispIds fix its identity, and CreateSession
 * returns the session object.
 */
using System;
using System.Runtime.InteropServices;

namespace LcdWriter.SDK
{
    [ComImport, Guid("075FC453-F236-41DA-B90D-9FBB8BBDC101"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaStatusSink
    {
        [DispId(1)]
        void Initialize();
        [DispId(2)]
        IMediaStatusSession CreateSession();
    }

}
