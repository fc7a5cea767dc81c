<%@ Control Language="C#" AutoEventWireup="true" CodeFile="add_cash_account.ascx.cs" Inherits="userControls_add_cash_account" %>
<asp:SqlDataSource ID="SqlDataSource_parent" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from account_tree where id in (121, 122) order by id" />
<asp:SqlDataSource ID="SqlDataSource_cash" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from customers where comp_id=? and (acc_p_id::text like '121%' or acc_p_id::text like '122%') order by id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_cash" runat="server" ClientInstanceName="cp_add_cash" OnCallback="ASPxCallbackPanel_add_cash_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" ClientInstanceName="pc_add_cash" HeaderText="الصندوق" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxRadioButtonList ID="ASPxRadioButtonList1" runat="server" DataSourceID="SqlDataSource_cash" TextField="name" ValueField="id" ValueType="System.Int32">
                    <ClientSideEvents ValueChanged="function(s,e){ pc_add_cash.Hide(); if (window.cash_account_selected) cash_account_selected(s.GetSelectedItem().text); }" />
                </dx:ASPxRadioButtonList>
                صندوق جديد <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_parent" TextField="name" ValueField="id" ValueType="System.Int32" />
                <dx:ASPxButtonEdit ID="account_money" runat="server">
                    <Buttons><dx:EditButton Text="إضافة" /></Buttons>
                    <ClientSideEvents ButtonClick="function(s,e){ cp_add_cash.PerformCallback(h_comp_id.GetText()); }" />
                </dx:ASPxButtonEdit>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
