<%@ Control Language="C#" AutoEventWireup="true" CodeFile="offer_print.ascx.cs" Inherits="userControls_offer_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" AutoDataBind="true" />
