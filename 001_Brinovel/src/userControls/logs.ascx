<%@ Control Language="C#" AutoEventWireup="true" CodeFile="logs.ascx.cs" Inherits="userControls_logs" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id" RightToLeft="True">
    <Columns>
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="dd/MM/yyyy" /></dx:GridViewDataDateColumn>
        <dx:GridViewDataTextColumn FieldName="name" Caption="الخطأ" />
    </Columns>
    <SettingsPager PageSize="50" />
    <SettingsText EmptyDataRow="لا توجد سجلات" />
</dx:ASPxGridView>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id,date_,name from logs order by id desc" />
