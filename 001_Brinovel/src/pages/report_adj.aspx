<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_adj.aspx.cs" Inherits="pages_report_adj" %>
<%@ Register Src="~/userControls/adj_list.ascx" TagPrefix="uc1" TagName="adj_list" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:adj_list runat="server" ID="uc_test" />
</asp:Content>
