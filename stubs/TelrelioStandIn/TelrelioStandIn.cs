// A stand-in for the Telrelio web service (not the real service): a SOAP 1.1 endpoint on 127.0.0.1
// that answers Validate from the request it gets. It accepts an invoice whose voucher numbers and
// values pair up and whose HASH is the MD5 of the text the client signs (a fixed prefix, then the
// invoice number, voucher numbers and values as sent), with an empty ValidateResult; otherwise it
// answers with a SOAP Fault. Start it in-process with Start(port) (0 = a free port), or as a
// program: TelrelioStandIn.exe [port] (default 8731).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

public class TelrelioStandIn
{
    const string Ns = "http://tempuri.org/";
    HttpListener listener = new HttpListener();

    public string Url { get; private set; }

    public static TelrelioStandIn Start(int port)
    {
        if (port == 0)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
        }
        TelrelioStandIn s = new TelrelioStandIn();
        s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        s.listener.Start();
        s.Url = "http://127.0.0.1:" + port + "/ServiceRegister.asmx";
        new Thread(s.Serve) { IsBackground = true }.Start();
        return s;
    }

    public void Stop() { listener.Close(); }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch (Exception) { return; }
            string fault = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(c.Request.InputStream);
                XmlNamespaceManager m = new XmlNamespaceManager(doc.NameTable);
                m.AddNamespace("t", Ns);
                XmlNode v = doc.SelectSingleNode("//t:Validate", m);
                int numbers = v.SelectNodes("t:ArtVchNumbers/t:decimal", m).Count;
                int values = v.SelectNodes("t:ArtVchValues/t:decimal", m).Count;
                XmlNode hash = v.SelectSingleNode("t:HASH", m);
                string invoice = v.SelectSingleNode("t:InvoiceNumber", m).InnerText;
                decimal.Parse(invoice, System.Globalization.CultureInfo.InvariantCulture);
                string signed = "<HASH_SECRET>" + invoice;
                foreach (XmlNode d in v.SelectNodes("t:ArtVchNumbers/t:decimal | t:ArtVchValues/t:decimal", m))
                    signed += d.InnerText;
                if (numbers != values)
                    fault = numbers + " voucher numbers but " + values + " values";
                else if (hash == null || hash.InnerText != Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(signed))))
                    fault = "Invalid HASH";
            }
            catch (Exception e) { fault = "Bad request: " + e.Message; }
            string body = fault == null
                ? "<ValidateResponse xmlns=\"" + Ns + "\"><ValidateResult /></ValidateResponse>"
                : "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + System.Security.SecurityElement.Escape(fault) + "</faultstring></soap:Fault>";
            byte[] reply = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" + body + "</soap:Body></soap:Envelope>");
            c.Response.StatusCode = fault == null ? 200 : 500;
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.OutputStream.Write(reply, 0, reply.Length);
            c.Response.Close();
        }
    }

    static void Main(string[] args)
    {
        TelrelioStandIn s = Start(args.Length > 0 ? int.Parse(args[0]) : 8731);
        Console.WriteLine("Telrelio stand-in listening on " + s.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}
