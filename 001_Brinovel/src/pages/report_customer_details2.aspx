<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_customer_details2.aspx.cs" Inherits="pages_report_customer_details2" %>





<%@ Register Src="~/userControls/customer_details_cash.ascx" TagPrefix="uc1" TagName="customer_details_cash" %>





<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:customer_details_cash runat="server" ID="uc_test" />
 
  </asp:Content>
