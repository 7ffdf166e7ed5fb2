// Stand-in for the update server that BraraVior asks (the address it names, path /update/).
// Usage: UpdateServer <update folder> <version, e.g. 1.05> [port, default 8080]
// It answers as an HTTP proxy on this machine, so the program reaches it with http_proxy (or
// WebRequest.DefaultWebProxy) pointed at http://127.0.0.1:<port>. It serves the version line,
// a file_list.xml made from the files present in the folder, and the files themselves.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace UpdateServer
{
    class Program
    {
        static void Main(string[] args_in)
        {
            string folder = Path.GetFullPath(args_in[0]);
            string port = args_in.Length > 2 ? args_in[2] : "8080";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Console.WriteLine("Serving " + folder + " as version " + args_in[1] + " on port " + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                byte[] body = null;
                if (path.StartsWith("/update/", StringComparison.Ordinal))
                {
                    string relative = path.Substring("/update/".Length).TrimStart('/');
                    string file = Path.Combine(folder, Uri.UnescapeDataString(relative));
                    if (relative.Length == 0)
                    {
                        body = Encoding.ASCII.GetBytes("eSporDia version " + args_in[1]);
                    }
                    else if (relative == "file_list.xml")
                    {
                        XElement list = new XElement("FileList");
                        foreach (string found in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                        {
                            string subdir = Path.GetRelativePath(folder, Path.GetDirectoryName(found)).Replace('\\', '/');
                            list.Add(new XElement("File", new XAttribute("Subdir", subdir == "." ? "" : subdir), new XAttribute("Name", Path.GetFileName(found))));
                        }
                        body = Encoding.UTF8.GetBytes(list.ToString());
                    }
                    else if (File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                    }
                }
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }
    }
}
