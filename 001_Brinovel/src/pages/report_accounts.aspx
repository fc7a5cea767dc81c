<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_accounts.aspx.cs" Inherits="pages_report_accounts" %>
<%@ Register Src="~/userControls/account_list.ascx" TagPrefix="uc1" TagName="account_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:account_list runat="server" ID="uc_test" />
 
</asp:Content>
