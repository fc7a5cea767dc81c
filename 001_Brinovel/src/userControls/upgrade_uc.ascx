<%@ Control Language="C#" AutoEventWireup="true" CodeFile="upgrade_uc.ascx.cs" Inherits="userControls_upgrade_uc" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <h2>تحديثات البرنامج</h2>
        <dx:ASPxLabel ID="ASPxLabel_desc" runat="server" Style="white-space: pre-line" />
        <iframe id="urIframe" runat="server" style="width: 100%; height: 500px; border: 0"></iframe>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
