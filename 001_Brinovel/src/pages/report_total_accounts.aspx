<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_total_accounts.aspx.cs" Inherits="pages_report_total_accounts" %>
<%@ Register Src="~/userControls/total_accounts.ascx" TagPrefix="uc1" TagName="total_accounts" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:total_accounts runat="server" ID="uc_test" />
 
</asp:Content>
