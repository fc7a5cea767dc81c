<%@ Control Language="C#" AutoEventWireup="true" CodeFile="trail_balance.ascx.cs" Inherits="userControls_trail_balance" %>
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
            <dx:GridViewDataTextColumn FieldName="cr_l" Caption="مدين" />
            <dx:GridViewDataTextColumn FieldName="db_l" Caption="دائن" />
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
    SelectCommand="with p as (select coalesce(nullif(?,'%'),'-infinity')::date f, coalesce(nullif(?,'%'),'infinity')::date t)
        select x.id, x.f1, x.f5, sum(x.cr_l) cr_l, sum(x.db_l) db_l from (
        select case when k.n = 1 then a.f_id else a.b_id end id, case when k.n = 1 then a.f_name else a.b_name end f1, k.n f5, a.f_id,
            case when a.t_cus_id = a.b_id then 0 when a.in = 1 then a.out_ else 0 end cr_l,
            case when a.t_cus_id = a.b_id or a.in = -1 then a.out_ else 0 end db_l
        from cus_tr_curr_view a cross join p cross join (values (1), (2)) k(n)
        where a.a_id is not null and a.comp_id = ? and a.date_ between p.f and p.t) x
        group by x.id, x.f1, x.f5, x.f_id order by x.f_id, x.f5, x.id">
    <SelectParameters>
        <asp:Parameter Name="f_date" DefaultValue="%" /><asp:Parameter Name="t_date" DefaultValue="%" />
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    </SelectParameters>
</asp:SqlDataSource>
