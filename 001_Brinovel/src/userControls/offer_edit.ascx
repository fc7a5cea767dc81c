<%@ Control Language="C#" AutoEventWireup="true" CodeFile="offer_edit.ascx.cs" Inherits="userControls_offer_edit" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc1" TagName="add_item" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc1" TagName="add_account" %>
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id as tr_id, a.bill_no2, a.date_, a.br_id, coalesce(a.cus_id::text, a.param2) as cus_id, a.curr_id,
        (select c.name from customers c where c.id=a.cash_id and c.comp_id=a.comp_id) as fund_name, a.remarks, a.discount_id,
        case when a.discount_id=0 then coalesce((select round(100*sum(b.d_val)/nullif(sum(b.qty*b.u_val*b.sls_u_price),0),2) from bill_transactions2 b where b.bill_id=a.id),0) else a.d_amount end as discount
        from bills2 a where a.comp_id=? and a.id::text=? and a.tr_type=?">
    <SelectParameters>
        <asp:Parameter Name="comp_id" DefaultValue="0" />
        <asp:Parameter Name="tr_id" DefaultValue="0" />
        <asp:Parameter Name="tr_type" DefaultValue="8" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.no_ as id, a.item_id, b.name as unit_id, a.qty, round(a.price*a.u_val,4) as item_price, round(a.qty*a.price*a.u_val,4) as item_total,
        a.tax_id, a.t_val, a.d_val, a.remark from items_temp a left join units b on b.id=a.unit_id where a.session_id=? and a.user_id=? order by a.no_">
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
<asp:SqlDataSource ID="SqlDataSource_customers" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from customers where comp_id=? and acc_p_id::text not like '211%' order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_branches" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from branches where comp_id=? order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_tax" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from tax order by id" />
<asp:SqlDataSource ID="SqlDataSource_discount_type" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from discount_type order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="offer_cp_end" />
    <PanelCollection><dx:PanelContent runat="server">
    <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
        <Items>
            <dx:LayoutGroup Name="form_title" Caption="عرض سعر" ColCount="4">
                <Items>
                    <dx:LayoutItem Caption="الرقم" FieldName="tr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم العرض" FieldName="bill_no2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الفرع" FieldName="br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="br_name" runat="server" ClientInstanceName="br_name" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العميل" Name="l_cus_name" FieldName="cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="cus_name" runat="server" DropDownStyle="DropDown" DataSourceID="SqlDataSource_customers" TextField="name" ValueField="id" ValueType="System.Int32">
                            <Buttons><dx:EditButton Text="حساب جديد" /></Buttons>
                            <ClientSideEvents ButtonClick="function(s,e){ e.processOnServer = false; offer_popup(pc_add_account, s.GetText()); offer_el(pc_add_account, 'acc_parent_add').SetValue(123); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العملة" FieldName="curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="curr" runat="server" ClientInstanceName="curr" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s,e){ offer_cmd('2'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الخصم" FieldName="discount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="discount" runat="server">
                            <ClientSideEvents ValueChanged="function(s,e){ offer_cmd('2'); }" />
                        </dx:ASPxSpinEdit>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="نوع الخصم" FieldName="discount_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="discount_type" runat="server" DataSourceID="SqlDataSource_discount_type" TextField="name" ValueField="id" ValueType="System.Int32" RepeatDirection="Horizontal">
                            <ClientSideEvents ValueChanged="function(s,e){ offer_cmd('2'); }" />
                        </dx:ASPxRadioButtonList>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem ShowCaption="False" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxHyperLink ID="fund_name" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="ملاحظات" FieldName="remarks" ColSpan="3"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="remarks" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items>
            </dx:LayoutGroup>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
                    OnBatchUpdate="ASPxGridView1_BatchUpdate" OnRowValidating="ASPxGridView1_RowValidating" OnInitNewRow="ASPxGridView1_InitNewRow"
                    OnRowUpdating="ASPxGridView1_RowUpdating" OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted"
                    OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
                    <ClientSideEvents Init="offer_init" BatchEditStartEditing="offer_start" BatchEditEndEditing="offer_end" EndCallback="offer_grid_end" />
                    <Columns>
                        <dx:GridViewCommandColumn ShowDeleteButton="true" />
                        <dx:GridViewDataComboBoxColumn FieldName="item_id" Caption="الصنف / الباركود">
                            <PropertiesComboBox DataSourceID="SqlDataSource_items" TextField="name" ValueField="item_id" ValueType="System.Int32" DropDownStyle="DropDown" />
                        </dx:GridViewDataComboBoxColumn>
                        <dx:GridViewDataComboBoxColumn FieldName="unit_id" Caption="الوحدة">
                            <PropertiesComboBox TextField="name" ValueField="name" OnItemsRequestedByFilterCondition="OnItemsRequestedByFilterCondition" OnItemRequestedByValue="OnItemRequestedByValue" />
                        </dx:GridViewDataComboBoxColumn>
                        <dx:GridViewDataSpinEditColumn FieldName="qty" Caption="الكمية" />
                        <dx:GridViewDataSpinEditColumn FieldName="item_price" Caption="السعر" />
                        <dx:GridViewDataSpinEditColumn FieldName="item_total" Caption="الإجمالي">
                            <FooterTemplate><dx:ASPxLabel ID="total" runat="server" Text='<%# GetTotalSummaryValue() %>' Style="white-space:pre-line" /></FooterTemplate>
                        </dx:GridViewDataSpinEditColumn>
                        <dx:GridViewDataComboBoxColumn FieldName="tax_id" Caption="الضريبة">
                            <PropertiesComboBox DataSourceID="SqlDataSource_tax" TextField="name" ValueField="id" ValueType="System.Int32" />
                        </dx:GridViewDataComboBoxColumn>
                        <dx:GridViewDataSpinEditColumn FieldName="t_val" Caption="قيمة الضريبة" ReadOnly="true" />
                        <dx:GridViewDataSpinEditColumn FieldName="d_val" Caption="الخصم" ReadOnly="true" />
                        <dx:GridViewDataTextColumn FieldName="remark" Caption="ملاحظة" />
                    </Columns>
                    <TotalSummary>
                        <dx:ASPxSummaryItem FieldName="item_total" SummaryType="Sum" Tag="C1_Sum" />
                        <dx:ASPxSummaryItem FieldName="t_val" SummaryType="Sum" Tag="C2_Sum" DisplayFormat="{0:n2}" />
                        <dx:ASPxSummaryItem FieldName="d_val" SummaryType="Sum" Tag="C3_Sum" DisplayFormat="{0:n2}" />
                    </TotalSummary>
                    <Settings ShowFooter="true" />
                    <SettingsPager Mode="ShowAllRecords" />
                    <SettingsEditing Mode="Batch" NewItemRowPosition="Bottom" />
                </dx:ASPxGridView>
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxButton ID="btnAdd" runat="server" Text="سطر جديد" AutoPostBack="false" OnLoad="btnAdd_Load">
                    <ClientSideEvents Click="function(s,e){ grid.AddNewRow(); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ offer_cmd('1'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ offer_cmd('5'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ if (confirm('حذف العرض؟')) cp.PerformCallback('-1'); }" />
                </dx:ASPxButton>
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        </Items>
    </dx:ASPxFormLayout>
    <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
    <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
    <dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
    <dx:ASPxHiddenField ID="h_item_id" runat="server" ClientInstanceName="h_item_id" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<uc1:add_item runat="server" ID="add_item" />
