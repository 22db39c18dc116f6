/*
 * One saved payment: a description, four components, the 25%/75% split and _PM flag of their
 * summed amount, and Soma, the plain total; serializable so it can be kept in ViewState.
 */
using System;
using System.Web;

namespace webCalcularRecebimentoVALVAREX.Models
{
    [Serializable]
    public class Recebimento
    {
        public string Descricao { get; set; }
        public Valor Valor { get; set; }
        public Multa Multa { get; set; }
        public Juros Juros { get; set; }
        public Correcao Correcao { get; set; }
        public decimal _25 { get; set; }
        public decimal _75 { get; set; }
        public int _PM { get; set; }
        public decimal Soma { get; set; }
        public Recebimento() { }
    }
}
