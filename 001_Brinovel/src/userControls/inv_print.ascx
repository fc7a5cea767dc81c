<%@ Control Language="C#" AutoEventWireup="true" CodeFile="inv_print.ascx.cs" Inherits="userControls_inv_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" AutoDataBind="true" />
