<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_items_details.aspx.cs" Inherits="pages_report_items_details" %>
<%@ Register Src="~/userControls/items_balance_details.ascx" TagPrefix="uc1" TagName="items_balance_details" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:items_balance_details runat="server" ID="uc_test" />
</asp:Content>
