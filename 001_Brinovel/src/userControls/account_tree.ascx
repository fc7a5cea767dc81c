<%@ Control Language="C#" AutoEventWireup="true" CodeFile="account_tree.ascx.cs" Inherits="userControls_account_tree" %>
<script type="text/javascript">
    function acc_no_request() {
        if (cb_parent.GetValue() != null && cb_type.GetValue() != null) grid.PerformCallback(cb_parent.GetValue() + '|' + cb_type.GetValue());
    }
</script>
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
    OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick"
    OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility" OnDataBinding="ASPxGridView1_DataBinding"
    OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" Command="New" />
        <dx:GridViewToolbarItem Name="Edit" Text="تعديل" Command="Edit" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" />
        <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
        <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
            <PropertiesComboBox ValueType="System.Int32" ClientInstanceName="cb_type"><Items><dx:ListEditItem Text="رئيسي" Value="0" /><dx:ListEditItem Text="فرعي" Value="1" /></Items>
                <ClientSideEvents SelectedIndexChanged="acc_no_request" /></PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="الحساب الرئيسي">
            <PropertiesComboBox DataSourceID="SqlDataSource_tree" TextField="name" ValueField="id" ValueType="System.Int32" ClientInstanceName="cb_parent">
                <ClientSideEvents SelectedIndexChanged="acc_no_request" /></PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="phone" Caption="الهاتف" />
        <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="email" Caption="البريد" />
    </Columns>
    <SettingsDetail ShowDetailRow="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select * from (select id acc_id, id acc_no, name acc_name, 0 acc_type, parent_id, null phone, null address, null email from account_tree
        union all select a.id_no, a.acc_no, a.name, 1, a.acc_p_id, a.gsm, a.address, a.email from customers a where a.comp_id=?) a order by acc_no::text">
    <SelectParameters><asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_tree" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select 0 id, '-' as name union all select id, name from account_tree order by 1" />
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from companies where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
