<%@ Control Language="C#" AutoEventWireup="true" CodeFile="customer_details_cash.ascx.cs" Inherits="userControls_customer_details_cash" %>
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource2" TextField="name" ValueField="id"><ClientSideEvents SelectedIndexChanged="function(){ grid.PerformCallback('-1'); }" /></dx:ASPxComboBox>
<dx:ASPxCalendar ID="ASPxCalendar1" runat="server"><ClientSideEvents SelectionChanged="function(){ grid.PerformCallback('-1'); }" /></dx:ASPxCalendar>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="_id;b_id" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick"
    OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate"
    OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="Edit" Text="فتح المستند" /><dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewBandColumn Name="title"><Columns>
            <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="dd/MM/yyyy" /></dx:GridViewDataDateColumn>
            <dx:GridViewDataTextColumn FieldName="doc" Caption="المستند" /><dx:GridViewDataTextColumn FieldName="other_account" Caption="الحساب المقابل" />
            <dx:GridViewDataTextColumn FieldName="org_remarks" Caption="البيان" /><dx:GridViewDataTextColumn FieldName="cr" Caption="مدين" />
            <dx:GridViewDataTextColumn FieldName="db" Caption="دائن" /><dx:GridViewDataTextColumn FieldName="bal" Caption="الرصيد" />
            <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
        </Columns></dx:GridViewBandColumn>
    </Columns>
    <GroupSummary><dx:ASPxSummaryItem FieldName="bal" SummaryType="Custom" /></GroupSummary>
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource2" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from customers where comp_id = ? and (acc_p_id::text like '121%' or acc_p_id::text like '122%') order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="with q as (select ?::int b, ?::int c, coalesce(nullif(?,'%'), '-infinity')::date f, coalesce(nullif(?,'%'), 'infinity')::date t)
        select y.* from (
        select a.id _id, b.id b_id, b.name, a.date_, a.bill_id, coalesce(a.tr_type, 0) bill_tr_type, a.p_id org_p_id, a.remarks org_remarks, d.name curr_name,
            tt.name || coalesce(' #' || a.p_ref_no, '') doc, coalesce(o.name, '-') other_account, fu.name fund_name,
            case when a.t_cus_id = b.id then 0 when a.in = 1 then a.out else 0 end cr,
            case when a.t_cus_id = b.id or a.in = -1 then a.out else 0 end db,
            sum(case when a.t_cus_id = b.id then -a.out else a.in * a.out end) over (partition by a.curr_id order by a.date_, a.id rows unbounded preceding) bal
        from transactions_v a join customers b on b.comp_id = a.comp_id and (b.id = a.cus_id or b.id = a.t_cus_id) cross join q
        join currency d on d.id = a.curr_id left join tran_type tt on tt.id = coalesce(a.tr_type, a.bill_id)
        left join customers o on o.comp_id = a.comp_id and o.id = case when a.t_cus_id = b.id then a.cus_id when a.t_cus_id is not null then a.t_cus_id when a.bill_id = -3 and a.cash_id &lt;&gt; b.id then a.cash_id end
        left join customers fu on fu.comp_id = a.comp_id and fu.id = a.fund_id
        where b.id = q.b and b.comp_id = q.c) y, q where y.date_ between q.f and q.t order by y.curr_name, y.date_, y._id">
    <SelectParameters>
        <asp:ControlParameter Name="cus_id" ControlID="ASPxComboBox1" PropertyName="Value" /><asp:SessionParameter Name="comp_id" SessionField="comp_id" />
        <asp:Parameter Name="f_date" DefaultValue="%" /><asp:Parameter Name="t_date" DefaultValue="%" />
    </SelectParameters>
</asp:SqlDataSource>
