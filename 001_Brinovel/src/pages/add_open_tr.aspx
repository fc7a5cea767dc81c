<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_open_tr.aspx.cs" Inherits="pages_add_open_tr" %>
<%@ Register Src="~/userControls/transactions/opening.ascx" TagPrefix="uc1" TagName="opening" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:opening runat="server" ID="uc_test" />
</asp:Content>
