<%@ Control Language="C#" AutoEventWireup="true" CodeFile="adj_list.ascx.cs" Inherits="userControls_adj_list" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.bill_no2, a.date_, b.name as br_name, t.name as adj_name, a.amount, a.remarks from bills a left join branches b on b.id=a.br_id left join adj_type t on t.id=a.adj_id where a.tr_type=4 and a.comp_id=? order by a.date_ desc, a.id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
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
        <dx:GridViewDataTextColumn FieldName="bill_no2" Caption="رقم المستند" />
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ"><PropertiesDateEdit DisplayFormatString="yyyy-MM-dd" /></dx:GridViewDataDateColumn>
        <dx:GridViewDataTextColumn FieldName="br_name" Caption="الفرع" />
        <dx:GridViewDataTextColumn FieldName="adj_name" Caption="نوع التسوية" />
        <dx:GridViewDataTextColumn FieldName="amount" Caption="المبلغ" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="ملاحظات" />
    </Columns>
    <TotalSummary><dx:ASPxSummaryItem FieldName="amount" SummaryType="Sum" DisplayFormat="{0:n2}" /></TotalSummary>
    <Settings ShowFooter="true" />
    <SettingsText ConfirmDelete="حذف التسوية؟" />
    <SettingsBehavior AllowFocusedRow="true" ConfirmDelete="true" />
    <SettingsPager PageSize="50" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
