<%@ Control Language="C#" AutoEventWireup="true" CodeFile="inv_check_edit.ascx.cs" Inherits="userControls_inv_check_edit" %>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from branches where comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_inv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, bill_no2 || ' - ' || date_ as name from bills2 where tr_type=7 and comp_id=? order by id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select b.name from unit_item a join units b on b.id=a.unit_id where a.item_id=?">
    <SelectParameters><asp:Parameter Name="item_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s,e){ if (s.cp_redirect) location = s.cp_redirect_url; }" />
    <PanelCollection><dx:PanelContent runat="server">
    <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
        <Items>
            <dx:LayoutGroup Caption="ترحيل فوارق الجرد" ColCount="4">
                <Items>
                    <dx:LayoutItem Caption="الفرع"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="br_name" runat="server" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="من جرد"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="f_bill_no" runat="server" DataSourceID="SqlDataSource_inv" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="إلى جرد"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="t_bill_no" runat="server" DataSourceID="SqlDataSource_inv" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server">
                            <ClientSideEvents ValueChanged="function(s,e){ cp.PerformCallback('7'); }" />
                        </dx:ASPxDateEdit>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items>
            </dx:LayoutGroup>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxGridView ID="ASPxGridView1" runat="server" KeyFieldName="_id" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
                    <Columns>
                        <dx:GridViewDataTextColumn FieldName="item_name" Caption="الصنف" />
                        <dx:GridViewDataTextColumn FieldName="unit_item" Caption="الوحدة" />
                        <dx:GridViewDataTextColumn FieldName="br_qty" Caption="الرصيد" />
                        <dx:GridViewDataTextColumn FieldName="inv_qty" Caption="المجرود" />
                        <dx:GridViewDataTextColumn FieldName="diff_qty" Caption="الفرق" />
                        <dx:GridViewDataTextColumn FieldName="item_cost" Caption="التكلفة" />
                    </Columns>
                    <SettingsPager Mode="ShowAllRecords" />
                </dx:ASPxGridView>
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxButton ID="btn_add" runat="server" Text="ترحيل الفوارق" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ if (confirm('ترحيل فوارق الجرد كتسويات؟')) cp.PerformCallback('1'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ cp.PerformCallback('5'); }" />
                </dx:ASPxButton>
                <dx:ASPxLabel ID="error_label" runat="server" />
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        </Items>
    </dx:ASPxFormLayout>
    <dx:ASPxTextBox ID="tr_id" runat="server" ClientVisible="false" />
    <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
    <dx:ASPxHiddenField ID="hf" runat="server" />
    <dx:ASPxHiddenField ID="h_item_id" runat="server" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
