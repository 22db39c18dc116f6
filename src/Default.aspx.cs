/*
 * Splits a title amount and a list of payments into 25% and 75% shares in whole cents, and moves
 * cents between the two sides when truncation leaves one over. Page_Load puts an empty Titulo into
 * ViewState["Titulo"] on the first request, and every later handler reads it back from there.
 * btnRecebimentoSalvar_Click splits each payment component with RetornarPercentuais, evens out the
 * new payment with CorrigirValores, and builds the grid table with ConverterListaRecebimentos,
 * keeping it as ViewState["dtt"]. btnCalcular_Click reads that table, compares the payments' 25%
 * shares with the title's 25% share, and moves cents from the 75% side to close the gap. A _PM of
 * 1 marks a component whose 75% share holds a leftover cent that may still move, and moving that
 * cent raises _PM to 2.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using webCalcularRecebimentoVALVAREX.Models;

namespace webCalcularRecebimentoVALVAREX
{

    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Runs its setup on the first request only, so postbacks keep whatever Titulo and grid
        /// state the handlers have stored.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Models.Titulo titulo = new Titulo();
                // LstRecebimento starts as an empty list so btnRecebimentoSalvar_Click can append
                // to it without a null check.
                titulo.LstRecebimento = new List<Recebimento>();
                grdRecebimento.DataSource = titulo.LstRecebimento;
                grdRecebimento.DataBind();
                ViewState["Titulo"] = titulo;
                txtRecDescricao.Text = "";
                txtRecJuros.Text = "";
                txtRecMulta.Text = "";
                txtRecValor.Text = "";
                txtRecCorrecao.Text = "";
            }
        }

        /// <summary>
        /// The 25% share is truncated to cents and the 75% share is the plain remainder, so 10.05
        /// gives 2.51 and 7.54, and digits past the cent stay in the 75% share: 10.057 gives 2.51
        /// and 7.547. An empty box counts as zero.
        /// </summary>
        protected void txtValorTitulo_TextChanged(object sender, EventArgs e)
        {
            decimal valor, valor25, valor75;
            valor = Convert.ToDecimal(txtValorTitulo.Text == string.Empty ? "0" : txtValorTitulo.Text);
            valor25 = SignificantTruncate(Math.Truncate(valor * 100) / 100 * 0.25M, 2);
            valor75 = valor - valor25;
            txt25Titulo.Text = valor25.ToString();
            txt75Titulo.Text = valor75.ToString();
            Titulo titulo = (Titulo)ViewState["Titulo"];
            titulo._25 = valor25;
            titulo._75 = valor75;
            titulo.Valor = valor;
            ViewState["Titulo"] = titulo;
        }

        /// <summary>
        /// Cuts num to significantDigits decimal places toward zero, without rounding: 2.5125 with
        /// 2 gives 251.25, truncated to 251, then 2.51. The power of ten is computed as a double
        /// and then converted to decimal.
        /// </summary>
        public static decimal SignificantTruncate(decimal num, int significantDigits)
        {
            decimal factor = Convert.ToDecimal(Math.Pow(10, significantDigits));
            return Math.Truncate(num * factor) / factor;
        }
        protected void btnRecebimentoNovo_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Each empty input counts as zero. The new payment is appended to the stored Titulo before
        /// its table is rebuilt, so the grid always shows every saved payment.
        /// </summary>
        protected void btnRecebimentoSalvar_Click(object sender, EventArgs e)
        {
            decimal correcao = Convert.ToDecimal(txtRecCorrecao.Text == string.Empty ? "0" : txtRecCorrecao.Text);
            decimal juros = Convert.ToDecimal(txtRecJuros.Text == string.Empty ? "0" : txtRecJuros.Text);
            decimal multa = Convert.ToDecimal(txtRecMulta.Text == string.Empty ? "0" : txtRecMulta.Text);
            decimal valor = Convert.ToDecimal(txtRecValor.Text == string.Empty ? "0" : txtRecValor.Text);
            Models.Recebimento entity = new Models.Recebimento();
            entity.Descricao = txtRecDescricao.Text;
            decimal valorTotal = correcao + juros + multa + valor;
            decimal _25, _75; int _PM;
            // The split of the summed amount is the target for the new payment's 25% share. The
            // components are split separately below and can fall short of it, because each one
            // truncates down.
            RetornarPercentuais(valorTotal, out _25, out _75, out _PM);
            entity._25 = _25;
            entity._75 = _75;
            entity._PM = _PM;

            entity.Correcao = new Correcao();
            entity.Correcao._Valor = correcao;
            RetornarPercentuais(entity.Correcao._Valor, out _25, out _75, out _PM);
            entity.Correcao._25 = _25;
            entity.Correcao._75 = _75;
            entity.Correcao._PM = _PM;

            entity.Juros = new Juros();
            entity.Juros._Valor = juros;
            RetornarPercentuais(entity.Juros._Valor, out _25, out _75, out _PM);
            entity.Juros._25 = _25;
            entity.Juros._75 = _75;
            entity.Juros._PM = _PM;

            entity.Multa = new Multa();
            entity.Multa._Valor = multa;
            RetornarPercentuais(entity.Multa._Valor, out _25, out _75, out _PM);
            entity.Multa._25 = _25;
            entity.Multa._75 = _75;
            entity.Multa._PM = _PM;

            entity.Valor = new Valor();
            entity.Valor._Valor = valor;
            RetornarPercentuais(entity.Valor._Valor, out _25, out _75, out _PM);
            entity.Valor._25 = _25;
            entity.Valor._75 = _75;
            entity.Valor._PM = _PM;

            // Soma is the plain sum of the four amounts, the same value as valorTotal.
            entity.Soma = entity.Valor._Valor + entity.Correcao._Valor + entity.Juros._Valor + entity.Multa._Valor;

            Models.Titulo titulo = (Models.Titulo)ViewState["Titulo"];
            titulo.LstRecebimento.Add(entity);
            ViewState["Titulo"] = titulo;
            // Sums of the component shares before correction. With every component at 0.01, the
            // total 0.04 splits to 0.01/0.03, but each component splits to 0.00/0.01, so soma25 is
            // 0.00 against a target of 0.01.
            var soma25 = entity.Valor._25 + entity.Correcao._25 + entity.Juros._25 + entity.Multa._25;
            var soma75 = entity.Valor._75 + entity.Correcao._75 + entity.Juros._75 + entity.Multa._75;

            // Corrects the new payment only, the last in the list, so earlier payments keep
            // their split.
            titulo.LstRecebimento = CorrigirValores(titulo.LstRecebimento, entity._25, soma25, entity._75, soma75);

            // The table is kept in ViewState as "dtt" because btnCalcular_Click reads its TOTAL
            // rows.
            var dtt = ConverterListaRecebimentos(titulo.LstRecebimento);
            grdRecebimento.DataSource = dtt;
            grdRecebimento.DataBind();
            ViewState["dtt"] = dtt;

            txtRecDescricao.Text = "";
            txtRecJuros.Text = "";
            txtRecMulta.Text = "";
            txtRecValor.Text = "";
            txtRecCorrecao.Text = "";
        }
        /// <summary>
        /// Works on the last payment in lst only, which the caller has just added, so lst is never
        /// empty here. Components are tried in the order Valor, Multa, Juros, Correcao. Only a
        /// component with _PM 1 lends a cent: the cent moves from its 75% to its 25% share and _PM
        /// rises to 2. The list is changed in place and returned.
        /// </summary>
        private List<Recebimento> CorrigirValores(List<Recebimento> lst, decimal valor25Taxa, decimal soma25, decimal valor75Taxa, decimal soma75)
        {
            for (int i = lst.Count - 1; i < lst.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Checked before each component, so cents stop moving as soon as the sums
                    // match. Continuing the example of every component at 0.01, Valor lends one
                    // cent and becomes 0.01/0.00, while the other three keep 0.00/0.01.
                    if (valor25Taxa != soma25 || valor75Taxa != soma75)
                    {
                        if (j == 0 && lst[i].Valor._PM == 1)
                        {
                            lst[i].Valor._25 = lst[i].Valor._25 + 0.01M;
                            lst[i].Valor._75 = lst[i].Valor._75 - 0.01M;
                            lst[i].Valor._PM = lst[i].Valor._PM + 1;
                            soma25 += 0.01M;
                            soma75 -= 0.01M;
                        }
                        if (j == 1 && lst[i].Multa._PM == 1)
                        {
                            lst[i].Multa._25 = lst[i].Multa._25 + 0.01M;
                            lst[i].Multa._75 = lst[i].Multa._75 - 0.01M;
                            lst[i].Multa._PM = lst[i].Multa._PM + 1;
                            soma25 += 0.01M;
                            soma75 -= 0.01M;
                        }
                        if (j == 2 && lst[i].Juros._PM == 1)
                        {
                            lst[i].Juros._25 = lst[i].Juros._25 + 0.01M;
                            lst[i].Juros._75 = lst[i].Juros._75 - 0.01M;
                            lst[i].Juros._PM = lst[i].Juros._PM + 1;
                            soma25 += 0.01M;
                            soma75 -= 0.01M;
                        }
                        if (j == 3 && lst[i].Correcao._PM == 1)
                        {
                            lst[i].Correcao._25 = lst[i].Correcao._25 + 0.01M;
                            lst[i].Correcao._75 = lst[i].Correcao._75 - 0.01M;
                            lst[i].Correcao._PM = lst[i].Correcao._PM + 1;
                            soma25 += 0.01M;
                            soma75 -= 0.01M;
                        }
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Flattens the payments into a table with five rows each: VALOR, MULTA, JUROS, CORRECAO
        /// and a TOTAL row, all carrying the payment's position in the list as ID.
        /// </summary>
        private DataTable ConverterListaRecebimentos(List<Recebimento> lst)
        {
            var Dt = new DataTable();
            Dt.Columns.Add("ID", typeof(int));
            Dt.Columns.Add("DESCRICAO", typeof(string));
            Dt.Columns.Add("TAXA", typeof(string));
            Dt.Columns.Add("VALOR", typeof(decimal));
            Dt.Columns.Add("_25", typeof(decimal));
            Dt.Columns.Add("_75", typeof(decimal));
            Dt.Columns.Add("_PM", typeof(decimal));
            // id is the payment's index in lst and links its five rows.
            int id = 0;
            foreach (var item in lst)
            {
                DataRow dr = Dt.NewRow();
                dr["ID"] = id;
                dr["DESCRICAO"] = item.Descricao;
                dr["TAXA"] = "VALOR";
                dr["VALOR"] = item.Valor._Valor;
                dr["_25"] = item.Valor._25;
                dr["_75"] = item.Valor._75;
                dr["_PM"] = item.Valor._PM;
                Dt.Rows.Add(dr);

                dr = Dt.NewRow();
                dr["ID"] = id;
                dr["DESCRICAO"] = item.Descricao;
                dr["TAXA"] = "MULTA";
                dr["VALOR"] = item.Multa._Valor;
                dr["_25"] = item.Multa._25;
                dr["_75"] = item.Multa._75;
                dr["_PM"] = item.Multa._PM;
                Dt.Rows.Add(dr);

                dr = Dt.NewRow();
                dr["ID"] = id;
                dr["DESCRICAO"] = item.Descricao;
                dr["TAXA"] = "JUROS";
                dr["VALOR"] = item.Juros._Valor;
                dr["_25"] = item.Juros._25;
                dr["_75"] = item.Juros._75;
                dr["_PM"] = item.Juros._PM;
                Dt.Rows.Add(dr);

                dr = Dt.NewRow();
                dr["ID"] = id;
                dr["DESCRICAO"] = item.Descricao;
                dr["TAXA"] = "CORRECAO";
                dr["VALOR"] = item.Correcao._Valor;
                dr["_25"] = item.Correcao._25;
                dr["_75"] = item.Correcao._75;
                dr["_PM"] = item.Correcao._PM;
                Dt.Rows.Add(dr);

                dr = Dt.NewRow();
                dr["ID"] = id;
                dr["DESCRICAO"] = item.Descricao;
                dr["TAXA"] = "TOTAL";
                // id only rises after the TOTAL row is added, so these sums cover just the four
                // component rows of the current payment. The TOTAL row's _PM is the sum of the
                // four flags.
                dr["VALOR"] = Dt.AsEnumerable().Where(r => r.Field<int>("ID") == id).Sum(r => r.Field<decimal>("VALOR"));
                dr["_25"] = Dt.AsEnumerable().Where(r => r.Field<int>("ID") == id).Sum(r => r.Field<decimal>("_25"));
                dr["_75"] = Dt.AsEnumerable().Where(r => r.Field<int>("ID") == id).Sum(r => r.Field<decimal>("_75"));
                dr["_PM"] = Dt.AsEnumerable().Where(r => r.Field<int>("ID") == id).Sum(r => r.Field<decimal>("_PM"));
                Dt.Rows.Add(dr);
                id = id + 1;
            }
            return Dt;
        }
        /// <summary>
        /// Truncates valor to cents and then splits it: the 25% share is truncated down and the 75%
        /// share takes any leftover cent, so the two add back to the truncated value. For 10.05 the
        /// exact 25% share is 2.5125, truncated to 2.51, so _PM is 1 and the 75% share is 7.53 plus
        /// 0.01, giving 7.54. For 10.00 the shares are 2.50 and 7.50 with _PM 0.
        /// </summary>
        private void RetornarPercentuais(decimal valor, out decimal _25, out decimal _75, out int _PM)
        {
            var valor2 = Math.Truncate(valor * 100) / 100 * 0.25M;
            var valor7 = Math.Truncate(valor * 100) / 100 * 0.75M;
            _25 = SignificantTruncate(valor2, 2);
            _PM = 0;
            // For positive amounts this holds only when the cent count is not a multiple of four,
            // because the 25% share then has digits past the cent.
            if (_25 < valor2)
            {
                _PM = 1;
                _75 = SignificantTruncate(valor7, 2) + 0.01M;
            }
            else
            {
                _PM = 0;
                _75 = SignificantTruncate(valor7, 2);
            }
        }
        /// <summary>
        /// Replaces the stored Titulo with an empty one and the stored table with an empty
        /// DataTable, then empties both grids and the payment inputs. The title amount boxes are
        /// left as they are.
        /// </summary>
        protected void btnLimpar_Click(object sender, EventArgs e)
        {
            Titulo titulo = new Titulo();
            titulo.LstRecebimento = new List<Recebimento>();
            ViewState["Titulo"] = titulo;
            ViewState["dtt"] = new DataTable();
            grdRecebimento.DataSource = titulo.LstRecebimento;
            grdRecebimento.DataBind();
            grdTotal.DataSource = titulo.LstRecebimento;
            grdTotal.DataBind();
            txtRecDescricao.Text = "";
            txtRecJuros.Text = "";
            txtRecMulta.Text = "";
            txtRecValor.Text = "";
            txtRecCorrecao.Text = "";
        }
        /// <summary>
        /// Any exception, such as no table stored under "dtt" yet or an unreadable title amount, is
        /// caught and leaves grdTotal as it was.
        /// </summary>
        protected void btnCalcular_Click(object sender, EventArgs e)
        {
            try
            {
                DataTable dtt = (DataTable)ViewState["dtt"];
                // Sums the 25% and 75% shares from the TOTAL rows of the stored table, which
                // already include any cents moved by earlier clicks.
                decimal total25 = dtt.AsEnumerable().Where(r => r.Field<string>("TAXA") == "TOTAL").Sum(r => r.Field<decimal>("_25"));
                decimal total75 = dtt.AsEnumerable().Where(r => r.Field<string>("TAXA") == "TOTAL").Sum(r => r.Field<decimal>("_75"));
                decimal valor, valor25, valor75;
                valor = Convert.ToDecimal(txtValorTitulo.Text == string.Empty ? "0" : txtValorTitulo.Text);
                // Splits the title amount the same way as txtValorTitulo_TextChanged.
                valor25 = SignificantTruncate(Math.Truncate(valor * 100) / 100 * 0.25M, 2);
                valor75 = valor - valor25;
                Titulo titulo = (Titulo)ViewState["Titulo"];
                titulo._25 = valor25;
                titulo._75 = valor75;
                titulo.Valor = valor;
                // sub is how far the payments' 25% shares fall short of the title's share, and at
                // zero or below no cent moves. Take two payments of Valor 0.02 each: every 25%
                // share truncates to 0.00, while a title of 0.04 has a 25% share of 0.01, so sub
                // is 0.01.
                decimal sub = titulo._25 - total25;
                decimal sub75 = 0.00M;
                if (sub>0)
                {
                    // Runs a single pass, because the break after the foreach always ends the
                    // loop. Each payment lends at most one cent, taken from the first of Valor,
                    // Multa, Juros and Correcao with _PM 1, and the pass stops once the cents
                    // counted in sub75 reach sub. In the example, the first payment's Valor
                    // becomes 0.01/0.01 with _PM 2 and the pass ends.
                    while (true)
                    {
                        foreach (var item in titulo.LstRecebimento)
                        {
                            if (item.Valor._PM == 1)
                            {
                                item.Valor._25 = item.Valor._25 + 0.01M;
                                item.Valor._75 = item.Valor._75 - 0.01M;
                                item.Valor._PM = item.Valor._PM + 1;
                                sub75 += 0.01M;
                            }
                            else
                            if (item.Multa._PM == 1)
                            {
                                item.Multa._25 = item.Multa._25 + 0.01M;
                                item.Multa._75 = item.Multa._75 - 0.01M;
                                item.Multa._PM = item.Multa._PM + 1;
                                sub75 += 0.01M;
                            }
                            else
                            if (item.Juros._PM == 1)
                            {
                                item.Juros._25 = item.Juros._25 + 0.01M;
                                item.Juros._75 = item.Juros._75 - 0.01M;
                                item.Juros._PM = item.Juros._PM + 1;
                                sub75 += 0.01M;
                            }
                            else
                            if (item.Correcao._PM == 1)
                            {
                                item.Correcao._25 = item.Correcao._25 + 0.01M;
                                item.Correcao._75 = item.Correcao._75 - 0.01M;
                                item.Correcao._PM = item.Correcao._PM + 1;
                                sub75 += 0.01M;
                            }
                            if (sub75 >= sub)
                            {
                                break;
                            }
                        }
                        break;
                    }
                }
                // Rebuilt from the adjusted list, so the TOTAL rows reflect the moved cents. A copy
                // is stored before the grand-total row is added, so a second click measures the gap
                // against the moved cents.
                var dtt25 = ConverterListaRecebimentos(titulo.LstRecebimento);
                ViewState["dtt"] = dtt25.Copy();
                // These grand totals go into a last row that sets only _25 and _75 and has no
                // TAXA, so grdTotal_RowDataBound does not highlight it.
                decimal X25 = dtt25.AsEnumerable().Where(r => r.Field<string>("TAXA") == "TOTAL").Sum(r => r.Field<decimal>("_25"));
                decimal X75 = dtt25.AsEnumerable().Where(r => r.Field<string>("TAXA") == "TOTAL").Sum(r => r.Field<decimal>("_75"));
                DataRow dr = dtt25.NewRow();
                dr["_25"] = X25;
                dr["_75"] = X75;
                dtt25.Rows.Add(dr);
                grdTotal.DataSource = dtt25;
                grdTotal.DataBind();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Paints each data row yellow whose third cell reads "TOTAL"; that cell is the TAXA column
        /// when the grid shows the table's columns in order.
        /// </summary>
        protected void grdRecebimento_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells[2].Text == "TOTAL")
                {
                    e.Row.BackColor = System.Drawing.Color.Yellow;
                }
            }
        }
        /// <summary>
        /// Applies the same TOTAL highlighting to the grid of corrected totals.
        /// </summary>
        protected void grdTotal_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                if (e.Row.Cells[2].Text == "TOTAL")
                {
                    e.Row.BackColor = System.Drawing.Color.Yellow;
                }
            }
        }
    }
}
