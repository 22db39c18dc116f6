using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

namespace webCalcularRecebimentoVALVAREX.Tests;

/// <summary>
/// Starts the page with the README's command (start.sh: Mono's FastCGI server behind nginx) once
/// for all tests, and stops both when they are done.
/// </summary>
public sealed class Servidor : IDisposable
{
    /// <summary>
    /// Every GET and POST targets this address, including the readiness poll.
    /// </summary>
    public const string Url = "http://127.0.0.1:8080/Default.aspx";
    /// <summary>
    /// Shared by the fixture and every Pagina the tests create.
    /// </summary>
    public readonly HttpClient Http = new();
    private readonly Process processo;

    public Servidor()
    {
        // Climbs four directories from the test output folder to reach the folder that holds
        // start.sh.
        var raiz = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        processo = Process.Start(new ProcessStartInfo("bash", Path.Combine(raiz, "start.sh")) { WorkingDirectory = raiz })!;
        // Polls up to three minutes; the loop's third clause sleeps 500 ms after each failed try.
        for (var limite = DateTime.Now.AddMinutes(3); DateTime.Now < limite; Thread.Sleep(500))
        {
            try
            {
                // Using .Result wraps connection errors in AggregateException, which is caught so
                // a refused connection just retries, as does any non-200 status.
                if (Http.GetAsync(Url).Result.StatusCode == HttpStatusCode.OK) return;
            }
            catch (AggregateException) { }
            // Once the script's process has ended, waiting stops and the constructor fails at
            // once.
            if (processo.HasExited) break;
        }
        // A throwing constructor returns no object for xUnit to dispose, so whatever was started
        // is killed here first.
        Dispose();
        throw new InvalidOperationException("the page did not start");
    }

    /// <summary>
    /// Kills bash together with every process descended from it.
    /// </summary>
    public void Dispose() => processo.Kill(entireProcessTree: true);
}

/// <summary>One answer of the page, and the form posted back from it as a browser would.</summary>
public sealed class Pagina(HttpClient http, HttpStatusCode status, string html)
{
    public HttpStatusCode Status => status;

    public static Pagina Abrir(HttpClient http)
    {
        var resposta = http.GetAsync(Servidor.Url).Result;
        return new Pagina(http, resposta.StatusCode, resposta.Content.ReadAsStringAsync().Result);
    }

    /// <summary>Posts every hidden and text field back, with the given ones changed or added.</summary>
    public Pagina Enviar(params (string Nome, string Valor)[] campos)
    {
        var form = new Dictionary<string, string>();
        // Later inputs with the same name overwrite earlier ones; nameless inputs and other types
        // are skipped, and a missing value becomes "".
        foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
        {
            var tipo = Atributo(input.Value, "type");
            var nome = Atributo(input.Value, "name");
            if (nome != null && (tipo == "hidden" || tipo == "text")) form[nome] = Atributo(input.Value, "value") ?? "";
        }
        // Applied last so the given fields win over page values; names absent from the page are
        // added.
        foreach (var (nome, valor) in campos) form[nome] = valor;
        var resposta = http.PostAsync(Servidor.Url, new FormUrlEncodedContent(form)).Result;
        return new Pagina(http, resposta.StatusCode, resposta.Content.ReadAsStringAsync().Result);
    }

    /// <summary>
    /// Naming the box in __EVENTTARGET makes the server treat the post as raised by that text box.
    /// </summary>
    public Pagina Digitar(string valorTitulo) => Enviar(("txtValorTitulo", valorTitulo), ("__EVENTTARGET", "txtValorTitulo"));

    /// <summary>
    /// A submit button counts as pressed when its name is in the posted form, so it is appended
    /// with the value x.
    /// </summary>
    public Pagina Pressionar(string botao, params (string Nome, string Valor)[] campos) => Enviar([.. campos, (botao, "x")]);

    /// <summary>
    /// Takes the first input whose id matches exactly; a missing box or value yields "", and
    /// entities such as &amp;amp; are decoded.
    /// </summary>
    public string Caixa(string id) =>
        WebUtility.HtmlDecode(Atributo(Regex.Match(html, $"<input[^>]*id=\"{id}\"[^>]*>").Value, "value") ?? "");

    /// <summary>The data rows of a grid, cell texts in column order, and whether each is yellow.</summary>
    public List<(string[] Celulas, bool Amarela)> Linhas(string grid)
    {
        // No match yields an empty string, and then no rows.
        var tabela = Regex.Match(html, $"<table[^>]*id=\"{grid}\".*?</table>", RegexOptions.Singleline).Value;
        // Rows without td cells, such as header rows, are dropped; cells are decoded, non-breaking
        // spaces become spaces and are trimmed, so a cell holding only &nbsp; reads as "".
        return Regex.Matches(tabela, "<tr([^>]*)>(.*?)</tr>", RegexOptions.Singleline)
            .Where(tr => tr.Groups[2].Value.Contains("<td"))
            .Select(tr => (Regex.Matches(tr.Groups[2].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline)
                    .Select(td => WebUtility.HtmlDecode(td.Groups[1].Value).Replace('\u00a0', ' ').Trim()).ToArray(),
                tr.Groups[1].Value.Contains("background-color:Yellow")))
            .ToList();
    }

    /// <summary>
    /// Invariant culture reads "." as the decimal point, so "7.50" gives 7.50; an empty string
    /// throws.
    /// </summary>
    public static decimal Numero(string texto) => decimal.Parse(texto, CultureInfo.InvariantCulture);

    private static string? Atributo(string tag, string nome)
    {
        // The leading \s keeps "name" from matching inside "data-name"; only double-quoted values
        // are found, and the first match wins.
        var m = Regex.Match(tag, $"\\s{nome}=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }
}
