<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="webCalcularRecebimentoVALVAREX.Default" %>

<!DOCTYPE html>
<html>
<head>
    <title>Calcular recebimento</title>
</head>
<body>
    <asp:Literal ID="menuUsuario" runat="server" />
    <form id="form1" runat="server">
        <asp:Label ID="Label1" runat="server" Text="Valor do título" AssociatedControlID="txtValorTitulo" />
        <asp:TextBox ID="txtValorTitulo" runat="server" AutoPostBack="true" OnTextChanged="txtValorTitulo_TextChanged" />
        <asp:Label ID="Label2" runat="server" Text="25%" AssociatedControlID="txt25Titulo" />
        <asp:TextBox ID="txt25Titulo" runat="server" />
        <asp:Label ID="Label3" runat="server" Text="75%" AssociatedControlID="txt75Titulo" />
        <asp:TextBox ID="txt75Titulo" runat="server" />
        <asp:Panel ID="pnl" runat="server">
            <asp:Label ID="Label7" runat="server" Text="Descrição" AssociatedControlID="txtRecDescricao" />
            <asp:TextBox ID="txtRecDescricao" runat="server" />
            <asp:Label ID="Label8" runat="server" Text="Valor" AssociatedControlID="txtRecValor" />
            <asp:TextBox ID="txtRecValor" runat="server" />
            <asp:Label ID="Label4" runat="server" Text="Multa" AssociatedControlID="txtRecMulta" />
            <asp:TextBox ID="txtRecMulta" runat="server" />
            <asp:Label ID="Label5" runat="server" Text="Juros" AssociatedControlID="txtRecJuros" />
            <asp:TextBox ID="txtRecJuros" runat="server" />
            <asp:Label ID="Label6" runat="server" Text="Correção" AssociatedControlID="txtRecCorrecao" />
            <asp:TextBox ID="txtRecCorrecao" runat="server" />
            <asp:Button ID="btnRecebimentoSalvar" runat="server" Text="Salvar" OnClick="btnRecebimentoSalvar_Click" />
        </asp:Panel>
        <asp:GridView ID="grdRecebimento" runat="server" OnRowDataBound="grdRecebimento_RowDataBound" />
        <asp:GridView ID="grdTotal" runat="server" OnRowDataBound="grdTotal_RowDataBound" />
        <asp:Button ID="btnCalcular" runat="server" Text="Calcular" OnClick="btnCalcular_Click" />
        <asp:Button ID="btnLimpar" runat="server" Text="Limpar" OnClick="btnLimpar_Click" />
    </form>
</body>
</html>
