<%@ Control Language="C#" AutoEventWireup="true" CodeFile="docs_list.ascx.cs" Inherits="userControls_docs_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.p_id, a.tr_type, a.p_ref_no, a.date_, a.p_amount, a.p_remarks, c.name cash_name, t.name tr_name, d.name curr_name
        from transactions a join customers c on c.id=a.cash_id and c.comp_id=a.comp_id left join tran_type t on t.id=a.tr_type left join currency d on d.id=a.p_curr_id
        where a.bill_id=-3 and a.cus_id=a.cash_id and a.comp_id=? and check_user(a.r_user_id, ?) order by a.p_id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1"
    OnToolbarItemClick="Grid_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" KeyFieldName="p_id">
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }" EndCallback="function(s){ if (s.cp_redirect) location = s.cp_redirect_url; }" />
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="New" Text="جديد" /><dx:GridViewToolbarItem Name="Edit" Text="تعديل" />
        <dx:GridViewToolbarItem Name="Delete" Text="حذف" /><dx:GridViewToolbarItem Name="Print" Text="طباعة" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewDataTextColumn FieldName="cash_name" Caption="الصندوق" />
        <dx:GridViewDataTextColumn FieldName="p_ref_no" Caption="رقم السند" />
        <dx:GridViewDataTextColumn FieldName="tr_name" Caption="النوع" />
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
        <dx:GridViewDataTextColumn FieldName="p_amount" Caption="المبلغ" />
        <dx:GridViewDataTextColumn FieldName="curr_name" Caption="العملة" />
        <dx:GridViewDataTextColumn FieldName="p_remarks" Caption="البيان" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager Mode="ShowAllRecords" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
