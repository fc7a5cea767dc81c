<%@ Control Language="C#" AutoEventWireup="true" CodeFile="contacts.ascx.cs" Inherits="userControls_contacts" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxLabel ID="ASPxLabel1" runat="server" Style="white-space: pre-line" />
        <p>رقم الجهاز: <dx:ASPxLabel ID="ASPxLabel2" runat="server" /></p>
        <div class="login">
            <dx:ASPxTextBox ID="cus_name_add" runat="server" NullText="الاسم" />
            <dx:ASPxTextBox ID="cus_gsm_add" runat="server" NullText="رقم الجوال" />
            <dx:ASPxButton ID="ASPxButton1" runat="server" Text="طلب ترخيص" AutoPostBack="false" ClientVisible="false">
                <ClientSideEvents Click="function(s,e){ cp.PerformCallback('1'); }" />
            </dx:ASPxButton>
            <dx:ASPxButton ID="ASPxButton2" runat="server" Text="تفعيل" AutoPostBack="false" ClientVisible="false">
                <ClientSideEvents Click="function(s,e){ cp.PerformCallback('2'); }" />
            </dx:ASPxButton>
            <dx:ASPxLabel ID="ASPxLabel_error" runat="server" ForeColor="Red" />
        </div>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
