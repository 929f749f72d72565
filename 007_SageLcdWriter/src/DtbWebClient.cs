/*
 * A WebClient that signs in to the Sage web server with the configured user name and password.
 */
using System.Net;

namespace SageLcdWriter
{
    public class DtbWebClient : WebClient
    {
        public DtbWebClient(string user, string password)
        {
            Credentials = new NetworkCredential(user, password);
        }
    }
}
