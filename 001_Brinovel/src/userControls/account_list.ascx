<%@ Control Language="C#" AutoEventWireup="true" CodeFile="account_list.ascx.cs" Inherits="userControls_account_list" %>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="id;id_no"
    OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnRowDeleting="ASPxGridView1_RowDeleting">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="قيد جديد" />
        <dx:GridViewToolbarItem Name="Edit" Text="كشف الحساب" />
        <dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewCommandColumn ShowDeleteButton="true" />
        <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب" />
        <dx:GridViewDataTextColumn FieldName="name" Caption="اسم الحساب" />
        <dx:GridViewDataTextColumn FieldName="parent" Caption="الحساب الرئيسي" />
        <dx:GridViewDataTextColumn FieldName="db" Caption="مدين" />
        <dx:GridViewDataTextColumn FieldName="cr" Caption="دائن" />
        <dx:GridViewDataTextColumn FieldName="balance" Caption="الرصيد" />
    </Columns>
    <TotalSummary>
        <dx:ASPxSummaryItem FieldName="db" SummaryType="Sum" DisplayFormat="{0:n2}" /><dx:ASPxSummaryItem FieldName="cr" SummaryType="Sum" DisplayFormat="{0:n2}" />
        <dx:ASPxSummaryItem FieldName="balance" SummaryType="Sum" DisplayFormat="{0:n2}" />
    </TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" ConfirmDelete="true" />
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.b_id id, a.b_id + 1000000 id_no, a.acc_no, a.b_name as name, a.f_name parent,
        coalesce(sum(case when a.t_cus_id = a.b_id then 0 when a.&quot;in&quot; = 1 then a.out_ end), 0) db,
        coalesce(sum(case when a.t_cus_id = a.b_id or a.&quot;in&quot; = -1 then a.out_ end), 0) cr,
        coalesce(sum(case when a.t_cus_id = a.b_id then -a.out_ else a.&quot;in&quot; * a.out_ end), 0) balance
        from cus_tr_curr_view a where a.comp_id = ? group by 1, 2, 3, 4, 5 order by a.acc_no::text">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
