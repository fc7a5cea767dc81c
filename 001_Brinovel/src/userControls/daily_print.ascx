<%@ Control Language="C#" AutoEventWireup="true" CodeFile="daily_print.ascx.cs" Inherits="userControls_daily_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" />
