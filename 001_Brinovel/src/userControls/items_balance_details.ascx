<%@ Control Language="C#" AutoEventWireup="true" CodeFile="items_balance_details.ascx.cs" Inherits="userControls_items_balance_details" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="rowid" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick"
    OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="Edit" Text="فتح المستند" /><dx:GridViewToolbarItem Name="New" Text="قيد جديد" /><dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewBandColumn Name="title"><Columns>
            <dx:GridViewDataDateColumn FieldName="f1" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="dd/MM/yyyy" /></dx:GridViewDataDateColumn>
            <dx:GridViewDataTextColumn FieldName="f2" Caption="المستند" /><dx:GridViewDataTextColumn FieldName="f3" Caption="الرقم" />
            <dx:GridViewDataTextColumn FieldName="f7" Caption="الاسم" /><dx:GridViewDataTextColumn FieldName="f4" Caption="الوارد" />
            <dx:GridViewDataTextColumn FieldName="f5" Caption="سعر الوارد" /><dx:GridViewDataTextColumn FieldName="f6" Caption="المنصرف" />
            <dx:GridViewDataTextColumn FieldName="f8" Caption="سعر المنصرف" /><dx:GridViewDataTextColumn FieldName="f9" Caption="الرصيد" />
            <dx:GridViewDataTextColumn FieldName="f10" Caption="التكلفة" /><dx:GridViewDataTextColumn FieldName="f11" Caption="قيمة الرصيد" />
        </Columns></dx:GridViewBandColumn>
    </Columns>
    <TotalSummary><dx:ASPxSummaryItem FieldName="f4" SummaryType="Sum" /><dx:ASPxSummaryItem FieldName="f6" SummaryType="Sum" /></TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.rowid, a.bill_id, a.tr_type, a.date_ f1, case when a.is_back = 1 then 'مرتجع ' else '' end || coalesce(t.name, '') f2, a.bill_no2 f3,
        a.name f7, a.i_q f4, a.i_u f5, a.o_q f6, a.o_u f8, a.n_q f9, a.n_u f10, a.n_q * a.n_u f11
        from items_cost_calc a left join tran_type t on t.id = a.tr_type where a.item_id = ? and a.br_id = ? order by a.rowid">
    <SelectParameters>
        <asp:SessionParameter Name="item_id" SessionField="item_details_id" /><asp:SessionParameter Name="br_id" SessionField="item_details_br_id" />
    </SelectParameters>
</asp:SqlDataSource>
