/*
 * The title amount, its 25%/75% split and its list of payments, all kept together in the page's
 * ViewState.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace webCalcularRecebimentoVALVAREX.Models
{
    [Serializable]
    public class Titulo
    {
        public decimal Valor { get; set; }
        public decimal _25 { get; set; }
        public decimal _75 { get; set; }
        public List<Recebimento> LstRecebimento { get; set; }
    }
}
