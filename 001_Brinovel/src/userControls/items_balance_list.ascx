<%@ Control Language="C#" AutoEventWireup="true" CodeFile="items_balance_list.ascx.cs" Inherits="userControls_items_balance_list" %>
من <dx:ASPxDateEdit ID="f_date" runat="server" OnInit="f_date__Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id;br_id" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick"
    OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" /><dx:GridViewToolbarItem Name="Edit" Text="حركة الصنف" />
        <dx:GridViewToolbarItem Name="New" Text="قيد جديد" /><dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewBandColumn Name="title"><Columns>
            <dx:GridViewDataTextColumn FieldName="f1" Caption="الصنف" /><dx:GridViewDataTextColumn FieldName="_id" Caption="المخزن" />
            <dx:GridViewDataTextColumn FieldName="f3" Caption="الوحدة" /><dx:GridViewDataTextColumn FieldName="f2" Caption="رصيد سابق" />
            <dx:GridViewDataTextColumn FieldName="f4" Caption="الوارد" /><dx:GridViewDataTextColumn FieldName="f5" Caption="المنصرف" />
            <dx:GridViewDataTextColumn FieldName="f6" Caption="الرصيد" /><dx:GridViewDataTextColumn FieldName="f7" Caption="التكلفة" />
            <dx:GridViewDataTextColumn FieldName="f8" Caption="قيمة الرصيد" /><dx:GridViewDataTextColumn FieldName="f9" Caption="المبيعات" />
        </Columns></dx:GridViewBandColumn>
    </Columns>
    <TotalSummary><dx:ASPxSummaryItem FieldName="f8" SummaryType="Sum" /><dx:ASPxSummaryItem FieldName="f9" SummaryType="Sum" /></TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="with q as (select ?::int c, coalesce(nullif(?,'%'), '-infinity')::date f, coalesce(nullif(?,'%'), 'infinity')::date t)
        select x.*, x.f6 * x.f7 f8 from (
        select i.id, b.id br_id, i.name f1, b.name _id, u.name f3,
            sum(case when a.date_ &lt; q.f then a.i_q - a.o_q else 0 end) f2,
            sum(case when a.date_ &gt;= q.f then a.i_q else 0 end) f4,
            sum(case when a.date_ &gt;= q.f then a.o_q else 0 end) f5,
            sum(a.i_q - a.o_q) f6,
            coalesce((select d.n_u from items_cost_calc d where d.item_id = i.id and d.date_ &lt;= q.t order by d.rowid desc limit 1), 0) f7,
            sum(case when a.date_ &gt;= q.f and a.tr_type = 1 then a.o_q * a.o_u - a.i_q * a.i_u else 0 end) f9
        from items_cost_calc a join items i on i.id = a.item_id join branches b on b.id = a.br_id left join units u on u.id = i.unit_id cross join q
        where i.comp_id = q.c and a.date_ &lt;= q.t
        group by i.id, b.id, i.name, b.name, u.name, q.f, q.t) x order by x.f1, x._id">
    <SelectParameters>
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
        <asp:Parameter Name="f_date" DefaultValue="%" /><asp:Parameter Name="t_date" DefaultValue="%" />
    </SelectParameters>
</asp:SqlDataSource>
