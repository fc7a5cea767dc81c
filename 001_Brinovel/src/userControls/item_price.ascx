<%@ Control Language="C#" AutoEventWireup="true" CodeFile="item_price.ascx.cs" Inherits="userControls_item_price" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.item_id, a.sls_u_price, a.curr_id, a.date_, b.item_type_id, b.name, c.name as unit from item_price a join items b on b.id=a.item_id left join units c on c.id=b.unit_id where b.comp_id=? order by b.name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from companies where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from items where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_type" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from item_type order by id" />
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from units order by id" />
<asp:SqlDataSource ID="SqlDataSource_unit_item" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.item_id, a.unit_id, a.u_val, b.name as item_name from unit_item a join items b on b.id=a.item_id where a.item_id=? order by a.id">
    <SelectParameters><asp:Parameter Name="item_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32" />
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="item_id"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnInitNewRow="ASPxGridView1_InitNewRow"
    OnRowValidating="ASPxGridView1_RowValidating" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating">
    <ClientSideEvents ToolbarItemClick="function(s,e){ if (e.item.name != 'Units') return; e.processOnServer = false;
        var id = s.GetRowValues(s.GetFocusedRowIndex(), 'item_id'); if (id == null) return;
        hf.Set('cbVal', id); popup_units.Show(); callbackPanel.PerformCallback(id); }" />
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
        <dx:GridViewToolbarItem Name="Units" Text="وحدات الصنف" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد من Excel" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
            <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
            <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف">
            <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="item_type_id" Caption="النوع" ReadOnly="true">
            <PropertiesComboBox DataSourceID="SqlDataSource_type" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="unit" Caption="الوحدة الأساسية" ReadOnly="true" />
        <dx:GridViewDataSpinEditColumn FieldName="sls_u_price" Caption="سعر البيع للوحدة الأساسية"><PropertiesSpinEdit DisplayFormatString="#,0.##" /></dx:GridViewDataSpinEditColumn>
        <dx:GridViewDataComboBoxColumn FieldName="curr_id" Caption="العملة">
            <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager PageSize="20" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<dx:ASPxPopupControl ID="popup_units" runat="server" ClientInstanceName="popup_units" HeaderText="وحدات الصنف" Modal="true">
    <ContentCollection><dx:PopupControlContentControl runat="server">
        <dx:ASPxCallbackPanel ID="callbackPanel" runat="server" ClientInstanceName="callbackPanel" OnCallback="callbackPanel_Callback">
            <PanelCollection><dx:PanelContent runat="server">
                <dx:ASPxGridView ID="ASPxGridView4" runat="server" ClientInstanceName="grid4" DataSourceID="SqlDataSource_unit_item" KeyFieldName="id;item_id"
                    OnInitNewRow="ASPxGridView4_InitNewRow" OnCellEditorInitialize="ASPxGridView4_CellEditorInitialize" OnRowInserting="ASPxGridView4_RowInserting"
                    OnRowUpdating="ASPxGridView4_RowUpdating" OnRowDeleting="ASPxGridView4_RowDeleting">
                    <ClientSideEvents EndCallback="function(s,e){ if (s.cpUpdate) { s.cpUpdate = null; callbackPanel.PerformCallback('-1'); } }" />
                    <Columns>
                        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
                        <dx:GridViewDataTextColumn FieldName="item_name" Caption="الصنف" ReadOnly="true" />
                        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
                            <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
                        </dx:GridViewDataComboBoxColumn>
                        <dx:GridViewDataSpinEditColumn FieldName="u_val" Caption="عدد الوحدات الأساسية فيها"><PropertiesSpinEdit DisplayFormatString="0.######" /></dx:GridViewDataSpinEditColumn>
                    </Columns>
                    <SettingsPager Mode="ShowAllRecords" />
                    <SettingsEditing Mode="Inline" />
                </dx:ASPxGridView>
            </dx:PanelContent></PanelCollection>
        </dx:ASPxCallbackPanel>
    </dx:PopupControlContentControl></ContentCollection>
</dx:ASPxPopupControl>
