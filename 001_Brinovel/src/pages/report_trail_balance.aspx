<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_trail_balance.aspx.cs" Inherits="pages_report_trail_balance" %>
<%@ Register Src="~/userControls/trail_balance.ascx" TagPrefix="uc1" TagName="trail_balance" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:trail_balance runat="server" ID="uc_test" />
</asp:Content>
