// The level server stand-in on a free loopback port, with a levels file and a posters folder the test writes.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;

public sealed class Server : IDisposable
{
	public readonly string LevelsFile, PostersDir;
	readonly WebApplication app;

	public Server(string levelsJson)
	{
		// Each server gets its own folder under the temp path, so tests never read another test's
		// levels or posters.
		string dir = Path.Combine(Path.GetTempPath(), "jungle-server-" + Guid.NewGuid().ToString("N"));
		PostersDir = Path.Combine(dir, "posters");
		Directory.CreateDirectory(PostersDir);
		LevelsFile = Path.Combine(dir, "levels.json");
		File.WriteAllText(LevelsFile, levelsJson);
		app = LevelServer.Build(LevelsFile, PostersDir, "http://127.0.0.1:0");
		app.StartAsync().Wait();
		// Port 0 lets the system pick a free port; only after the start does the first URL carry
		// that port. Requests go to the server through http_proxy.
		Environment.SetEnvironmentVariable("http_proxy", app.Urls.First());
	}

	public void Dispose()
	{
		// Points http_proxy away from the stopped server before it stops.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		app.StopAsync().Wait();
		app.DisposeAsync().AsTask().Wait();
	}
}
