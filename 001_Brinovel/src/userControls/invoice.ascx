<%@ Control Language="C#" AutoEventWireup="true" CodeFile="invoice.ascx.cs" Inherits="userControls_invoice" %>
<dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" />
