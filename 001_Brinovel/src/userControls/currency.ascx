<%@ Control Language="C#" AutoEventWireup="true" CodeFile="currency.ascx.cs" Inherits="userControls_currency" %>
<script>
    function editor_KeyDown(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); grid.UpdateEdit(); } }
    function editor_KeyDown2(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); grid2.UpdateEdit(); } }
</script>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name, code from currency order by id"
    InsertCommand="insert into currency(name, code) values(?, ?)" UpdateCommand="update currency set name=?, code=? where id=?">
    <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="code" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="code" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.curr_id, a.price, a.f_date, a.t_date from currency_price a join currency b on b.id=a.curr_id where a.curr_id=? and b.id=? order by a.f_date desc, a.id desc"
    InsertCommand="insert into currency_price(curr_id, price, f_date) values(?, ?, ?)"
    UpdateCommand="update currency_price set curr_id=?, price=?, f_date=? where id=?" DeleteCommand="delete from currency_price where id=?">
    <SelectParameters><asp:Parameter Name="curr_id" DefaultValue="-1" /><asp:Parameter Name="curr_id2" DefaultValue="-1" /></SelectParameters>
    <InsertParameters><asp:Parameter Name="curr_id" Type="Int32" /><asp:Parameter Name="price" Type="Decimal" /><asp:Parameter Name="f_date" Type="DateTime" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="curr_id" Type="Int32" /><asp:Parameter Name="price" Type="Decimal" /><asp:Parameter Name="f_date" Type="DateTime" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
    <DeleteParameters><asp:Parameter Name="id" Type="Int32" /></DeleteParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency where id<>0 order by id" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnFocusedRowChanged="ASPxGridView1_FocusedRowChanged" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize">
    <ClientSideEvents FocusedRowChanged="function(s,e){ var id = s.GetRowKey(s.GetFocusedRowIndex()); if (id != null) grid2.PerformCallback(id); }" />
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="العملة" />
        <dx:GridViewDataTextColumn FieldName="code" Caption="الرمز" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsEditing Mode="Inline" />
</dx:ASPxGridView>
<dx:ASPxGridView ID="ASPxGridView2" runat="server" ClientInstanceName="grid2" DataSourceID="SqlDataSource2" KeyFieldName="id"
    OnCustomCallback="ASPxGridView2_CustomCallback" OnInitNewRow="ASPxGridView2_InitNewRow" OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize"
    OnRowInserted="ASPxGridView2_RowInserted" OnRowUpdated="ASPxGridView2_RowUpdated" OnRowDeleted="ASPxGridView2_RowDeleted">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
        <dx:GridViewDataComboBoxColumn FieldName="curr_id" Caption="العملة">
            <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataSpinEditColumn FieldName="price" Caption="سعر الصرف"><PropertiesSpinEdit DisplayFormatString="0.######" /></dx:GridViewDataSpinEditColumn>
        <dx:GridViewDataDateColumn FieldName="f_date" Caption="من تاريخ" />
        <dx:GridViewDataDateColumn FieldName="t_date" Caption="إلى تاريخ" ReadOnly="true" />
    </Columns>
    <SettingsBehavior ConfirmDelete="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsEditing Mode="Inline" />
</dx:ASPxGridView>
