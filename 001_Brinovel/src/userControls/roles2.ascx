<%@ Control Language="C#" AutoEventWireup="true" CodeFile="roles2.ascx.cs" Inherits="userControls_roles2" %>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cbRoles2" OnCallback="ASPxCallbackPanel1_Callback" RightToLeft="True">
    <ClientSideEvents EndCallback="function(s,e){ if (s.cpRefresh) location.href = location.href; }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_roles" TextField="name" ValueField="id" ValueType="System.Int32">
            <ClientSideEvents SelectedIndexChanged="function(s,e){ cbRoles2.PerformCallback('0'); }" />
        </dx:ASPxComboBox>
        <dx:ASPxButton ID="btnNew" runat="server" Text="دور جديد" AutoPostBack="false">
            <ClientSideEvents Click="function(s,e){ pcLogin2.Show(); }" />
        </dx:ASPxButton>
        <dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource_priv" KeyFieldName="id"
            OnCustomCallback="ASPxGridView1_CustomCallback" OnBatchUpdate="ASPxGridView1_BatchUpdate">
            <Columns>
                <dx:GridViewDataTextColumn FieldName="name" Caption="الشاشة" ReadOnly="true" />
                <dx:GridViewDataCheckColumn FieldName="p1" Caption="عرض"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
                <dx:GridViewDataCheckColumn FieldName="p2" Caption="إضافة"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
                <dx:GridViewDataCheckColumn FieldName="p3" Caption="تعديل"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
                <dx:GridViewDataCheckColumn FieldName="p4" Caption="حذف"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
                </Columns>
            <Toolbars><dx:GridViewToolbar><Items>
                <dx:GridViewToolbarItem Command="Update" Text="حفظ" /><dx:GridViewToolbarItem Command="Cancel" Text="تراجع" />
            </Items></dx:GridViewToolbar></Toolbars>
            <SettingsEditing Mode="Batch" />
            <SettingsPager Mode="ShowAllRecords" />
        </dx:ASPxGridView>
        <dx:ASPxPopupControl ID="pcLogin" runat="server" ClientInstanceName="pcLogin2" HeaderText="دور جديد" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxTextBox ID="tbLogin" runat="server" NullText="اسم الدور" />
                <dx:ASPxButton ID="btOK" runat="server" Text="حفظ" OnClick="btOK_Click">
                    <ClientSideEvents Click="function(s,e){ e.processOnServer = false; cbRoles2.PerformCallback('customsave'); }" />
                </dx:ASPxButton>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_priv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select p.id,p.name,
        max(case when b.priv_id=1 and c.role_id is not null then 1 else 0 end) p1,
        max(case when b.priv_id=2 and c.role_id is not null then 1 else 0 end) p2,
        max(case when b.priv_id=3 and c.role_id is not null then 1 else 0 end) p3,
        max(case when b.priv_id=4 and c.role_id is not null then 1 else 0 end) p4
        from pages p join page_privilege b on b.page_id=p.id left join role_privilege c on c.page_priv_id=b.id and c.role_id=?
        group by p.id,p.name order by p.id" CancelSelectOnNullParameter="false">
    <SelectParameters><asp:ControlParameter Name="role_id" ControlID="ASPxComboBox1" PropertyName="Value" /></SelectParameters>
</asp:SqlDataSource>
