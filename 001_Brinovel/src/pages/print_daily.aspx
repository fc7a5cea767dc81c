<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="print_daily.aspx.cs" Inherits="pages_print_daily" %>



<%@ Register Src="~/userControls/daily_print.ascx" TagPrefix="uc1" TagName="daily_print" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:daily_print runat="server" ID="uc_test" />
 
</asp:Content>
