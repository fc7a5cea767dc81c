<%@ Control Language="C#" AutoEventWireup="true" CodeFile="add_account.ascx.cs" Inherits="userControls_add_account" %>
<asp:SqlDataSource ID="SqlDataSource_parent" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, id || ' ' || name as name from account_tree order by id::text" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="cp_add_account" OnCallback="ASPxCallbackPanel2_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="pc_add_account" HeaderText="حساب جديد" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="ASPxPanel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    اسم الحساب <dx:ASPxTextBox ID="acc_name_add" runat="server" />
                    الحساب الرئيسي <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_parent" TextField="name" ValueField="id" ValueType="System.Int32" />
                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" AutoPostBack="false">
                        <ClientSideEvents Click="function(s,e){ cp_add_account.PerformCallback('1'); }" />
                    </dx:ASPxButton>
                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
