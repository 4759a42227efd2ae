// Stand-in for the ringtone server: ringtones.php?app=ID from a folder's catalogue.tsv, media/<file> from its media/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class RingtoneServer
{
	public static HttpListener Start(string prefix, string folder)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(prefix);
		listener.Start();
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = await listener.GetContextAsync();
				_ = Answer(context, folder);
			}
		});
		return listener;
	}

	static async Task Answer(HttpListenerContext context, string folder)
	{
		string path = context.Request.Url.LocalPath;
		string file = Path.Combine(folder, "media", Path.GetFileName(path));
		byte[] body = null;
		if (path == "/ringtones.php")
		{
			string[][] rows = File.ReadLines(Path.Combine(folder, "catalogue.tsv"))
				.Select(line => line.Split('\t'))
				.Where(row => row[0] == context.Request.QueryString["app"])
				.Select(row => row.Skip(1).ToArray())
				.ToArray();
			body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(rows));
		}
		else if (path.StartsWith("/media/") && File.Exists(file))
		{
			body = File.ReadAllBytes(file);
		}
		context.Response.StatusCode = body == null ? 404 : 200;
		await context.Response.OutputStream.WriteAsync(body ?? new byte[0]);
		context.Response.Close();
	}

	static void Main(string[] args)
	{
		string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
		Start(prefix, AppContext.BaseDirectory);
		Console.WriteLine("serving " + prefix);
		Thread.Sleep(Timeout.Infinite);
	}
}
