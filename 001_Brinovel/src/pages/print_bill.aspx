<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_bill.aspx.cs" Inherits="pages_print_bill" %>
<%@ Register Src="~/userControls/bill_print.ascx" TagPrefix="uc1" TagName="bill_print" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:bill_print runat="server" ID="uc_test" />
</asp:Content>
