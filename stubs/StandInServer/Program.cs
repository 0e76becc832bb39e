// Stand-in for the maker's web servers at http://gamemaker.example/: registration (RagsIPN4.php, always
// refuses), update service (UpdateService/CheckUpdates.asmx, answers the version given at start) and
// share upload (RagsShare.php, names the file it received). Reached as an HTTP proxy (http_proxy).
// Usage: mono StandInServer.exe VERSION [PORT]   (PORT defaults to 8731; listens on 127.0.0.1 only)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace StandInServer
{
    public class Server
    {
        const string Ns = "http://gamemaker.example/";
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        readonly string version;
        readonly TcpListener listener;

        public Server(string version, int port)
        {
            this.version = version;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public static void Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: StandInServer.exe VERSION [PORT]");
                Environment.Exit(2);
            }
            var server = new Server(args[0], args.Length > 1 ? int.Parse(args[1]) : 8731);
            Console.WriteLine("stand-in server on 127.0.0.1:" + server.Port + ", announcing version " + args[0]);
            server.Run();
        }

        public void Run()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        public void Stop() => listener.Stop();

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    string[] request = ReadLine(stream).Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line; (line = ReadLine(stream)) != "";)
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    byte[] body = ReadBody(stream, headers);
                    // A proxy request names the absolute URI; a direct one only the path.
                    string target = request[1];
                    string path = target.StartsWith("/") ? target.Split('?')[0] : new Uri(target).AbsolutePath;
                    int status = 200;
                    string type = "text/plain; charset=utf-8", answer;
                    if (request[0] != "POST") { status = 404; answer = "Not found"; }
                    else if (path.EndsWith("/RagsIPN4.php"))
                    {
                        var form = new Dictionary<string, string>();
                        foreach (string pair in Encoding.ASCII.GetString(body).Split('&'))
                        {
                            string[] kv = pair.Split(new[] { '=' }, 2);
                            form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                        }
                        form.TryGetValue("key", out string key);
                        form.TryGetValue("email", out string email);
                        form.TryGetValue("id", out string id);
                        if (key == null || email == null || id == null) { status = 400; answer = "Missing key, email or id"; }
                        else
                        {
                            Console.WriteLine("registration refused: key=" + key + " email=" + email + " id=" + id);
                            answer = "installed:0";
                        }
                    }
                    else if (path.EndsWith("/UpdateService/CheckUpdates.asmx"))
                        answer = CheckVersion(headers, body, ref status, ref type);
                    else if (path.EndsWith("/RagsShare.php"))
                        answer = Share(headers, body, ref status);
                    else { status = 404; answer = "Not found"; }
                    Console.WriteLine(request[0] + " " + target + " -> " + status);
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    Write(stream, "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request") + "\r\nContent-Type: " + type +
                        "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("request failed: " + ex.Message);
                }
            }
        }

        string CheckVersion(Dictionary<string, string> headers, byte[] body, ref int status, ref string type)
        {
            headers.TryGetValue("SOAPAction", out string action);
            var doc = new XmlDocument();
            doc.LoadXml(Encoding.UTF8.GetString(body));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
            ns.AddNamespace("g", Ns);
            if (action?.Trim('"') != Ns + "CheckVersion" || doc.SelectSingleNode("/s:Envelope/s:Body/g:CheckVersion", ns) == null)
            {
                status = 400;
                return "Unknown SOAP request";
            }
            type = "text/xml; charset=utf-8";
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                "<CheckVersionResponse xmlns=\"" + Ns + "\"><CheckVersionResult>" + System.Security.SecurityElement.Escape(version) +
                "</CheckVersionResult></CheckVersionResponse></soap:Body></soap:Envelope>";
        }

        // Reads the first multipart/form-data part that carries a file name.
        static string Share(Dictionary<string, string> headers, byte[] body, ref int status)
        {
            headers.TryGetValue("Content-Type", out string contentType);
            int b = contentType?.IndexOf("boundary=") ?? -1;
            if (b >= 0)
            {
                string data = Latin1.GetString(body), delimiter = "--" + contentType.Substring(b + 9).Trim('"');
                for (int start = data.IndexOf(delimiter); start >= 0;)
                {
                    int headEnd = data.IndexOf("\r\n\r\n", start);
                    int next = headEnd < 0 ? -1 : data.IndexOf("\r\n" + delimiter, headEnd);
                    if (next < 0) break;
                    string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                    int f = head.IndexOf("filename=\"");
                    if (f >= 0)
                    {
                        string name = Path.GetFileName(head.Substring(f + 10, head.IndexOf('"', f + 10) - f - 10).Replace('\\', '/'));
                        return "Received " + name + " (" + (next - headEnd - 4) + " bytes)";
                    }
                    start = next + 2;
                }
            }
            status = 400;
            return "No file received";
        }

        static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
        {
            var body = new MemoryStream();
            if (headers.TryGetValue("Transfer-Encoding", out string te) && te.Contains("chunked"))
            {
                for (int size; (size = Convert.ToInt32(ReadLine(stream).Split(';')[0], 16)) > 0; ReadLine(stream))
                    Copy(stream, body, size);
                while (ReadLine(stream) != "") { }
            }
            else if (headers.TryGetValue("Content-Length", out string length))
                Copy(stream, body, long.Parse(length));
            return body.ToArray();
        }

        static void Copy(Stream from, Stream to, long count)
        {
            var buffer = new byte[8192];
            for (int n; count > 0; count -= n)
            {
                n = from.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (n <= 0) throw new EndOfStreamException();
                to.Write(buffer, 0, n);
            }
        }

        static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int c; (c = stream.ReadByte()) != '\n'; line.Append((char)c))
                if (c < 0) throw new EndOfStreamException();
            return line.ToString().TrimEnd('\r');
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
