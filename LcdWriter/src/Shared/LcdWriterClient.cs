/*
 * Gives the program a shared, lazily created proxy to the SessionTracker that the display server
 * publishes over IPC remoting. The first read of FPWriter builds the proxy and calls IsAlive, and
 * only a proxy that answers is cached. While the server is down, the property logs the error and
 * returns null, and the next read tries again.
 */
using System;
using LcdWriter.Shared;
using System.Security.Permissions;

namespace LcdWriter.Shared
{
    public class LcdWriterClient : IDisposable
    {
        private const string SERVER_LOCATION = "ipc://LcdWriterServer/SessionTracker";

        #region Members
        private object _objLock = new object();
        private SessionTracker _writer;


        #endregion
        #region properties

        public SessionTracker FPWriter
        {
            get
            {
                lock (_objLock)
                {
                    if (_writer == null) 
                    {
                        try
                        {
                            // GetObject makes the proxy without contacting the server; IsAlive is
                            // the first remote call, so a missing server fails there and is caught
                            // below.
                            SessionTracker temp = (SessionTracker)Activator.GetObject(typeof(SessionTracker), SERVER_LOCATION);
                            if (temp.IsAlive)
                            {
                                _writer = temp;
                            }
                        }
                        catch (Exception ex)
                        {
                            FileLogger.Log(FileLoggerLevel.Error, "Error LcdWriterClient: {0}", ex.Message);
                        }
                    }
                    return _writer;
                }
            }
        }

        #endregion
        /// <summary>
        /// constructor for LcdWriterClient
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public LcdWriterClient()
        { 
        }

        #region Dispose functions
        public void Dispose( )
        {
            Dispose(true); 
            GC.SuppressFinalize(this); 
        }

        private void Dispose( bool disposing )
        {            
            if( !disposed )
            {
            }
            disposed = true;
        }
        private bool disposed = false;
        #endregion
    }
}
