/*
 * Accepts connections only on the loopback address, so only processes on this machine can reach
 * it. listen never returns; each connection gets a new HttpProcessor on its own thread, which
 * calls back the subclass's GET or POST handler.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace OBROVIK_COM
{
    /// <summary>
    /// 本机HTTP服务：监听端口，每个连接交给一个HttpProcessor在自己的线程中处理
    /// </summary>
    public abstract class HttpServer
    {
        protected int port;

        public HttpServer(int port)
        {
            this.port = port;
        }

        //开始监听，不返回
        public void listen()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                HttpProcessor processor = new HttpProcessor(client, this);
                Thread thread = new Thread(processor.process);
                thread.Start();
            }
        }

        public abstract void handleGETRequest(HttpProcessor p);

        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);
    }
}
