// Stand-in for the company's hub (the WS_DratevikHub ASMX SOAP 1.1 web service), which cannot be
// had here: it is not the hub. `mono Hub.exe <port> <data folder>` answers, on 127.0.0.1, the SOAP
// posts of the calls that the app's proxy makes, and any GET. It works on its data folder, which
// it fills from the shipped data/ on first start: a company is known when its folder exists, and
// holds its users (usuarios.xml), its data files (dados/), its logo and its registered devices.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Xml.Linq;

/// <summary>
/// Answers SOAP posts on loopback by picking the call from the local name of the body's first
/// element and ignoring the SOAPAction header, whereas an ASMX service routes by that header. Any
/// other request, including a GET with ?wsdl, gets an envelope holding only an empty WS_DratevikHub
/// element, whereas ASMX would serve its help page or its WSDL.
/// </summary>
static class Hub
{
	static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
	static readonly XNamespace ws = "http://tempuri.org/";
	static string data;

	static void Main(string[] args)
	{
		data = Path.GetFullPath(args[1]);
		string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
		if (!Directory.Exists(data))
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(data, file.Substring(shipped.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}

		var listener = new HttpListener();
		listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
		listener.Start();
		Console.WriteLine($"hub at http://127.0.0.1:{args[0]}/WS_DratevikHub.asmx, data in {data}");
		while (true)
			Answer(listener.GetContext());
	}

	static void Answer(HttpListenerContext context)
	{
		XElement body;
		try
		{
			if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/WS_DratevikHub.asmx")
			{
				body = new XElement("WS_DratevikHub");
			}
			else
			{
				XElement call = XElement.Load(context.Request.InputStream).Element(soap + "Body").Elements().First();
				Console.WriteLine(call.Name.LocalName);
				body = new XElement(ws + (call.Name.LocalName + "Response"), new XElement(ws + (call.Name.LocalName + "Result"), Run(call)));
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("fault: " + e.Message);
			context.Response.StatusCode = 500;
			body = new XElement(soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
		}
		context.Response.ContentType = "text/xml; charset=utf-8";
		using (var answer = new StreamWriter(context.Response.OutputStream))
			answer.Write(new XElement(soap + "Envelope", new XElement(soap + "Body", body)).ToString(SaveOptions.DisableFormatting));
	}

	static object Run(XElement call)
	{
		switch (call.Name.LocalName)
		{
			case "RegistraDispositivo":
				return Register((string)call.Element(ws + "nomeDispositivo"), (string)call.Element(ws + "cdEmpresa"));
			case "GetUsuarios":
				Device(call);
				return XElement.Load(Path.Combine(Company(Value(call, "cdEmpresa")), "usuarios.xml")).Elements().Select(InHubNamespace);
			case "ZipSync":
				Device(call);
				using (var zip = new MemoryStream())
				{
					using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
						foreach (string file in Directory.GetFiles(Path.Combine(Company(Value(call, "cdEmpresa")), "dados")))
							archive.CreateEntryFromFile(file, Path.GetFileName(file));
					return Convert.ToBase64String(zip.ToArray());
				}
			case "SyncZip":
				string device = Device(call);
				File.WriteAllBytes(Path.Combine(device, $"envio-{Directory.GetFiles(device, "*.zip").Length + 1}.zip"),
					Convert.FromBase64String((string)call.Element(ws + "arquivo")));
				return null;
		}
		throw new InvalidOperationException("Método desconhecido: " + call.Name.LocalName);
	}

	static string Value(XElement call, string name) => call.Descendants().First(e => e.Name.LocalName == name).Value;

	static XElement InHubNamespace(XElement element) =>
		new XElement(ws + element.Name.LocalName, element.HasElements ? (object)element.Elements().Select(InHubNamespace) : element.Value);

	static string Company(string cdEmpresa)
	{
		string company = Path.Combine(data, cdEmpresa);
		if (!Directory.Exists(company))
			throw new InvalidOperationException("Empresa desconhecida: " + cdEmpresa);
		return company;
	}

	/// <summary>The folder of the calling device, when it is registered with that company under that serial.</summary>
	static string Device(XElement call)
	{
		string device = Path.Combine(Company(Value(call, "cdEmpresa")), "dispositivos", Value(call, "deviceID"));
		string record = Path.Combine(device, "dispositivo.txt");
		if (!File.Exists(record) || File.ReadAllLines(record)[0] != Value(call, "deviceSerial"))
			throw new InvalidOperationException("Dispositivo desconhecido: " + Value(call, "deviceID"));
		return device;
	}

	static XElement[] Register(string name, string cdEmpresa)
	{
		string company = Company(cdEmpresa);
		string devices = Path.Combine(company, "dispositivos");
		string id = ((Directory.Exists(devices) ? Directory.GetDirectories(devices).Length : 0) + 1).ToString();
		string serial = Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.Combine(devices, id));
		File.WriteAllLines(Path.Combine(devices, id, "dispositivo.txt"), new[] { serial, name });
		string logo = Path.Combine(company, "logo.png");
		return new[] {
			new XElement(ws + "deviceID", id), new XElement(ws + "deviceSerial", serial),
			new XElement(ws + "logo", File.Exists(logo) ? Convert.ToBase64String(File.ReadAllBytes(logo)) : ""),
			new XElement(ws + "cdEmpresa", cdEmpresa)
		};
	}
}
