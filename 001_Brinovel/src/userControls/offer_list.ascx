<%@ Control Language="C#" AutoEventWireup="true" CodeFile="offer_list.ascx.cs" Inherits="userControls_offer_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.bill_no2, a.date_, coalesce(c.name, a.param2) as cus_name, b.name as br_name, d.name as curr_name,
        a.d_amount, a.tax_amount, a.amount, a.remarks
        from bills2 a left join customers c on c.id=a.cus_id and c.comp_id=a.comp_id
        left join branches b on b.id=a.br_id left join currency d on d.id=a.curr_id
        where a.tr_type=8 and a.comp_id=? and check_user(a.r_user_id, ?) order by a.date_ desc, a.id desc">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
        <asp:SessionParameter Name="user_id" SessionField="user_id" />
    </SelectParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnRowDeleting="ASPxGridView1_RowDeleting"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <ClientSideEvents RowDblClick="function(s,e){ s.PerformCallback('1'); }" EndCallback="function(s,e){ if (s.cp_redirect) location = s.cp_redirect_url; }" />
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="إضافة" />
        <dx:GridViewToolbarItem Name="Edit" Text="فتح" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" Command="Delete" />
        <dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" />
            <dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" />
            <dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="id" Caption="الرقم" />
        <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="رقم العرض" />
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="yyyy-MM-dd" /></dx:GridViewDataDateColumn>
        <dx:GridViewDataTextColumn FieldName="cus_name" Caption="العميل" />
        <dx:GridViewDataTextColumn FieldName="br_name" Caption="الفرع" />
        <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
        <dx:GridViewDataTextColumn FieldName="d_amount" Caption="الخصم" />
        <dx:GridViewDataTextColumn FieldName="tax_amount" Caption="الضريبة" />
        <dx:GridViewDataTextColumn FieldName="amount" Caption="الصافي" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
    </Columns>
    <TotalSummary><dx:ASPxSummaryItem FieldName="amount" SummaryType="Sum" DisplayFormat="{0:n2}" /></TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsText ConfirmDelete="حذف العرض؟" />
    <SettingsBehavior AllowFocusedRow="true" ConfirmDelete="true" />
    <SettingsPager PageSize="50" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
