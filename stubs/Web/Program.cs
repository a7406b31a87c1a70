// Stand-in, not a real site: one loopback HTTP proxy that answers for every site the adapters and
// KgHelper call. Plain http requests come with an absolute URI; https ones as CONNECT host:443,
// answered with TLS under a certificate for that host, signed by a CA made at start and written
// to a PEM file. It never connects out. Usage: Web <port> <data folder> <CA pem path>
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Stubs.Web
{
    public static class Program
    {
        private static X509Certificate2 ca;
        private static readonly RSA LeafKey = RSA.Create(2048);
        private static readonly ConcurrentDictionary<string, X509Certificate2> Certs = new ConcurrentDictionary<string, X509Certificate2>();
        private static string dataDir;

        public static void Main(string[] args)
        {
            dataDir = args[1];
            CertificateRequest req = new CertificateRequest("CN=Music stand-in CA", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            ca = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            File.WriteAllText(args[2], ca.ExportCertificatePem());
            Console.WriteLine("web stand-in listening on " + listener.LocalEndpoint);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static X509Certificate2 CertFor(string host)
        {
            return Certs.GetOrAdd(host, h =>
            {
                CertificateRequest req = new CertificateRequest("CN=" + h, LeafKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                san.AddDnsName(h);
                req.CertificateExtensions.Add(san.Build());
                req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
                byte[] serial = RandomNumberGenerator.GetBytes(16);
                serial[0] &= 0x7f;
                using (X509Certificate2 cert = req.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), serial))
                {
                    return X509CertificateLoader.LoadPkcs12(cert.CopyWithPrivateKey(LeafKey).Export(X509ContentType.Pfx), null);
                }
            });
        }

        private static async Task Serve(TcpClient client)
        {
            using (client)
            {
                Stream s = client.GetStream();
                string origin = null;
                try
                {
                    string[] head;
                    while ((head = ReadHead(s)) != null)
                    {
                        string[] line = head[0].Split(' ');
                        if (line[0] == "CONNECT")
                        {
                            // Unlike a forwarding proxy, which would open a tunnel to host:443
                            // after this reply, this one runs the TLS handshake itself with a leaf
                            // certificate for the requested host and keeps reading requests inside
                            // that stream, so nothing reaches the real site.
                            Write(s, "HTTP/1.1 200 Connection Established\r\n\r\n", null);
                            SslStream ssl = new SslStream(s);
                            await ssl.AuthenticateAsServerAsync(CertFor(line[1].Split(':')[0]));
                            s = ssl;
                            origin = "https://" + line[1];
                            continue;
                        }
                        Uri uri = new Uri(line[1].StartsWith("/") ? origin + line[1] : line[1]);
                        Reply r;
                        try
                        {
                            r = Sites.Route(uri, Catalog.Load(dataDir));
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine(uri + ": " + e);
                            r = new Reply(500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                        }
                        // Every status other than 200 and 302 is sent with the reason phrase
                        // "Error", where HTTP servers send the status's own phrase such as "Not
                        // Found"; only Content-Type, Content-Length and an optional Location
                        // header are written.
                        string top = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\n{4}\r\n",
                            r.Status, r.Status == 200 ? "OK" : r.Status == 302 ? "Found" : "Error", r.Type, r.Body.Length,
                            r.Location == null ? "" : "Location: " + r.Location + "\r\n");
                        Write(s, top, line[0] == "HEAD" ? null : r.Body);
                    }
                }
                catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException)
                {
                }
            }
        }

        private static void Write(Stream s, string head, byte[] body)
        {
            byte[] h = Encoding.ASCII.GetBytes(head);
            s.Write(h, 0, h.Length);
            if (body != null)
            {
                s.Write(body, 0, body.Length);
            }
            s.Flush();
        }

        /// <summary>
        /// The request line and headers, null at the end of the stream. A body is read and left.
        /// </summary>
        private static string[] ReadHead(Stream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while (sb.Length < 4 || sb.ToString(sb.Length - 4, 4) != "\r\n\r\n")
            {
                if ((b = s.ReadByte()) < 0)
                {
                    return null;
                }
                sb.Append((char)b);
            }
            string[] head = sb.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            foreach (string h in head)
            {
                if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    // Only a Content-Length body is read and dropped; a chunked request body,
                    // which HTTP/1.1 servers accept, is not decoded here.
                    s.ReadExactly(new byte[int.Parse(h.Substring(15).Trim())]);
                }
            }
            return head;
        }
    }

    public class Reply
    {
        public int Status;
        public string Type;
        public byte[] Body;
        public string Location;

        public Reply(int status, string type, byte[] body, string location = null)
        {
            Status = status;
            Type = type;
            Body = body;
            Location = location;
        }
    }
}
