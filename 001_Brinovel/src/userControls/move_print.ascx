<%@ Control Language="C#" AutoEventWireup="true" CodeFile="move_print.ascx.cs" Inherits="userControls_move_print" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" AutoDataBind="true" />
