<%@ Control Language="C#" AutoEventWireup="true" CodeFile="daily_list.ascx.cs" Inherits="userControls_daily_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select p_id, p_ref_no, p_date, p_remarks, p_amount from transactions where bill_id=-2 and comp_id=? and check_user(r_user_id, ?)
        group by p_id, p_ref_no, p_date, p_remarks, p_amount order by p_id desc">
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
        <dx:GridViewDataTextColumn FieldName="p_ref_no" Caption="رقم القيد" />
        <dx:GridViewDataDateColumn FieldName="p_date" Caption="التاريخ" />
        <dx:GridViewDataTextColumn FieldName="p_amount" Caption="المبلغ" />
        <dx:GridViewDataTextColumn FieldName="p_remarks" Caption="البيان" />
    </Columns>
    <SettingsBehavior AllowFocusedRow="true" />
    <SettingsPager Mode="ShowAllRecords" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
