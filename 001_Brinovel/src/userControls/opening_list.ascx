<%@ Control Language="C#" AutoEventWireup="true" CodeFile="opening_list.ascx.cs" Inherits="userControls_opening_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.b_id, b.name cus_name, a.date_, a.cr_amount, a.db_amount, a.remarks, d.name curr_name, f.name fund_name
        from (select v.*, case when v.cus_id=v.fund_id then v.t_cus_id else v.cus_id end b_id, case when v.cus_id=v.fund_id then 0 else v.out end cr_amount,
            case when v.cus_id=v.fund_id then v.out else 0 end db_amount from transactions_v v where v.bill_id=-1 and v.comp_id=? and check_user(v.r_user_id, ?)) a
        join customers b on b.id=a.b_id and b.comp_id=a.comp_id left join customers f on f.id=a.fund_id and f.comp_id=a.comp_id
        left join currency d on d.id=a.curr_id order by a.date_ desc, a.id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" KeyFieldName="id">
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" EndCallback="function(s){ if (s.cp_redirect) location = s.cp_redirect_url; }" />
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" /><dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" /><dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="cus_name" Caption="الحساب" />
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
        <dx:GridViewDataTextColumn FieldName="cr_amount" Caption="مدين" />
        <dx:GridViewDataTextColumn FieldName="db_amount" Caption="دائن" />
        <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
        <dx:GridViewDataTextColumn FieldName="fund_name" Caption="الحساب المقابل" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
    </Columns>
    <TotalSummary><dx:ASPxSummaryItem FieldName="cr_amount" SummaryType="Sum" DisplayFormat="{0:n2}" /><dx:ASPxSummaryItem FieldName="db_amount" SummaryType="Sum" DisplayFormat="{0:n2}" /></TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager Mode="ShowAllRecords" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
