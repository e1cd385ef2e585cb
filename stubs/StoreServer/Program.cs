// Stand-in for a store server, PNA or StoreFront, on the loopback, answering requests addressed to
// localhost as well as to 127.0.0.1, so that the store authentication check makes a real HTTP
// exchange. Usage: StoreServer.exe PORT METHOD[,METHOD...]
//   GET .../config.xml         PNA configuration with one LogonMethod per method
//   GET any other path         200 with the resources document when the methods include
//                              anonymous, else 401 with an ObrotroAuth challenge
//   POST with a requesttoken   300 with one choice per method
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Text;

namespace StoreServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string[] methods = args[1].Split(',');
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Console.WriteLine($"Store server listening on http://localhost:{port}/ and http://127.0.0.1:{port}/ offering {string.Join(", ", methods)}");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context.Request, context.Response, methods);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerRequest request, HttpListenerResponse response, string[] methods)
        {
            string url = request.Url.GetLeftPart(UriPartial.Path);
            string body;
            if (request.HttpMethod == "POST")
            {
                if (!new StreamReader(request.InputStream).ReadToEnd().Contains("<requesttoken"))
                {
                    response.StatusCode = 400;
                    return;
                }
                response.StatusCode = 300;
                response.ContentType = "application/vnd.obrotro.requesttokenchoices+xml";
                body = "<requesttokenchoices xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttokenchoices\"><choices>"
                    + string.Concat(methods.Select(m => $"<choice><protocol>{m}</protocol></choice>"))
                    + "</choices></requesttokenchoices>";
            }
            else if (request.Url.AbsolutePath.EndsWith("config.xml", StringComparison.OrdinalIgnoreCase))
            {
                body = "<PNAgent_Configuration><Logon>"
                    + string.Concat(methods.Select(m => $"<LogonMethod>{m}</LogonMethod>"))
                    + "</Logon></PNAgent_Configuration>";
            }
            else if (methods.Contains("anonymous", StringComparer.OrdinalIgnoreCase))
            {
                body = "<resources xmlns=\"http://obrotro.com/delivery-services/2-0/resources\"></resources>";
            }
            else
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", $"ObrotroAuth realm=\"Store\", reqtokentemplate=\"\", "
                    + $"serviceroot-hint=\"{request.Url.GetLeftPart(UriPartial.Authority)}/\", locations=\"{url}\"");
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + body);
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
