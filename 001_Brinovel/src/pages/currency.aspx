<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="currency.aspx.cs" Inherits="pages_currency" %>
<%@ Register Src="~/userControls/currency.ascx" TagPrefix="uc1" TagName="currency" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:currency runat="server" ID="uc_test" />
</asp:Content>
