<%@ Control Language="C#" AutoEventWireup="true" CodeFile="inv_edit.ascx.cs" Inherits="userControls_inv_edit" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc1" TagName="add_item" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc1" TagName="add_account" %>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id as tr_id, bill_no2, date_, br_id, remarks from bills2 where id::text=? and tr_type=? and comp_id=?">
    <SelectParameters>
        <asp:Parameter Name="tr_id" DefaultValue="0" />
        <asp:Parameter Name="tr_type" DefaultValue="7" />
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.no_ as id, a.item_id, b.name as unit_id, a.qty, round(a.qty*a.price*a.u_val,4) as item_total, a.t_val, a.d_val, a.remark
        from items_temp a left join units b on b.id=a.unit_id where a.session_id=? and a.user_id=? order by a.no_">
    <SelectParameters>
        <asp:SessionParameter Name="session_id" SessionField="session_id" />
        <asp:SessionParameter Name="user_id" SessionField="user_id" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_items" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id as item_id, name from items where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_units" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select b.name from unit_item a join units b on b.id=a.unit_id where a.item_id=? order by a.u_val">
    <SelectParameters><asp:Parameter Name="item_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from branches where comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="se_cp_end" />
    <PanelCollection><dx:PanelContent runat="server">
    <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
        <Items>
            <dx:LayoutGroup Caption="جرد مخزني" ColCount="3">
                <Items>
                    <dx:LayoutItem Caption="الرقم" FieldName="tr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم المستند" FieldName="bill_no2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الفرع" FieldName="br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="br_name" runat="server" ClientInstanceName="br_name" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s,e){ se_cmd('7'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="ملاحظات" FieldName="remarks"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="remarks" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items>
            </dx:LayoutGroup>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
                    OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnInitNewRow="ASPxGridView1_InitNewRow"
                    OnRowUpdating="ASPxGridView1_RowUpdating" OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted"
                    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
                    <ClientSideEvents Init="se_init" BatchEditStartEditing="se_start" BatchEditEndEditing="se_end" EndCallback="se_grid_end" />
                    <Columns>
                        <dx:GridViewCommandColumn ShowDeleteButton="true" />
                        <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف / الباركود">
                            <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="item_id" ValueType="System.Int32" DropDownStyle="DropDown" />
                        </dx:GridViewDataComboBoxColumn>
                        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
                            <PropertiesComboBox TextField="name" ValueField="name" OnItemsRequestedByFilterCondition="OnItemsRequestedByFilterCondition" OnItemRequestedByValue="OnItemRequestedByValue" />
                        </dx:GridViewDataComboBoxColumn>
                        <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية المجرودة" />
                        <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
                    </Columns>
                    <TotalSummary>
                        <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" Tag="C1_Sum" />
                        <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" Tag="C2_Sum" />
                        <dx:ASPxSummaryItem FieldName="d_val" SummaryType="Sum" Tag="C3_Sum" />
                    </TotalSummary>
                    <SettingsPager Mode="ShowAllRecords" />
                    <SettingsEditing Mode="Batch" NewItemRowPosition="Bottom" />
                </dx:ASPxGridView>
                <span id="se_info"></span>
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxButton ID="btnAdd" runat="server" Text="سطر جديد" AutoPostBack="false" OnLoad="btnAdd_Load">
                    <ClientSideEvents Click="function(s,e){ grid.AddNewRow(); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ se_cmd('1'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ se_cmd('5'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ if (confirm('حذف الجرد؟')) cp.PerformCallback('-1'); }" />
                </dx:ASPxButton>
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        </Items>
    </dx:ASPxFormLayout>
    <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
    <dx:ASPxHiddenField ID="hf" runat="server" />
    <dx:ASPxHiddenField ID="hf_opt" runat="server" />
    <dx:ASPxHiddenField ID="h_item_id" runat="server" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<uc1:add_item runat="server" ID="add_item" OnAccountAdded="UserControlChild1_AccountAdded" />
<uc1:add_account runat="server" ID="add_account" OnAccountAdded="UserControlChild1_AccountAdded" />
<script src="../userControls/stock_edit.js"></script>
