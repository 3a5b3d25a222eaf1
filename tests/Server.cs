using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GartaRex;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GartaRex.Tests
{
    // MyHttpServer on a free loopback port, started as Main starts it; Get sends one real request.
    static class Server
    {
        static readonly int port = Start();

        static int Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Thread thread = new Thread(new MyHttpServer(free, "http://pms.hotel.test").listen);
            thread.IsBackground = true;
            thread.Start();
            for (int tries = 0; tries < 100; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", free).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return free;
        }

        // A request sent from the page referer (none when null), as a browser sends a script include;
        // by default the hotel's page, whose address the server was started with.
        public static string Get(string target, string referer = "http://pms.hotel.test/frontdesk.html")
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                string header = referer == null ? "" : "Referer: " + referer + "\r\n";
                byte[] request = Encoding.ASCII.GetBytes("GET " + target + " HTTP/1.0\r\n" + header + "\r\n");
                stream.Write(request, 0, request.Length);
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }

        public static string Body(string target)
        {
            string response = Get(target);
            Assert.StartsWith("HTTP/1.0 200 OK\r\n", response);
            return response.Substring(response.IndexOf("\r\n\r\n") + 4);
        }

        // The DataResult inside a JSONP answer such as IDCBACK({...}).
        public static JObject Jsonp(string callback, string target)
        {
            string body = Body(target);
            Assert.StartsWith(callback + "(", body);
            Assert.EndsWith(")\n", body);
            return JObject.Parse(body.Substring(callback.Length + 1, body.Length - callback.Length - 3));
        }
    }
}
