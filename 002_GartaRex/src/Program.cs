namespace GartaRex
{
    class Program
    {
        //启动：GartaRex.exe [端口]，默认8080
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            MyHttpServer httpServer = new MyHttpServer(port);
            httpServer.listen();
        }
    }
}
