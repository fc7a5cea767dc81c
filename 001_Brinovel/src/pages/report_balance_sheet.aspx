<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_balance_sheet.aspx.cs" Inherits="pages_report_balance_sheet" %>





<%@ Register Src="~/userControls/balance_sheet.ascx" TagPrefix="uc1" TagName="balance_sheet" %>





<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
     <uc1:balance_sheet runat="server" ID="uc_test" />
  </asp:Content>
