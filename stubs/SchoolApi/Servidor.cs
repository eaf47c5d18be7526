// Stand-in for the school's web service, which can't be had here: the calls that RequestService makes,
// answered from a JSON data file that is read at every request, with tokens and confirmations kept in
// memory. Start: --urls http://127.0.0.1:PORT and the path of the data file.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace EvraRix.SchoolApi
{
    public static class Servidor
    {
        record Sessao(string Usuario, DateTime Expira);

        public static void Main(string[] args) => Criar(args).Run();

        /// <summary>
        /// The data file is the last argument; the others go to ASP.NET Core (--urls).
        /// </summary>
        public static WebApplication Criar(string[] args)
        {
            var arquivo = args[^1];
            var app = WebApplication.CreateBuilder(args[..^1]).Build();
            var tokens = new ConcurrentDictionary<string, Sessao>();
            var refreshTokens = new ConcurrentDictionary<string, string>();
            var confirmacoes = new ConcurrentBag<(string Usuario, Guid Evento)>();
            JsonNode Dados() => JsonNode.Parse(File.ReadAllText(arquivo));

            // No token: a visitor, answered. An unknown or expired one: 401. The token call itself
            // is sent with the old token when it is renewed, so it is not checked.
            app.Use(async (ctx, next) =>
            {
                var autorizacao = ctx.Request.Headers.Authorization.ToString();
                if (ctx.Request.Path != "/token" && autorizacao.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    if (!tokens.TryGetValue(autorizacao.Substring(7), out var sessao) || sessao.Expira < DateTime.UtcNow)
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                    ctx.Items["usuario"] = sessao.Usuario;
                }
                await next();
            });

            app.MapPost("/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var dados = Dados();
                string usuario = null;
                if (form["grant_type"] == "password")
                    usuario = dados["Usuarios"].AsArray().FirstOrDefault(u => (string)u["Login"] == form["username"] && (string)u["Senha"] == form["password"])?["Login"]?.ToString();
                else if (form["grant_type"] == "refresh_token" && refreshTokens.TryRemove(form["refresh_token"].ToString(), out var dono))
                    usuario = dono;
                if (usuario == null)
                    return Results.BadRequest(new { error = "invalid_grant" });

                var duracao = (int)dados["DuracaoDoToken"];
                var accessToken = Guid.NewGuid().ToString("N");
                var refreshToken = Guid.NewGuid().ToString("N");
                tokens[accessToken] = new Sessao(usuario, DateTime.UtcNow.AddSeconds(duracao));
                refreshTokens[refreshToken] = usuario;
                var tema = (string)dados["Usuarios"].AsArray().First(u => (string)u["Login"] == usuario)["Tema"];
                return Results.Json(new { access_token = accessToken, token_type = "bearer", expires_in = duracao, refresh_token = refreshToken, tema });
            });

            // The syncs: what changed after ultimaSincronizacao, and what was removed after it.
            void Sincronizacao(string rota, string secao, string grupos, string itens, string removidos) =>
                app.MapGet(rota, (string ultimaSincronizacao) =>
                {
                    var dados = Dados()[secao];
                    var desde = Desde(ultimaSincronizacao);
                    return Results.Json(new JsonObject
                    {
                        [grupos] = itens == null
                            ? new JsonArray(dados[grupos].AsArray().Where(i => Depois(i, desde)).Select(i => i.DeepClone()).ToArray())
                            : Alterados(dados[grupos], itens, desde),
                        [removidos] = new JsonArray(dados["Removidos"].AsArray().Where(r => r["RemovidoEm"].GetValue<DateTime>() > desde).Select(r => r["Id"].DeepClone()).ToArray())
                    });
                });
            Sincronizacao("/api/conteudo/obter-conteudo", "Feed", "Unidades", "Publicacoes", "PublicacoesRemovidas");
            Sincronizacao("/api/calendario/obter-calendario", "Calendario", "Categorias", "Eventos", "EventosRemovidos");
            Sincronizacao("/api/cardapio/obter-cardapio", "Cardapio", "Unidades", "Menus", "MenusRemovidos");
            Sincronizacao("/api/contato/obter-contato", "Contato", "Contatos", null, "ContatosRemovidos");

            app.MapGet("/api/conteudo/obter-conteudo/{id:guid}", (Guid id) =>
            {
                var (unidade, publicacao) = Buscar(Dados()["Feed"]["Unidades"], "Publicacoes", id);
                return unidade == null ? Results.NotFound() : Results.Json(new JsonObject { ["Unidades"] = new JsonArray(unidade), ["PublicacoesRemovidas"] = new JsonArray() });
            });
            app.MapGet("/api/conteudo/obter-conteudo/{id:guid}/fotos", (Guid id) =>
            {
                var (_, publicacao) = Buscar(Dados()["Feed"]["Unidades"], "Publicacoes", id);
                return publicacao == null ? Results.NotFound() : Results.Json(publicacao["Fotos"] ?? new JsonArray());
            });
            app.MapGet("/api/conteudo/obter-calendario/{id:guid}", (Guid id) =>
            {
                var (categoria, _) = Buscar(Dados()["Calendario"]["Categorias"], "Eventos", id);
                return categoria == null ? Results.NotFound() : Results.Json(new JsonObject { ["Categorias"] = new JsonArray(categoria), ["EventosRemovidos"] = new JsonArray() });
            });

            // Attendance: the event id as JSON, from a signed-in user; the answer names the event.
            app.MapPost("/", (HttpContext ctx, [Microsoft.AspNetCore.Mvc.FromBody] Guid id) =>
            {
                if (ctx.Items["usuario"] is not string usuario)
                    return Results.Unauthorized();
                var (_, evento) = Buscar(Dados()["Calendario"]["Categorias"], "Eventos", id);
                if (evento == null)
                    return Results.NotFound();
                confirmacoes.Add((usuario, id));
                return Results.Json($"Presença confirmada: {evento["Titulo"]}");
            });

            app.MapGet("/politica-de-privacidade", () => Results.Content((string)Dados()["PoliticaDePrivacidade"], "text/html; charset=utf-8"));

            return app;
        }

        /// <summary>
        /// The time as the app sends it, yyyy-MM-dd HH:mm:ss.
        /// </summary>
        static DateTime Desde(string ultimaSincronizacao) => DateTime.ParseExact(ultimaSincronizacao, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        static bool Depois(JsonNode item, DateTime desde) => item["ModifiedAt"].GetValue<DateTime>() > desde;

        /// <summary>
        /// Each group that changed, or that holds changed items, with only its changed items.
        /// </summary>
        static JsonArray Alterados(JsonNode grupos, string itens, DateTime desde)
        {
            var resultado = new JsonArray();
            foreach (var grupo in grupos.AsArray())
            {
                var alterados = grupo[itens].AsArray().Where(i => Depois(i, desde)).Select(i => i.DeepClone()).ToArray();
                if (alterados.Length > 0 || Depois(grupo, desde))
                {
                    var copia = grupo.DeepClone();
                    copia[itens] = new JsonArray(alterados);
                    resultado.Add(copia);
                }
            }
            return resultado;
        }

        /// <summary>
        /// The group holding the item of that id, with only that item, and the item itself.
        /// </summary>
        static (JsonNode Grupo, JsonNode Item) Buscar(JsonNode grupos, string itens, Guid id)
        {
            foreach (var grupo in grupos.AsArray())
            {
                var item = grupo[itens].AsArray().FirstOrDefault(i => i["Id"].GetValue<Guid>() == id);
                if (item != null)
                {
                    var copia = grupo.DeepClone();
                    copia[itens] = new JsonArray(item.DeepClone());
                    return (copia, item);
                }
            }
            return (null, null);
        }
    }
}
