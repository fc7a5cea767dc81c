<%@ Control Language="C#" AutoEventWireup="true" CodeFile="inv_check_print.ascx.cs" Inherits="userControls_inv_check_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" AutoDataBind="true" />
