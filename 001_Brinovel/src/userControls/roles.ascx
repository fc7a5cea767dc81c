<%@ Control Language="C#" AutoEventWireup="true" CodeFile="roles.ascx.cs" Inherits="userControls_roles" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cbRoles" OnCallback="ASPxCallbackPanel1_Callback" RightToLeft="True">
    <ClientSideEvents EndCallback="function(s,e){ if (s.cpRefresh) location.href = location.href; }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_roles" TextField="name" ValueField="id" ValueType="System.Int32">
            <ClientSideEvents SelectedIndexChanged="function(s,e){ cbRoles.PerformCallback('0'); }" />
        </dx:ASPxComboBox>
        <dx:ASPxButton ID="btnNew" runat="server" Text="دور جديد" AutoPostBack="false">
            <ClientSideEvents Click="function(s,e){ pcLogin.Show(); }" />
        </dx:ASPxButton>
        <dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource_pages" KeyFieldName="id"
            OnCustomCallback="ASPxGridView1_CustomCallback" OnHtmlDataCellPrepared="ASPxGridView1_HtmlDataCellPrepared"
            OnHtmlRowCreated="ASPxGridView1_HtmlRowCreated" OnDetailRowExpandedChanged="ASPxGridView1_DetailRowExpandedChanged">
            <Columns><dx:GridViewDataTextColumn FieldName="name" Caption="الشاشة" /></Columns>
            <SettingsDetail ShowDetailRow="true" />
            <SettingsPager Mode="ShowAllRecords" />
            <Templates><DetailRow>
                <dx:ASPxVerticalGrid ID="ASPxGridView2" runat="server" DataSourceID="SqlDataSource_priv" KeyFieldName="page_priv_id"
                    OnBeforePerformDataSelect="detailGrid_DataSelect" OnBatchUpdate="ASPxGridView2_BatchUpdate" OnRecordUpdating="ASPxGridView2_RecordUpdating">
                    <Rows>
                        <dx:VerticalGridTextRow FieldName="name" Caption="الصلاحية" ReadOnly="true" />
                        <dx:VerticalGridCheckRow FieldName="enable_" Caption="مسموح"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:VerticalGridCheckRow>
                    </Rows>
                    <Toolbars><dx:GridViewToolbar><Items>
                        <dx:GridViewToolbarItem Command="Update" Text="حفظ" /><dx:GridViewToolbarItem Command="Cancel" Text="تراجع" />
                    </Items></dx:GridViewToolbar></Toolbars>
                    <SettingsEditing Mode="Batch" />
                </dx:ASPxVerticalGrid>
            </DetailRow></Templates>
        </dx:ASPxGridView>
        <dx:ASPxPopupControl ID="pcLogin" runat="server" ClientInstanceName="pcLogin" HeaderText="دور جديد" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxTextBox ID="tbLogin" runat="server" NullText="اسم الدور" />
                <dx:ASPxButton ID="btOK" runat="server" Text="حفظ" OnClick="btOK_Click">
                    <ClientSideEvents Click="function(s,e){ e.processOnServer = false; cbRoles.PerformCallback('customsave'); }" />
                </dx:ASPxButton>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_pages" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from pages order by id" />
<asp:SqlDataSource ID="SqlDataSource_priv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select b.id page_priv_id,case b.priv_id when 1 then 'عرض' when 2 then 'إضافة' when 3 then 'تعديل' else 'حذف' end as name,
        case when exists(select 1 from role_privilege c where c.role_id=? and c.page_priv_id=b.id) then 1 else 0 end enable_
        from page_privilege b where b.page_id=? order by b.priv_id" CancelSelectOnNullParameter="false">
    <SelectParameters><asp:Parameter Name="role_id" /><asp:SessionParameter Name="page_id" SessionField="page_id" /></SelectParameters>
</asp:SqlDataSource>
