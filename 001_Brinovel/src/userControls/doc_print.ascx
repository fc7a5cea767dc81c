<%@ Control Language="C#" AutoEventWireup="true" CodeFile="doc_print.ascx.cs" Inherits="userControls_doc_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" />
