<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_customer_details.aspx.cs" Inherits="pages_report_customer_details" %>



<%@ Register Src="~/userControls/customer_details_list.ascx" TagPrefix="uc1" TagName="customer_details_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:customer_details_list runat="server" ID="uc_test" />
 
  </asp:Content>
