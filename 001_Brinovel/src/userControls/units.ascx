<%@ Control Language="C#" AutoEventWireup="true" CodeFile="units.ascx.cs" Inherits="userControls_units" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name, code from units order by id"
    InsertCommand="insert into units(name, code) values(?, ?)" UpdateCommand="update units set name=?, code=? where id=?">
    <InsertParameters><asp:Parameter Name="name" /><asp:Parameter Name="code" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="name" /><asp:Parameter Name="code" /><asp:Parameter Name="id" Type="Int32" /></UpdateParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id" OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
        <dx:GridViewDataTextColumn FieldName="id" Caption="الرقم" ReadOnly="true" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="الوحدة" />
        <dx:GridViewDataTextColumn FieldName="code" Caption="الرمز" />
    </Columns>
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsEditing Mode="Inline" />
</dx:ASPxGridView>