<uc1:add_account runat="server" ID="add_account" />
<script type="text/javascript">
    var offer_f, offer_units = {};
    function offer_api() { return grid.batchEditApi; }
    function offer_ed(f) { return dx.o(grid.id + '_DXBatch_' + f); }
    // a command of the form; lines still being edited are committed first (the grid's update)
    function offer_cmd(p) {
        if (!offer_api().HasChanges()) return cp.PerformCallback(p);
        sessionStorage.offer_next = p; grid.UpdateEdit();
    }
    function offer_cp_end(s) {
        if (s.cp_redirect) location = s.cp_redirect_url;
    }
    function offer_grid_end(s) {
        var n = sessionStorage.offer_next; sessionStorage.removeItem('offer_next');
        if (s.cpAddAccount) offer_popup(pc_add_item, s.cpCusName);
        else if (n && !offer_api().HasChanges()) cp.PerformCallback(n);
    }
    // the popups of add_item / add_account opened with the typed name; once one has added, the page is read again
    // so that the lists hold the new item or account
    function offer_el(pc, id) { return dx.o(pc.id.replace('ASPxPopupControl2', id)); }
    function offer_popup(pc, name) { offer_el(pc, 'acc_name_add').SetText(name); pc.Show(); sessionStorage.offer_popup = 1; }
    // lines whose item was typed as a name that now exists get its id
    function offer_init(s) {
        if (sessionStorage.offer_popup && !pc_add_item.IsVisible() && !pc_add_account.IsVisible()) {
            sessionStorage.removeItem('offer_popup'); return s.Refresh();
        }
        var ed = offer_ed('item_id');
        offer_api().GetRowVisibleIndices().forEach(function (vi) {
            var v = offer_api().GetCellValue(vi, 'item_id'), it = v != null && isNaN(v) && ed.FindItemByText(String(v));
            if (it) { offer_api().SetCellValue(vi, 'item_id', it.value, it.text); offer_item(vi); }
        });
    }
    function offer_start(s, e) { offer_f = e.focusedColumn.fieldName; if (offer_f == 'unit_id') offer_units_of(e.visibleIndex); }
    function offer_end(s, e) {
        var vi = e.visibleIndex, api = offer_api(), it = api.GetCellValue(vi, 'item_id');
        if (offer_f == 'item_id' && it != null) {
            if (offer_ed('item_id').GetSelectedItem()) return offer_item(vi);   // picked from the list, else a barcode
            PageMethods.ProcessRequest_item_id(String(it), function (r) {
                if (!r) return isNaN(it) ? offer_popup(pc_add_item, String(it)) : api.SetCellValue(vi, 'item_id', null);   // an unknown number is no item
                api.SetCellValue(vi, 'item_id', +r[0], r[1]); offer_item(vi);
            });
        }
        else if (offer_f == 'unit_id') offer_price(vi);
        else if (offer_f == 'item_total') { var q = api.GetCellValue(vi, 'qty'); if (q) api.SetCellValue(vi, 'item_price', api.GetCellValue(vi, 'item_total') / q); }
        else if (offer_f == 'qty' || offer_f == 'item_price') offer_total(vi);
    }
    function offer_units_of(vi, done) {
        var it = offer_api().GetCellValue(vi, 'item_id'), ed = offer_ed('unit_id');
        if (it == null || isNaN(it)) return;
        var fill = function (u) {
            offer_units[it] = u; ed.ClearItems();
            u.forEach(function (x) { ed.AddItem(x.name, x.name); });
            ed.SetValue(offer_api().GetCellValue(vi, 'unit_id'));
            if (done) done(u);
        };
        if (offer_units[it]) fill(offer_units[it]); else PageMethods.ProcessRequest_units(+it, fill);
    }
    function offer_item(vi) {
        offer_units_of(vi, function (u) {
            var b = u.filter(function (x) { return x.u_val == 1; })[0] || u[0];
            if (b) { offer_api().SetCellValue(vi, 'unit_id', b.name); offer_price(vi); }
        });
    }
    // sale price of the unit in the offer's currency from ProcessRequest_qty
    function offer_price(vi) {
        var api = offer_api(), it = api.GetCellValue(vi, 'item_id'), un = api.GetCellValue(vi, 'unit_id');
        if (it == null || isNaN(it) || un == null) return;
        PageMethods.ProcessRequest_qty(String(it), String(un), String(curr.GetValue()), '8', false, String(br_name.GetValue()), '0', function (r) {
            api.SetCellValue(vi, 'item_price', +r[0]);
            if (api.GetCellValue(vi, 'qty') == null) api.SetCellValue(vi, 'qty', 1);
            offer_total(vi);
        });
    }
    function offer_total(vi) {
        var api = offer_api(), q = api.GetCellValue(vi, 'qty'), p = api.GetCellValue(vi, 'item_price');
        if (q != null && p != null) api.SetCellValue(vi, 'item_total', Math.round(q * p * 10000) / 10000);
    }
    function editor_KeyDown(s, e) {
        if (e.htmlEvent.keyCode != 13) return;
        e.htmlEvent.preventDefault();
        var b = s.GetMainElement().closest('.dxpc-c').querySelector('button');
        if (b) b.click();
    }
</script>
