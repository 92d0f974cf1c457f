// Stand-in for the stage upload server that GameMgr.SendData posts to (the game's server is not
// rebuilt, only what the game's calls need): a small HTTP server on 127.0.0.1. The game keeps its
// fixed address http://stage-api.example/api/ and reaches this server through the standard
// http_proxy setting. It stores the posted stages in stages.json (folder STAGE_API_DATA, else
// ./StageApiData) and answers as the game's ResultData: result "OK" with a message, or "NG" with
// the errors.
//   POST /api/stage_regist      form user_name, data (one stage as JSON)
//   POST /api/stage_regist_all  form user_name, data (a JSON array of stages)
//   POST /api/stage_list        answers the stored stages as a JSON array
// Start: dotnet run --project stubs/StageApi -- --urls http://127.0.0.1:5391
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.Create(args);
string dir = Environment.GetEnvironmentVariable("STAGE_API_DATA") ?? "StageApiData";
Directory.CreateDirectory(dir);
string file = Path.Combine(dir, "stages.json");
object gate = new object();
var Readable = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

JsonArray Load() => File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsArray() : new JsonArray();

IResult Answer(string result, string message, IEnumerable<string> errors) =>
    Results.Text(new JsonObject { ["result"] = result, ["message"] = message, ["errors"] = new JsonArray(errors.Select(e => (JsonNode)e).ToArray()) }.ToJsonString(Readable), "application/json; charset=utf-8");

async System.Threading.Tasks.Task<IResult> Regist(HttpRequest request, bool all)
{
    var form = await request.ReadFormAsync();
    string user = form["user_name"].ToString().Trim(), data = form["data"].ToString();
    var errors = new List<string>();
    if (user.Length == 0) errors.Add("user_name がありません");
    List<JsonObject> stages = null;
    try
    {
        var node = JsonNode.Parse(data);
        stages = all ? node.AsArray().Select(n => n.AsObject()).ToList() : new List<JsonObject> { node.AsObject() };
        if (stages.Any(s => s["areaNum"] == null || s["number"] == null)) throw new InvalidOperationException();
    }
    catch (Exception) { errors.Add("data を読めません"); }
    if (errors.Count > 0) return Answer("NG", "登録できませんでした", errors);
    lock (gate)
    {
        var stored = Load();
        foreach (var s in stages)
        {
            string Key(JsonNode n) => $"{n["user_name"]}|{n["stage"]["type"]}|{n["stage"]["areaNum"]}|{n["stage"]["number"]}";
            var entry = new JsonObject { ["user_name"] = user, ["stage"] = s.DeepClone() };
            var old = stored.FirstOrDefault(n => Key(n) == Key(entry));
            if (old != null) stored.Remove(old);
            stored.Add(entry);
        }
        File.WriteAllText(file, stored.ToJsonString(new JsonSerializerOptions(Readable) { WriteIndented = true }));
    }
    return Answer("OK", $"{user} のステージを{stages.Count}件登録しました", new string[0]);
}

app.MapPost("/api/stage_regist", (HttpRequest request) => Regist(request, false));
app.MapPost("/api/stage_regist_all", (HttpRequest request) => Regist(request, true));
app.MapPost("/api/stage_list", () => { lock (gate) return Results.Text(new JsonArray(Load().Select(n => n["stage"].DeepClone()).ToArray()).ToJsonString(), "application/json"); });
app.Run();
