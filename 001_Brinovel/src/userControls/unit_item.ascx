<%@ Control Language="C#" AutoEventWireup="true" CodeFile="unit_item.ascx.cs" Inherits="userControls_unit_item" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.item_id, a.unit_id, a.u_val from unit_item a join items b on b.id=a.item_id where b.comp_id=? order by b.name, a.u_val"
    InsertCommand="insert into unit_item(item_id, unit_id, u_val) values(?, ?, abs(?))"
    UpdateCommand="update unit_item set item_id=?, unit_id=?, u_val=abs(?) where id=?" DeleteCommand="delete from unit_item where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
    <InsertParameters><asp:Parameter Name="item_id" Type="Int32" /><asp:Parameter Name="unit_id" Type="Int32" /><asp:Parameter Name="u_val" Type="Decimal" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="item_id" Type="Int32" /><asp:Parameter Name="unit_id" Type="Int32" /><asp:Parameter Name="u_val" Type="Decimal" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
    <DeleteParameters><asp:Parameter Name="id" Type="Int32" /></DeleteParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from companies where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from items where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from units order by id" />
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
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
        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
            <PropertiesComboBox DataSourceID="SqlDataSource_units" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataSpinEditColumn FieldName="u_val" Caption="عدد الوحدات الأساسية فيها"><PropertiesSpinEdit DisplayFormatString="0.######" /></dx:GridViewDataSpinEditColumn>
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" ConfirmDelete="true" />
    <SettingsPager PageSize="20" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" FileName="وحدات الأصناف" />
