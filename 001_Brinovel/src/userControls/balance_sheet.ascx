<%@ Control Language="C#" AutoEventWireup="true" CodeFile="balance_sheet.ascx.cs" Inherits="userControls_balance_sheet" %>
من <dx:ASPxDateEdit ID="f_date" runat="server" OnInit="f_date_Load" /> إلى <dx:ASPxDateEdit ID="t_date" runat="server" OnInit="t_date_Load" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cbp" OnCallback="ASPxCallbackPanel1_Callback"><PanelCollection><dx:PanelContent runat="server">
<dx:ASPxGridView ID="ASPxGridView1" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id" OnToolbarItemClick="ASPxGridView1_ToolbarItemClick" OnCustomCallback="ASPxGridView1_CustomCallback">
    <Toolbars><dx:GridViewToolbar Name="toolbar"><Items>
        <dx:GridViewToolbarItem Name="Refresh" Text="عرض" /><dx:GridViewToolbarItem Name="New" Text="قيد جديد" /><dx:GridViewToolbarItem Name="Import" Text="استيراد" />
        <dx:GridViewToolbarItem Text="تصدير"><Items>
            <dx:GridViewToolbarItem Name="ExportToPDF" Text="PDF" /><dx:GridViewToolbarItem Name="ExportToXLS" Text="XLS" /><dx:GridViewToolbarItem Name="ExportToXLSX" Text="XLSX" />
        </Items></dx:GridViewToolbarItem>
    </Items></dx:GridViewToolbar></Toolbars>
    <Columns>
        <dx:GridViewBandColumn Name="title"><Columns>
            <dx:GridViewDataTextColumn FieldName="f1" Caption="الأصول">
                <DataItemTemplate>
                    <dx:ASPxGridView ID="ASPxGridView2" runat="server" KeyFieldName="id" OnCustomColumnDisplayText="ASPxGridView2_CustomColumnDisplayText">
                        <Columns><dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" /><dx:GridViewDataTextColumn FieldName="f2" Caption="الرصيد" /></Columns>
                        <SettingsPager Mode="ShowAllRecords" />
                    </dx:ASPxGridView>
                </DataItemTemplate>
                <FooterTemplate>مجموع الأصول: <dx:ASPxLabel ID="ASPxLabel1" runat="server" /></FooterTemplate>
            </dx:GridViewDataTextColumn>
            <dx:GridViewDataTextColumn FieldName="f2" Caption="الخصوم وحقوق الملكية">
                <DataItemTemplate>
                    <dx:ASPxGridView ID="ASPxGridView3" runat="server" KeyFieldName="id" OnCustomColumnDisplayText="ASPxGridView3_CustomColumnDisplayText">
                        <Columns><dx:GridViewDataTextColumn FieldName="f1" Caption="الحساب" /><dx:GridViewDataTextColumn FieldName="f2" Caption="الرصيد" /></Columns>
                        <SettingsPager Mode="ShowAllRecords" />
                    </dx:ASPxGridView>
                </DataItemTemplate>
                <FooterTemplate>مجموع الخصوم وحقوق الملكية: <dx:ASPxLabel ID="ASPxLabel2" runat="server" /></FooterTemplate>
            </dx:GridViewDataTextColumn>
        </Columns></dx:GridViewBandColumn>
    </Columns>
    <Settings ShowFooter="true" />
    <ClientSideEvents ToolbarItemClick="function(s,e){ if (e.item.name == 'Refresh') { e.processOnServer = false; s.PerformCallback('100'); } }"
        EndCallback="function(s,e){ if (s.cp_refresh) { s.cp_refresh = false; cbp.PerformCallback('100'); } }" />
</dx:ASPxGridView>
</dx:PanelContent></PanelCollection></dx:ASPxCallbackPanel>
<dx:ASPxGridViewExporter ID="Exporter" runat="server" GridViewID="ASPxGridView1" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select 1 id, 'الأصول' f1, 'الخصوم وحقوق الملكية' f2, 1 f5" />
