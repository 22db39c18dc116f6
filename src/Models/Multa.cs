/*
 * One payment component: its amount, its 25% and 75% shares, and the _PM cent flag; serializable
 * so it can be kept in ViewState.
 */
using System;
using System.Web;

namespace webCalcularRecebimentoVALVAREX.Models
{
    [Serializable]
    public class Multa
    {
        public decimal _Valor { get; set; }
        public decimal _25 { get; set; }
        public decimal _75 { get; set; }
        public int _PM { get; set; }
        public Multa() { }
    }
}
