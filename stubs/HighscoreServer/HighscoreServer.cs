// Stand-in for the game's online highscore server: scores in memory, on the loopback prefix its caller gives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public class HighscoreServer
{
    private readonly HttpListener listener = new();
    public readonly List<(string level, JsonElement data)> scores = new();
    public string key = "HMAC_KEY_PLACEHOLDER";

    public HighscoreServer(string prefix)
    {
        listener.Prefixes.Add(prefix);
        listener.Start();
        Serve();
    }

    private async void Serve()
    {
        while (true)
        {
            var context = await listener.GetContextAsync();
            var request = context.Request;
            var level = request.Url.Segments[^1];
            if (request.HttpMethod == "PUT")
            {
                var body = JsonDocument.Parse(request.InputStream).RootElement;
                var data = body.GetProperty("data");
                var hmac = HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(data.GetRawText()));
                if (body.GetProperty("hmac").GetString() == Convert.ToBase64String(hmac))
                {
                    scores.Add((level, data));
                }
                else
                {
                    context.Response.StatusCode = 403;
                }
            }
            else
            {
                var levelScores = scores.Where(s => s.level == level).Select(s => s.data);
                var answer = new { highscores = levelScores.OrderBy(d => d.GetProperty("score").GetSingle()).Take(int.Parse(request.QueryString["limit"])) };
                context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(answer));
            }
            context.Response.Close();
        }
    }
}
