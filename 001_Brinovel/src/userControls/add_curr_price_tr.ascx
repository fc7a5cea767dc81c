<%@ Control Language="C#" AutoEventWireup="true" CodeFile="add_curr_price_tr.ascx.cs" Inherits="userControls_add_curr_price_tr" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.curr_id id, b.name, a.curr_price price from tr_p_temps a join currency b on b.id=a.curr_id where a.bill_id=? and a.curr_id<>0 and a.session_id=? and a.user_id=?
        union select a.p_curr_id, b.name, a.p_curr_price from tr_p_temps a join currency b on b.id=a.p_curr_id where a.bill_id=? and a.p_curr_id<>0 and a.session_id=? and a.user_id=? order by 1 desc">
    <SelectParameters>
        <asp:Parameter Name="bill_id1" DefaultValue="0" /><asp:SessionParameter Name="s1" SessionField="session_id" /><asp:SessionParameter Name="u1" SessionField="user_id" />
        <asp:Parameter Name="bill_id2" DefaultValue="0" /><asp:SessionParameter Name="s2" SessionField="session_id" /><asp:SessionParameter Name="u2" SessionField="user_id" />
    </SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_curr" runat="server" ClientInstanceName="cp_curr_list" OnCallback="ASPxCallbackPanel_add_curr_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxHiddenField ID="hf_bill_id" runat="server" ClientInstanceName="hf_bill_id" />
        <dx:ASPxPopupControl ID="pcMain_curr_list" runat="server" ClientInstanceName="pc_curr_list" HeaderText="أسعار العملات في المستند" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxGridView ID="ASPxGridView_curr_list" runat="server" DataSourceID="SqlDataSource1" KeyFieldName="id;price" OnRowUpdating="ASPxGridView_curr_list_RowUpdating">
                    <Columns>
                        <dx:GridViewCommandColumn ShowEditButton="true" />
                        <dx:GridViewDataTextColumn FieldName="name" Caption="العملة" ReadOnly="true" />
                        <dx:GridViewDataSpinEditColumn FieldName="price" Caption="سعر الصرف" />
                    </Columns>
                    <SettingsEditing Mode="Inline" />
                </dx:ASPxGridView>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
