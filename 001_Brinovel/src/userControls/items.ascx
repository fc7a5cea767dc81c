<%@ Control Language="C#" AutoEventWireup="true" CodeFile="items.ascx.cs" Inherits="userControls_items" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select * from items_v where comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from companies where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_type" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from item_type where comp_id=? or id=0 order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_br" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from branches where comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from units order by id" />
<asp:SqlDataSource ID="SqlDataSource_unit_item" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.item_id, a.unit_id, a.u_val, b.name as item_name from unit_item a join items b on b.id=a.item_id where a.item_id=? order by a.id">
    <SelectParameters><asp:Parameter Name="item_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32" />
<dx:ASPxButton ID="ASPxButton1" runat="server" Text="نوع جديد" OnClick="ASPxButton1_Click" />
<dx:ASPxButton ID="ASPxButton2" runat="server" Text="وحدة جديدة" AutoPostBack="false">
    <ClientSideEvents Click="function(s,e){ popup_unit.Show(); }" />
</dx:ASPxButton>
<dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id;unit_item_id_no"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnInitNewRow="ASPxGridView1_InitNewRow"
    OnRowValidating="ASPxGridView1_RowValidating" OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <ClientSideEvents ToolbarItemClick="function(s,e){ if (e.item.name != 'New2') return; e.processOnServer = false;
        var id = s.GetRowValues(s.GetFocusedRowIndex(), 'id'); if (id == null) return;
        hf.Set('cbVal', id); popup_units.Show(); callbackPanel.PerformCallback(id); }" />
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
        <dx:GridViewToolbarItem Name="New2" Text="وحدات الصنف" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد من Excel" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
            <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
            <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="id" Caption="الرقم" ReadOnly="true" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="اسم الصنف">
            <PropertiesTextEdit><ValidationSettings><RequiredField IsRequired="true" ErrorText="أدخل اسم الصنف" /></ValidationSettings></PropertiesTextEdit>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataComboBoxColumn FieldName="item_type_id" Caption="النوع">
            <PropertiesComboBox DataSourceID="SqlDataSource_type" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="barcode" Caption="الباركود" />
        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة الأساسية">
            <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="unit_item_id" Caption="الوحدة الثانية">
            <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataSpinEditColumn FieldName="unit_item_val" Caption="عدد الوحدة الثانية في الأساسية" />
        <dx:GridViewDataSpinEditColumn FieldName="o_qty" Caption="كمية أول المدة" />
        <dx:GridViewDataSpinEditColumn FieldName="o_cost" Caption="تكلفة الوحدة" />
        <dx:GridViewDataDateColumn FieldName="o_date" Caption="تاريخ أول المدة" />
        <dx:GridViewDataComboBoxColumn FieldName="o_br_id" Caption="الفرع" ReadOnly="true">
            <PropertiesComboBox DataSourceID="SqlDataSource_br" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataDateColumn FieldName="e_date" Caption="تاريخ الانتهاء" />
        <dx:GridViewDataCheckColumn FieldName="is_active" Caption="نشط">
            <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
        </dx:GridViewDataCheckColumn>
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager PageSize="20" />
    <SettingsEditing Mode="EditForm" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp1" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="popup_add" runat="server" ClientInstanceName="popup_add" HeaderText="نوع صنف جديد" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxTextBox ID="item_type_add" runat="server" NullText="اسم النوع" />
                <dx:ASPxButton ID="ASPxButton3" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ cp1.PerformCallback('1'); }" />
                </dx:ASPxButton>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
        <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="popup_unit" HeaderText="وحدة جديدة" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxTextBox ID="unit_add" runat="server" NullText="اسم الوحدة" />
                <dx:ASPxButton ID="ASPxButton4" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ cp1.PerformCallback('2'); }" />
                </dx:ASPxButton>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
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
