<%@ Application Language="C#" CodeBehind="Global.asax.cs" Inherits="webCalcularRecebimentoVALVAREX.Global" %>
