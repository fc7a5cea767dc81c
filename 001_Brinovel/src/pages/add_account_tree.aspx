<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="add_account_tree.aspx.cs" Inherits="pages_add_account_tree" %>
<%@ Register Src="~/userControls/account_tree.ascx" TagPrefix="uc1" TagName="account_tree" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:account_tree runat="server" ID="uc_test" />
</asp:Content>
