/*
 * Runs end-to-end tests against the page through the Servidor fixture, which xUnit creates once
 * for this class. Each test opens a fresh page with a GET and then chains posts, and each post
 * returns a new Pagina built from the reply. So each step works from the fields the previous reply
 * rendered. Grid rows are checked with Linha, which compares the label cells as text and the
 * amount cells as numbers.
 */
using System.Net;
using Xunit;
using static webCalcularRecebimentoVALVAREX.Tests.Pagina;

namespace webCalcularRecebimentoVALVAREX.Tests;

/// <summary>
/// Drives the page over HTTP as a browser would. Expected amounts are worked out by hand from the
/// rules in Default.aspx.cs; they are compared as numbers, so 2.5 and 2.50 are the same.
/// </summary>
public class PaginaTests(Servidor servidor) : IClassFixture<Servidor>
{
    /// <summary>
    /// The payment input boxes, expected empty on first load and after saving or clearing.
    /// </summary>
    private static readonly string[] Caixas = ["txtRecDescricao", "txtRecValor", "txtRecMulta", "txtRecJuros", "txtRecCorrecao"];

    private Pagina Abrir() => Pagina.Abrir(servidor.Http);

    /// <summary>
    /// Juros and correcao are not passed, so they post whatever the page last rendered in them.
    /// </summary>
    private static Pagina Salvar(Pagina pagina, string descricao, string valor, string multa = "") =>
        pagina.Pressionar("btnRecebimentoSalvar", ("txtRecDescricao", descricao), ("txtRecValor", valor), ("txtRecMulta", multa));

    /// <summary>Checks one grid row: ID, DESCRICAO, TAXA, VALOR, _25, _75 and _PM.</summary>
    private static void Linha((string[] Celulas, bool Amarela) linha, string id, string descricao, string taxa, decimal valor, decimal _25, decimal _75, decimal _PM)
    {
        var c = linha.Celulas;
        // ID, description and part name are compared as text.
        Assert.Equal([id, descricao, taxa], c[..3]);
        // All cells from the fourth on are parsed, so a row with more or fewer than seven cells
        // fails here.
        Assert.Equal([valor, _25, _75, _PM], c[3..].Select(Numero));
        // Only TOTAL rows may carry the yellow background.
        Assert.Equal(taxa == "TOTAL", linha.Amarela);
    }

    [Fact]
    public void AbrirPagina_SemRecebimentos()
    {
        var pagina = Abrir();
        Assert.Equal(HttpStatusCode.OK, pagina.Status);
        Assert.All(Caixas, caixa => Assert.Equal("", pagina.Caixa(caixa)));
        // Header rows are dropped by Linhas, so a grid with no data yields an empty list.
        Assert.Empty(pagina.Linhas("grdRecebimento"));
        Assert.Empty(pagina.Linhas("grdTotal"));
    }

    [Fact]
    public void DividirTitulo_E_CaixaVazia()
    {
        // 100.03 × 0.25 = 25.0075, cut to 25.00; the 75% share 75.03 is what remains of 100.03.
        var pagina = Abrir().Digitar("100.03");
        Assert.Equal(25.00m, Numero(pagina.Caixa("txt25Titulo")));
        Assert.Equal(75.03m, Numero(pagina.Caixa("txt75Titulo")));

        // An empty title is treated as zero, not as an error.
        pagina = pagina.Digitar("");
        Assert.Equal(0m, Numero(pagina.Caixa("txt25Titulo")));
        Assert.Equal(0m, Numero(pagina.Caixa("txt75Titulo")));
    }

    [Fact]
    public void SalvarRecebimento_MoveUmCentavo_E_MostraTotalAmarelo()
    {
        // On its own, 0.03 splits as 0.00 and 0.03 with _PM 1, as the MULTA row shows. The VALOR
        // row instead expects one cent moved to the 25% share, marked by _PM 2. TOTAL sums the
        // four rows: 0.01, 0.05 and 3.
        var pagina = Salvar(Abrir(), "parcela 1", "0.03", "0.03");
        var linhas = pagina.Linhas("grdRecebimento");
        // Each payment adds five rows: four parts and TOTAL.
        Assert.Equal(5, linhas.Count);
        Linha(linhas[0], "0", "parcela 1", "VALOR", 0.03m, 0.01m, 0.02m, 2);
        Linha(linhas[1], "0", "parcela 1", "MULTA", 0.03m, 0.00m, 0.03m, 1);
        Linha(linhas[2], "0", "parcela 1", "JUROS", 0, 0, 0, 0);
        Linha(linhas[3], "0", "parcela 1", "CORRECAO", 0, 0, 0, 0);
        Linha(linhas[4], "0", "parcela 1", "TOTAL", 0.06m, 0.01m, 0.05m, 3);
        Assert.All(Caixas, caixa => Assert.Equal("", pagina.Caixa(caixa)));

        // The second payment's cent is moved in its own parts; the first payment keeps its split.
        linhas = Salvar(pagina, "parcela 2", "0.03", "0.03").Linhas("grdRecebimento");
        // The ID counts payments from 0.
        Assert.Equal(10, linhas.Count);
        Assert.All(linhas[5..], l => Assert.Equal(["1", "parcela 2"], l.Celulas[..2]));
        Linha(linhas[4], "0", "parcela 1", "TOTAL", 0.06m, 0.01m, 0.05m, 3);
        Linha(linhas[9], "1", "parcela 2", "TOTAL", 0.06m, 0.01m, 0.05m, 3);
    }

