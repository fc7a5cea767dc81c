<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="report_daily.aspx.cs" Inherits="pages_report_daily" %>
<%@ Register Src="~/userControls/daily_list.ascx" TagPrefix="uc1" TagName="daily_list" %>
<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:daily_list runat="server" ID="uc_test" />
</asp:Content>
