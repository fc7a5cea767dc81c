<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_adj.aspx.cs" Inherits="pages_add_adj" %>
<%@ Register Src="~/userControls/adj_edit.ascx" TagPrefix="uc1" TagName="adj_edit" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
    <uc1:adj_edit runat="server" ID="uc_test" />
</asp:Content>
