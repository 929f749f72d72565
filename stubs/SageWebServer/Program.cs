/*
 * Stand-in for the Sage web server that SageLcdWriter polls for recordings, bound to 127.0.0.1:
 * GET /sage/Home?xml=currrecording, signed in with Basic authentication, gets the recordings file
 * (the currrecording XML), read again on every request; a wrong sign-in gets 401.
 *
 *   SageWebServer <port> <recordings file> <user> <password>
 */
using System;
using System.IO;
using System.Net;

internal static class Program
{
    private static void Main(string[] args)
    {
        string recordingsFile = args[1], user = args[2], password = args[3];

        HttpListener web = new HttpListener();
        web.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
        web.AuthenticationSchemes = AuthenticationSchemes.Basic;
        web.Start();
        Console.WriteLine("Sage web server stand-in listening on 127.0.0.1:{0}", args[0]);
        while (true)
        {
            HttpListenerContext context = web.GetContext();
            HttpListenerBasicIdentity identity = context.User == null ? null : context.User.Identity as HttpListenerBasicIdentity;
            byte[] body = new byte[0];
            if (identity == null || identity.Name != user || identity.Password != password)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"SageTV\"");
            }
            else if (context.Request.Url.AbsolutePath == "/sage/Home" && context.Request.QueryString["xml"] == "currrecording")
            {
                context.Response.ContentType = "text/xml";
                body = File.Exists(recordingsFile) ? File.ReadAllBytes(recordingsFile) : body;
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
