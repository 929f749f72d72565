/*
 * Implemented by a display writer that also receives remote-control keys; each key arrives
 * through OnKey.
 */
using System;

namespace LcdWriter.Shared.SDK
{
    public interface IRemoteControl
    {
        event EventHandler<RemoteKeyEvent> OnKey;
    }
}
