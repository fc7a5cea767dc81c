<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="account_tree2.aspx.cs" Inherits="pages_account_tree2" %>
<%@ Register Src="~/userControls/account_tree2.ascx" TagPrefix="uc1" TagName="account_tree2" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:account_tree2 runat="server" ID="uc_test" />
 
  </asp:Content>
