<%@ Control Language="C#" AutoEventWireup="true" CodeFile="add_item.ascx.cs" Inherits="userControls_add_item" %>
<asp:SqlDataSource ID="SqlDataSource_type" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from item_type where comp_id=? or id=0 order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel2" runat="server" ClientInstanceName="cp_add_item" OnCallback="ASPxCallbackPanel2_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl2" runat="server" ClientInstanceName="pc_add_item" HeaderText="صنف جديد" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="ASPxPanel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    اسم الصنف <dx:ASPxTextBox ID="acc_name_add" runat="server" />
                    النوع <dx:ASPxComboBox ID="acc_parent_add" runat="server" DataSourceID="SqlDataSource_type" TextField="name" ValueField="id" ValueType="System.Int32" Value="0" />
                    <dx:ASPxButton ID="btn_add" runat="server" Text="إضافة" AutoPostBack="false">
                        <ClientSideEvents Click="function(s,e){ cp_add_item.PerformCallback('1'); }" />
                    </dx:ASPxButton>
                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
