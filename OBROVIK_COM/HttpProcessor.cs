/*
 * Serves one accepted connection: process reads the request line and headers, then passes a GET to
 * the server, or reads a POST body of Content-Length bytes and passes it on as a reader. Handlers
 * write to outputStream, normally after writeSuccess. Afterwards process flushes that writer and
 * closes the socket, and an exception ends only this request.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace OBROVIK_COM
{
    /// <summary>
    /// 处理一个请求：读请求行和请求头，GET交给handleGETRequest，POST连同请求体交给handlePOSTRequest
    /// </summary>
    public class HttpProcessor
    {
        private TcpClient socket;
        private HttpServer srv;
        private Stream inputStream;
        private string http_method;
        private int content_length;

        public string http_url;
        public string http_referer;
        public StreamWriter outputStream;

        public HttpProcessor(TcpClient socket, HttpServer srv)
        {
            this.socket = socket;
            this.srv = srv;
        }

        public void process()
        {
            inputStream = new BufferedStream(socket.GetStream());
            // Reading and writing get separate buffers. The encoder writes no byte-order mark, so
            // the status line is the first thing sent.
            outputStream = new StreamWriter(new BufferedStream(socket.GetStream()), new UTF8Encoding(false));
            try
            {
                parseRequest();
                readHeaders();
                if (http_method == "GET")
                {
                    srv.handleGETRequest(this);
                }
                else if (http_method == "POST")
                {
                    byte[] body = new byte[content_length];
                    int read = 0;
                    while (read < content_length)
                    {
                        // Read can return fewer bytes than asked for, so the loop repeats. If the
                        // client closes early, the handler gets only the bytes that arrived.
                        int n = inputStream.Read(body, read, content_length - read);
                        if (n <= 0)
                        {
                            break;
                        }
                        read += n;
                    }
                    srv.handlePOSTRequest(this, new StreamReader(new MemoryStream(body, 0, read)));
                }
            }
            catch (Exception e)
            {
                //只结束本次请求，服务继续
                Console.WriteLine("Exception: " + e.ToString());
            }
            // Flushing has its own try, so a client that has already gone cannot stop the socket
            // from being closed.
            try
            {
                outputStream.Flush();
            }
            catch (IOException)
            {
            }
            socket.Close();
        }

        //请求行：方法 地址 协议
        private void parseRequest()
        {
            string request = readLine();
            // A connection closed before any byte gives a null line and so zero tokens. A URL
            // holding a raw space gives more than three tokens. Both are rejected.
            string[] tokens = request == null ? new string[0] : request.Split(' ');
            if (tokens.Length != 3)
            {
                throw new Exception("invalid http request line");
            }
            http_method = tokens[0].ToUpper();
            http_url = tokens[1];
        }

        //读到空行为止，只记下Content-Length和Referer（发出请求的网页）
        private void readHeaders()
        {
            string line;
            while ((line = readLine()) != null && line != "")
            {
                int separator = line.IndexOf(':');
                string name = separator > 0 ? line.Substring(0, separator).Trim() : "";
                if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    content_length = int.Parse(line.Substring(separator + 1).Trim());
                }
                if (name.Equals("Referer", StringComparison.OrdinalIgnoreCase))
                {
                    http_referer = line.Substring(separator + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Reads byte by byte, so the buffered stream stays exactly at the start of the body. Each
        /// byte becomes one char, so non-ASCII bytes are not UTF-8 decoded. Carriage returns are
        /// dropped, and null comes back only when the stream ends before any byte.
        /// </summary>
        private string readLine()
        {
            StringBuilder data = new StringBuilder();
            int next;
            while ((next = inputStream.ReadByte()) != '\n')
            {
                if (next == -1)
                {
                    return data.Length > 0 ? data.ToString() : null;
                }
                if (next != '\r')
                {
                    data.Append((char)next);
                }
            }
            return data.ToString();
        }

        /// <summary>
        /// With HTTP/1.0 and Connection: close the body runs until the socket closes, so no length
        /// is sent. This must be written before any body text.
        /// </summary>
        public void writeSuccess()
        {
            outputStream.Write("HTTP/1.0 200 OK\r\n");
            outputStream.Write("Content-Type: text/javascript; charset=utf-8\r\n");
            outputStream.Write("Connection: close\r\n");
            outputStream.Write("\r\n");
        }
    }
}
