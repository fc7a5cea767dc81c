<%@ Control Language="C#" AutoEventWireup="true" CodeFile="account_print.ascx.cs" Inherits="userControls_account_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" Visible="false" />
