<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_account.aspx.cs" Inherits="pages_print_account" %>
<%@ Register Src="~/userControls/account_print.ascx" TagPrefix="uc1" TagName="account_print" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:account_print runat="server" ID="uc_test" />
</asp:Content>
