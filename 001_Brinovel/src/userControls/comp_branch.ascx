<%@ Control Language="C#" AutoEventWireup="true" CodeFile="comp_branch.ascx.cs" Inherits="userControls_comp_branch" %>
<script>
    function editor_KeyDown(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); gridComp.UpdateEdit(); } }
    function editor_KeyDown2(s, e) { if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); gridBranch.UpdateEdit(); } }
</script>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="gridComp" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" RightToLeft="True">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="الشركة" />
        <dx:GridViewDataTextColumn FieldName="gsm" Caption="الهاتف" />
        <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="tax_no" Caption="الرقم الضريبي" />
    </Columns>
    <SettingsDetail ShowDetailRow="true" AllowOnlyOneMasterRowExpanded="true" />
    <SettingsBehavior ConfirmDelete="true" />
    <Templates><DetailRow>
        <dx:ASPxGridView ID="ASPxGridView2" runat="server" ClientInstanceName="gridBranch" DataSourceID="SqlDataSource2" KeyFieldName="id"
            OnBeforePerformDataSelect="detailGrid_DataSelect" OnCellEditorInitialize="ASPxGridView2_CellEditorInitialize" OnInitNewRow="ASPxGridView2_InitNewRow">
            <Columns>
                <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
                <dx:GridViewDataTextColumn FieldName="name" Caption="الفرع" />
                <dx:GridViewDataTextColumn FieldName="gsm" Caption="الهاتف" />
                <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
                <dx:GridViewDataCheckColumn FieldName="is_active" Caption="نشط"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
            </Columns>
            <SettingsBehavior ConfirmDelete="true" />
        </dx:ASPxGridView>
    </DetailRow></Templates>
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name,gsm,address,tax_no from companies order by id"
    InsertCommand="insert into companies(name,gsm,address,tax_no) values(?,?,?,?)"
    UpdateCommand="update companies set name=?,gsm=?,address=?,tax_no=? where id=?"
    DeleteCommand="delete from companies where id=?">
    <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="gsm" /><asp:Parameter Name="address" /><asp:Parameter Name="tax_no" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="gsm" /><asp:Parameter Name="address" /><asp:Parameter Name="tax_no" /><asp:Parameter Name="id" /></UpdateParameters>
    <DeleteParameters><asp:Parameter Name="id" /></DeleteParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name,gsm,address,is_active from branches where comp_id=? order by id"
    InsertCommand="insert into branches(name,gsm,address,is_active,comp_id) values(?,?,?,?,?)"
    UpdateCommand="update branches set name=?,gsm=?,address=?,is_active=? where id=?"
    DeleteCommand="delete from branches where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
    <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="gsm" /><asp:Parameter Name="address" /><asp:Parameter Name="is_active" /><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="gsm" /><asp:Parameter Name="address" /><asp:Parameter Name="is_active" /><asp:Parameter Name="id" /></UpdateParameters>
    <DeleteParameters><asp:Parameter Name="id" /></DeleteParameters>
</asp:SqlDataSource>
