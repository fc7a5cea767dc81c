<%@ Control Language="C#" AutoEventWireup="true" CodeFile="add_curr_price.ascx.cs" Inherits="userControls_add_curr_price" %>
<script>function editor_KeyDown(s,e){ if (e.htmlEvent.keyCode == 13) { e.htmlEvent.preventDefault(); s.GetMainElement().closest('[id$=ASPxPanel1]').querySelector('button').click(); } }</script>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel_add_curr" runat="server" ClientInstanceName="cp_add_curr" OnCallback="ASPxCallbackPanel_add_curr_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxPopupControl ID="ASPxPopupControl_add_curr" runat="server" HeaderText="سعر صرف العملة" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                <dx:ASPxPanel ID="ASPxPanel1" runat="server"><PanelCollection><dx:PanelContent runat="server">
                    العملة <dx:ASPxTextBox ID="curr_name_" runat="server" ReadOnly="true" />
                    من تاريخ <dx:ASPxTextBox ID="curr_price_date_" runat="server" ReadOnly="true" />
                    سعر الصرف <dx:ASPxSpinEdit ID="curr_price_value" runat="server" />
                    <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
                        <ClientSideEvents Click="function(){ cp_add_curr.PerformCallback('1'); }" />
                    </dx:ASPxButton>
                    <dx:ASPxHiddenField ID="hf_comp_id" runat="server" />
                </dx:PanelContent></PanelCollection></dx:ASPxPanel>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
