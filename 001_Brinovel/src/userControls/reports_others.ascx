<%@ Control Language="C#" AutoEventWireup="true" CodeFile="reports_others.ascx.cs" Inherits="userControls_reports_others" %>
<dx:ASPxSplitter ID="ASPxSplitter1" runat="server" ClientInstanceName="splitter"><Panes>
    <dx:SplitterPane Name="MenuPane" Size="220px"><ContentCollection><dx:SplitterContentControl runat="server">
        <dx:ASPxNavBar ID="ASPxNavBar3" runat="server" AllowSelectItem="true">
            <Groups><dx:NavBarGroup Text="تقارير أخرى"><Items>
                <dx:NavBarItem Text="أرباح الأصناف" NavigateUrl="~/pages/report_other_template.aspx?id=1&name=أرباح الأصناف" Selected="true" />
                <dx:NavBarItem Text="أرباح العملاء والأصناف" NavigateUrl="~/pages/report_other_template.aspx?id=3&name=أرباح العملاء والأصناف" />
                <dx:NavBarItem Text="أرصدة الحسابات" NavigateUrl="~/pages/report_other_template.aspx?id=4&name=أرصدة الحسابات" />
                <dx:NavBarItem Text="فروقات العملة" NavigateUrl="~/pages/report_other_template.aspx?id=5&name=فروقات العملة" />
                <dx:NavBarItem Text="المبيعات حسب العميل والصنف" NavigateUrl="~/pages/report_other_template.aspx?id=6&t=1&name=المبيعات حسب العميل والصنف" />
                <dx:NavBarItem Text="المشتريات حسب المورد والصنف" NavigateUrl="~/pages/report_other_template.aspx?id=6&t=2&name=المشتريات حسب المورد والصنف" />
                <dx:NavBarItem Text="فواتير المبيعات" NavigateUrl="~/pages/report_other_template.aspx?id=9&t=1&name=فواتير المبيعات" />
                <dx:NavBarItem Text="فواتير المشتريات" NavigateUrl="~/pages/report_other_template.aspx?id=9&t=2&name=فواتير المشتريات" />
                <dx:NavBarItem Text="حركة الحسابات" NavigateUrl="~/pages/report_other_template.aspx?id=10&name=حركة الحسابات" />
                <dx:NavBarItem Text="القيود اليومية" NavigateUrl="~/pages/report_other_template.aspx?id=11&name=القيود اليومية" />
            </Items></dx:NavBarGroup></Groups>
            <ClientSideEvents ItemClick="function(s,e){ e.htmlEvent.preventDefault(); s.SetSelectedItem(e.item); splitter.GetPaneByName('ContentUrlPane').SetContentUrl(e.item.GetNavigateUrl()); }" />
        </dx:ASPxNavBar>
    </dx:SplitterContentControl></ContentCollection></dx:SplitterPane>
    <dx:SplitterPane Name="ContentUrlPane" />
</Panes></dx:ASPxSplitter>
