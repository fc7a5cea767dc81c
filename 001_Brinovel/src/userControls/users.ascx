<%@ Control Language="C#" AutoEventWireup="true" CodeFile="users.ascx.cs" Inherits="userControls_users" %>
<dx:ASPxGridView ID="grid" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id" RightToLeft="True"
    OnCellEditorInitialize="grid_CellEditorInitialize" OnInitNewRow="grid_InitNewRow">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
        <dx:GridViewDataTextColumn FieldName="username" Caption="اسم الدخول" />
        <dx:GridViewDataTextColumn FieldName="pw" Caption="كلمة المرور" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="الاسم" />
        <dx:GridViewDataComboBoxColumn FieldName="comp_id" Caption="الشركة">
            <PropertiesComboBox DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32">
                <ClientSideEvents SelectedIndexChanged="function(s,e){ cmbBranch.PerformCallback(s.GetValue()); }" />
            </PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="br_id" Caption="الفرع">
            <PropertiesComboBox DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32" ClientInstanceName="cmbBranch" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="role_id" Caption="الدور">
            <PropertiesComboBox DataSourceID="SqlDataSource_roles" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataCheckColumn FieldName="is_active" Caption="نشط"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
        <dx:GridViewDataCheckColumn FieldName="all_br" Caption="كل المستندات"><PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" /></dx:GridViewDataCheckColumn>
    </Columns>
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior ConfirmDelete="true" />
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,username,pw,name,comp_id,br_id,role_id,is_active,all_br from users order by id"
    InsertCommand="insert into users(username,pw,name,comp_id,br_id,role_id,is_active,all_br) values(?,?,?,?,?,?,?,?)"
    UpdateCommand="update users set username=?,pw=?,name=?,comp_id=?,br_id=?,role_id=?,is_active=?,all_br=? where id=?"
    DeleteCommand="delete from users where id=?">
    <InsertParameters><asp:Parameter Name="username" /><asp:Parameter Name="pw" /><asp:Parameter Name="name" /><asp:Parameter Name="comp_id" /><asp:Parameter Name="br_id" /><asp:Parameter Name="role_id" /><asp:Parameter Name="is_active" /><asp:Parameter Name="all_br" /></InsertParameters>
    <UpdateParameters><asp:Parameter Name="username" /><asp:Parameter Name="pw" /><asp:Parameter Name="name" /><asp:Parameter Name="comp_id" /><asp:Parameter Name="br_id" /><asp:Parameter Name="role_id" /><asp:Parameter Name="is_active" /><asp:Parameter Name="all_br" /><asp:Parameter Name="id" /></UpdateParameters>
    <DeleteParameters><asp:Parameter Name="id" /></DeleteParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_roles" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from roles order by id" />
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from companies order by id" />
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,name from branches where comp_id=coalesce(?,comp_id) order by id" CancelSelectOnNullParameter="false">
    <SelectParameters><asp:Parameter Name="comp_id" /></SelectParameters>
</asp:SqlDataSource>
