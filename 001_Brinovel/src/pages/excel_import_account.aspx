<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="excel_import_account.aspx.cs" Inherits="pages_excel_import_account" %>
<%@ Register Src="~/userControls/excel_import_account.ascx" TagPrefix="uc1" TagName="excel_import_account" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:excel_import_account runat="server" ID="uc_test" />
</asp:Content>
