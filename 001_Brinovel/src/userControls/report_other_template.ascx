<%@ Control Language="C#" AutoEventWireup="true" CodeFile="report_other_template.ascx.cs" Inherits="userControls_report_other_template" %>
من <dx:ASPxDateEdit ID="f_date" runat="server" OnInit="f_date__Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" />
<dx:ASPxGridView ID="ASPxGridView1" runat="server" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback"
    OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate" OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" /><dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns><dx:GridViewBandColumn Name="title" /></Columns>
    <Settings ShowFooter="true" />
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents RowDblClick="function(s,e){ s.SetFocusedRowIndex(e.visibleIndex); s.PerformCallback('1'); }"
        EndCallback="function(s,e){ if (s.cp_redirect) top.location = s.cp_redirect_url; }" />
</dx:ASPxGridView>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"><SelectParameters /></asp:SqlDataSource>