    [Fact]
    public void Calcular_MoveCentavoParaO25_E_AcrescentaTotalGeral()
    {
        var pagina = Abrir().Digitar("100.03").Pressionar("btnCalcular");
        Assert.Equal(HttpStatusCode.OK, pagina.Status);
        // Calculating with no payments leaves the totals grid without rows.
        Assert.Empty(pagina.Linhas("grdTotal"));

        // Saved alone, 10.01 splits as 2.50, 7.51 with _PM 1. After calculating, the VALOR row
        // expects 2.51, 7.50 with _PM 2, and a sixth row holds the general total.
        var linhas = Salvar(pagina, "", "10.01").Pressionar("btnCalcular").Linhas("grdTotal");
        Assert.Equal(6, linhas.Count);
        Linha(linhas[0], "0", "", "VALOR", 10.01m, 2.51m, 7.50m, 2);
        Linha(linhas[4], "0", "", "TOTAL", 10.01m, 2.51m, 7.50m, 2);
        // The general total row leaves its label cells and _PM blank and fills only the two
        // shares.
        Assert.Equal(["", "", "", ""], linhas[5].Celulas[..4]);
        Assert.Equal([2.51m, 7.50m], linhas[5].Celulas[4..6].Select(Numero));
        Assert.Equal("", linhas[5].Celulas[6]);

        // A second click with no new payment finds the gap closed and moves no further cent.
        pagina = Abrir().Digitar("0.08").Pressionar("btnRecebimentoSalvar",
            ("txtRecValor", "0.01"), ("txtRecMulta", "0.01"), ("txtRecJuros", "0.01"), ("txtRecCorrecao", "0.01"));
        // [^1] takes the general total row. Four 0.01 parts each split as 0.00 and 0.01. The
        // expected 25% total 0.02 equals the quarter of the 0.08 title, and the 75% total is what
        // remains of the 0.04 received.
        var total = pagina.Pressionar("btnCalcular").Pressionar("btnCalcular").Linhas("grdTotal")[^1];
        Assert.Equal([0.02m, 0.02m], total.Celulas[4..6].Select(Numero));
    }

    [Fact]
    public void Limpar_EsvaziaGrades_E_MantemValorDoTitulo()
    {
        var pagina = Salvar(Abrir().Digitar("100.03"), "parcela 1", "10.01").Pressionar("btnCalcular");
        Assert.NotEmpty(pagina.Linhas("grdTotal"));

        // A value is typed into txtRecValor so the test shows that clearing also empties it.
        pagina = pagina.Pressionar("btnLimpar", ("txtRecValor", "5"));
        Assert.Empty(pagina.Linhas("grdRecebimento"));
        Assert.Empty(pagina.Linhas("grdTotal"));
        Assert.All(Caixas, caixa => Assert.Equal("", pagina.Caixa(caixa)));
        Assert.Equal("100.03", pagina.Caixa("txtValorTitulo"));
    }

    /// <summary>An exact split leaves _PM at 0; a dropped fraction of a cent goes to the 75% share with _PM 1.</summary>
    [Theory]
    [InlineData("10.00", 2.50, 7.50, 0)]
    [InlineData("10.01", 2.50, 7.51, 1)]
    public void SalvarRecebimento_DivisaoExataOuInexata(string valor, decimal _25, decimal _75, decimal _PM)
    {
        // 10.00 × 0.25 = 2.50 exactly, so _PM is 0; 10.01 × 0.25 = 2.5025, cut to 2.50, leaves
        // 7.51 with _PM 1.
        var linhas = Salvar(Abrir(), "", valor).Linhas("grdRecebimento");
        // Only the amount is filled, so the VALOR and TOTAL rows carry the same numbers.
        Linha(linhas[0], "0", "", "VALOR", Numero(valor), _25, _75, _PM);
        Linha(linhas[4], "0", "", "TOTAL", Numero(valor), _25, _75, _PM);
    }
}
