<%@ Control Language="C#" AutoEventWireup="true" CodeFile="bill_print.ascx.cs" Inherits="userControls_bill_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" AutoDataBind="true" />
