<%@ Control Language="C#" AutoEventWireup="true" CodeFile="add_account.ascx.cs" Inherits="userControls_add_account" %>
<script>function editor_KeyDown(s,e){ if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); s.GetMainElement().closest('[id$=ASPxPanel1]').querySelector('button').click(); } }</script>
<asp:SqlDataSource ID="SqlDataSource_tree" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from account_tree order by id::text" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="cp_add_account" OnCallback="ASPxCallbackPanel2_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" HeaderText="حساب جديد" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="ASPxPanel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    اسم الحساب <dx:ASPxTextBox ID="acc_name_add" runat="server" />
                    الحساب الرئيسي <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_tree" TextField="name" ValueField="id" Value="123" />
                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" AutoPostBack="false">
                        <ClientSideEvents Click="function(){ cp_add_account.PerformCallback('1'); }" />
                    </dx:ASPxButton>
                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
