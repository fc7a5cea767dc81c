<%@ Control Language="C#" AutoEventWireup="true" CodeFile="total_accounts.ascx.cs" Inherits="userControls_total_accounts" %>
من <dx:ASPxDateEdit ID="f_date" runat="server" OnInit="f_date_Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id;f5" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick"
    OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate"
    OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" /><dx:GridViewToolbarItem Name="Edit" Text="كشف الحساب" />
        <dx:GridViewToolbarItem Name="New" Text="قيد جديد" /><dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewBandColumn Name="title"><Columns>
            <dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" />
            <dx:GridViewDataTextColumn FieldName="db_l" Caption="الإيرادات" />
            <dx:GridViewDataTextColumn FieldName="cr_l" Caption="المصروفات" />
        </Columns></dx:GridViewBandColumn>
    </Columns>
    <TotalSummary><dx:ASPxSummaryItem FieldName="f1" SummaryType="Custom" /></TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="with p as (select ?::int c, nullif(?,'%') fs, nullif(?,'%') ts),
        q as (select p.*, coalesce(fs, '-infinity')::date f, coalesce(ts, 'infinity')::date t from p)
        select id, f1, f5, coalesce(sum(db_l), 0) db_l, coalesce(sum(cr_l), 0) cr_l from (
        select case when k.n = 1 then a.f_id else a.b_id end id, case when k.n = 1 then a.f_name else a.b_name end f1, k.n f5, a.f_id o,
            case when a.f_id::text like '3%' then (case when a.t_cus_id = a.b_id then a.out_ else -a.in * a.out_ end) end db_l,
            case when a.f_id::text like '4%' then (case when a.t_cus_id = a.b_id then -a.out_ else a.in * a.out_ end) end cr_l
        from cus_tr_curr_view a cross join q cross join (values (1), (2)) k(n)
        where a.a_id is not null and a.comp_id = q.c and (a.f_id::text like '3%' or a.f_id::text like '4%') and a.date_ between q.f and q.t
        union all select -1, 'بضاعة أول المدة', 1, 999999998, 0, case when fs is null then 0 else get_items_cost_total((f - 1)::text, c) end from q
        union all select -2, 'بضاعة آخر المدة', 1, 999999999, get_items_cost_total(coalesce(ts, '%'), c), 0 from q) r
        group by id, f1, f5, o order by o, f5, id">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
        <asp:Parameter Name="f_date" DefaultValue="%" /><asp:Parameter Name="t_date" DefaultValue="%" />
    </SelectParameters>
</asp:SqlDataSource>
