<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/main.master" CodeFile="reports_others.aspx.cs" Inherits="pages_reports_others" %>
<%@ Register Src="~/userControls/reports_others.ascx" TagPrefix="uc1" TagName="reports_others" %>




<asp:Content ID="Content1" runat="server" ContentPlaceHolderID="ContentPlaceHolder1">
      <uc1:reports_others runat="server" ID="uc_test" />
 
  </asp:Content>
