<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_bills.aspx.cs" Inherits="pages_report_bills" %>



<%@ Register Src="~/userControls/bills_list.ascx" TagPrefix="uc1" TagName="bills_list" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:bills_list runat="server" ID="uc_test" />
 
</asp:Content>
