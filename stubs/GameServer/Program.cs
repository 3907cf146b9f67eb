// Stand-in for the game's server: entry points, settings and the WebSocket endpoint.
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    // Settings come from the command line only (--port 0 --game 30 ...). With port 0, app.Urls
    // holds the bound address, http://127.0.0.1:N, once app.StartAsync() has returned.
    public static WebApplication Build(string[] args)
    {
        IConfiguration settings = new ConfigurationBuilder().AddCommandLine(args).Build();
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        WebApplication app = builder.Build();
        app.Urls.Clear();
        app.Urls.Add("http://127.0.0.1:" + settings.GetValue("port", 8765));
        var game = new Game(settings);
        app.Lifetime.ApplicationStarted.Register(() => _ = game.RunRounds(app.Lifetime.ApplicationStopping));
        app.UseWebSockets();
        app.Run(async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            // Stopping the app drops open sockets instead of waiting for them.
            using var stop = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, app.Lifetime.ApplicationStopping);
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            await game.Serve(socket, stop.Token);
        });
        return app;
    }
}
