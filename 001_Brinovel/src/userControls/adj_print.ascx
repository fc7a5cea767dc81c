<%@ Control Language="C#" AutoEventWireup="true" CodeFile="adj_print.ascx.cs" Inherits="userControls_adj_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" AutoDataBind="true" />
