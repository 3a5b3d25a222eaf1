/*
 * Starts the loopback HTTP server on the port in the first argument, or 8080, passing the optional
 * page address.
 */
namespace GartaRex
{
    class Program
    {
        //启动：GartaRex.exe [端口] [酒店网页的地址]，端口默认8080；没有网页地址时不回答任何请求
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            MyHttpServer httpServer = new MyHttpServer(port, args.Length > 1 ? args[1] : null);
            httpServer.listen();
        }
    }
}
