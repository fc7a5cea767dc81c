<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_inv_check.aspx.cs" Inherits="pages_print_inv_check" %>
<%@ Register Src="~/userControls/inv_check_print.ascx" TagPrefix="uc1" TagName="inv_check_print" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:inv_check_print runat="server" ID="uc_test" />
</asp:Content>
