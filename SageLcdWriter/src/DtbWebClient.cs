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
