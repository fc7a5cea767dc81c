<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="excel_import.aspx.cs" Inherits="pages_excel_import" %>
<%@ Register Src="~/userControls/excel_import.ascx" TagPrefix="uc1" TagName="excel_import" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
    <uc1:excel_import runat="server" ID="uc_test" />
</asp:Content>
