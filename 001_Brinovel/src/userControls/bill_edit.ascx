<%@ Control Language="C#" AutoEventWireup="true" CodeFile="bill_edit.ascx.cs" Inherits="userControls_bill_edit" %>
<%@ Register Src="~/userControls/add_item.ascx" TagPrefix="uc1" TagName="add_item" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc1" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc1" TagName="add_curr_price" %>
<%@ Register Src="~/userControls/add_cash_account.ascx" TagPrefix="uc1" TagName="add_cash_account" %>
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePageMethods="true" />
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id as tr_id, a.bill_no2, a.date_, a.due_date, a.is_back, a.bill_type, a.br_id, coalesce(a.cus_id::text, a.param2) as cus_id, a.curr_id,
        (select c.name from customers c where c.id=a.cash_id and c.comp_id=a.comp_id) as fund_name, a.remarks, a.discount_id,
        case when a.discount_id=0 then coalesce((select round(100*sum(b.d_val)/nullif(sum(b.qty*b.u_val*(b.cost_price+b.sls_u_price)),0),2) from bill_transactions b where b.bill_id=a.id),0) else a.d_amount end as discount
        from bills a where a.id::text=? and a.tr_type=? and a.comp_id=?">
    <SelectParameters>
        <asp:SessionParameter Name="bill_tr_id" SessionField="bill_tr_id" DefaultValue="0" Type="String" />
        <asp:Parameter Name="tr_type" DefaultValue="1" />
        <asp:SessionParameter Name="comp_id" SessionField="comp_id" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.no_ as id, a.item_id, b.name as unit_id, a.qty, round(a.price*a.u_val,4) as item_price, round(a.qty*a.price*a.u_val,4) as item_total,
        a.tax_id, a.t_val, a.d_val, a.remark, a.selected from items_temp a left join units b on b.id=a.unit_id where a.session_id=? and a.user_id=? order by a.no_">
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
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from customers where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_tax" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from tax order by id" />
<asp:SqlDataSource ID="SqlDataSource_tran_type" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from tran_type order by id" />
<asp:SqlDataSource ID="SqlDataSource_discount_type" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from discount_type order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="bill_cp_end" />
    <PanelCollection><dx:PanelContent runat="server">
    <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
        <Items>
            <dx:LayoutGroup Name="form_title" Caption="فاتورة بيع" ColCount="4">
                <Items>
                    <dx:LayoutItem Caption="الرقم" FieldName="tr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم الفاتورة" FieldName="bill_no2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="تاريخ الاستحقاق" FieldName="due_date"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="due_date" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الفرع" FieldName="br_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="br_name" runat="server" ClientInstanceName="br_name" DataSourceID="SqlDataSource_branches" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(s,e){ bill_cmd('7'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العميل" Name="l_cus_name" FieldName="cus_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="cus_name" runat="server" DropDownStyle="DropDown" TextField="acc_name" ValueField="id" TextFormatString="{1}"
                            OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL" OnItemRequestedByValue="ASPxComboBox_OnItemRequestedByValue_SQL" OnButtonClick="cus_name_ButtonClick">
                            <Columns><dx:ListBoxColumn FieldName="acc_id" /><dx:ListBoxColumn FieldName="acc_name" /><dx:ListBoxColumn FieldName="phone" /></Columns>
                            <Buttons><dx:EditButton Text="كشف حساب" /></Buttons>
                            <ClientSideEvents EndCallback="function(s,e){ window.open('report_customer_details.aspx'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العملة" FieldName="curr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="curr" runat="server" ClientInstanceName="curr" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="نوع الفاتورة" FieldName="bill_type"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" ValueType="System.Int32" RepeatDirection="Horizontal">
                            <Items><dx:ListEditItem Text="نقدي" Value="1" /><dx:ListEditItem Text="آجل" Value="2" /></Items>
                            <ClientSideEvents ValueChanged="function(s,e){ bill_cmd('4'); }" />
                        </dx:ASPxRadioButtonList>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الصندوق" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxHyperLink ID="fund_name" runat="server">
                            <ClientSideEvents Init="function(s,e){ s.GetMainElement().onclick = function(){ pc_add_cash.Show(); return false; }; }" />
                        </dx:ASPxHyperLink>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="مرتجع" FieldName="is_back"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxCheckBox ID="chk_is_back" runat="server" ClientInstanceName="chk_is_back">
                            <ClientSideEvents CheckedChanged="function(s,e){ bill_cmd(s.GetChecked() &amp;&amp; hf_opt.Get('cbVal') == '2' ? '6' : '7'); }" />
                        </dx:ASPxCheckBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الخصم" FieldName="discount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="discount" runat="server">
                            <ClientSideEvents ValueChanged="bill_discount" />
                        </dx:ASPxSpinEdit>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="نوع الخصم" FieldName="discount_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="discount_type" runat="server" DataSourceID="SqlDataSource_discount_type" TextField="name" ValueField="id" ValueType="System.Int32" RepeatDirection="Horizontal">
                            <ClientSideEvents ValueChanged="bill_discount" />
                        </dx:ASPxRadioButtonList>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="المبلغ المدفوع" Name="paid_amount"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="p_amount" runat="server">
                            <ClientSideEvents ValueChanged="function(s,e){ bill_cmd('12'); }" />
                        </dx:ASPxSpinEdit>
                        <dx:ASPxLabel ID="label_error" runat="server" ForeColor="Red" />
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
                    <ClientSideEvents Init="bill_init" BatchEditStartEditing="bill_start" BatchEditEndEditing="bill_end" EndCallback="bill_grid_end" />
                    <Columns>
                        <dx:GridViewCommandColumn ShowDeleteButton="true" />
                        <dx:GridViewDataCheckColumn FieldName="selected" Caption="إرجاع" Visible="false">
                            <PropertiesCheckEdit ValueType="System.Int32" ValueChecked="1" ValueUnchecked="0" />
                        </dx:GridViewDataCheckColumn>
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
                <span id="bill_info"></span>
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
            <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                <dx:ASPxButton ID="btnAdd" runat="server" Text="سطر جديد" AutoPostBack="false" OnLoad="btnAdd_Load">
                    <ClientSideEvents Click="function(s,e){ grid.AddNewRow(); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ bill_cmd('1'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_save_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ bill_cmd('13'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_print" runat="server" Text="طباعة" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ bill_cmd('5'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ if (confirm('حذف الفاتورة؟')) cp.PerformCallback('-1'); }" />
                </dx:ASPxButton>
                <dx:ASPxButton ID="btn_new" runat="server" Text="جديد" AutoPostBack="false">
                    <ClientSideEvents Click="function(s,e){ location = 'add_bill.aspx?t=' + bill_t() + '&amp;id=0'; }" />
                </dx:ASPxButton>
                <dx:ASPxSpinEdit ID="amount" runat="server" ClientVisible="false" OnValidation="amount_Validation" />
                <dx:ASPxSpinEdit ID="ASPxFormLayout1_E1" runat="server" ClientVisible="false" />
            </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
        </Items>
    </dx:ASPxFormLayout>
    <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientInstanceName="h_comp_id" ClientVisible="false" />
    <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
    <dx:ASPxHiddenField ID="hf_tr_id" runat="server" ClientInstanceName="hf_tr_id" />
    <dx:ASPxHiddenField ID="hf_b_tr_id" runat="server" ClientInstanceName="hf_b_tr_id" />
    <dx:ASPxHiddenField ID="hf_opt" runat="server" ClientInstanceName="hf_opt" />
    <dx:ASPxHiddenField ID="hf_change" runat="server" ClientInstanceName="hf_change" />
    <dx:ASPxHiddenField ID="h_item_id" runat="server" ClientInstanceName="h_item_id" />
    <dx:ASPxHint ID="ASPxHint1" runat="server" />
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<uc1:add_item runat="server" ID="add_item" OnAccountAdded="UserControlChild1_AccountAdded" />
<uc1:add_account runat="server" ID="add_account" OnAccountAdded="UserControlChild1_AccountAdded" />
<uc1:add_curr_price runat="server" ID="add_curr_price" OnAccountAdded="UserControlChild1_AccountAdded" />
<uc1:add_cash_account runat="server" ID="add_cash_account" />
<script type="text/javascript">
    var bill_f, bill_units = {};
    function bill_t() { return new URLSearchParams(location.search).get('t') || '1'; }
    function bill_api() { return grid.batchEditApi; }
    function bill_ed(f) { return dx.o(grid.id + '_DXBatch_' + f); }
    // a command of the form; lines still being edited are committed first (callback 10)
    function bill_cmd(p) {
        if (!bill_api().HasChanges()) return cp.PerformCallback(p);
        sessionStorage.bill_next = p; cp.PerformCallback('10');
    }
    function bill_cp_end(s) {
        var n = sessionStorage.bill_next; sessionStorage.removeItem('bill_next');
        if (n && !bill_api().HasChanges()) return s.PerformCallback(n);
        if (s.cp_error) alert('لم يتم الحفظ');
        if (s.cp_redirect) location = s.cp_redirect_url;
    }
    function bill_discount() { hf_change.Set('cbVal', '1'); bill_cmd('2'); }
    function cash_account_selected(name) { hf.Set('cbVal', name); bill_cmd('3'); }
    function bill_grid_end(s) {
        if (s.cpAddAccount) cp.PerformCallback(s.cpCusName);
        else if (s.cpHasChnage) cp.PerformCallback('11');
    }
    // lines whose item was typed as a name that now exists (e.g. after adding it) get its id
    function bill_init(s) {
        var ed = bill_ed('item_id');
        bill_api().GetRowVisibleIndices().forEach(function (vi) {
            var v = bill_api().GetCellValue(vi, 'item_id'), it = v != null && isNaN(v) && ed.FindItemByText(String(v));
            if (it) { bill_api().SetCellValue(vi, 'item_id', it.value, it.text); bill_item(vi); }
        });
    }
    function bill_start(s, e) { bill_f = e.focusedColumn.fieldName; if (bill_f == 'unit_id') bill_units_of(e.visibleIndex); }
    function bill_end(s, e) {
        var vi = e.visibleIndex, api = bill_api(), it = api.GetCellValue(vi, 'item_id');
        if (bill_f == 'item_id' && it != null) {
            if (bill_ed('item_id').GetSelectedItem()) return bill_item(vi);   // picked from the list, else a barcode
            PageMethods.ProcessRequest_item_id(String(it), function (r) {
                if (!r) return isNaN(it) ? cp.PerformCallback(String(it)) : api.SetCellValue(vi, 'item_id', null);   // an unknown number is no item
                api.SetCellValue(vi, 'item_id', +r[0], r[1]); bill_item(vi);
            });
        }
        else if (bill_f == 'unit_id') bill_price(vi);
        else if (bill_f == 'item_total') { var q = api.GetCellValue(vi, 'qty'); if (q) api.SetCellValue(vi, 'item_price', api.GetCellValue(vi, 'item_total') / q); }
        else if (bill_f == 'qty' || bill_f == 'item_price') bill_total(vi);
    }
    // the units of the line's item go into the unit editor (PageMethods, cached per item)
    function bill_units_of(vi, done) {
        var it = bill_api().GetCellValue(vi, 'item_id'), ed = bill_ed('unit_id');
        if (it == null || isNaN(it)) return;
        var fill = function (u) {
            bill_units[it] = u; ed.ClearItems();
            u.forEach(function (x) { ed.AddItem(x.name, x.name); });
            ed.SetValue(bill_api().GetCellValue(vi, 'unit_id'));
            if (done) done(u);
        };
        if (bill_units[it]) fill(bill_units[it]); else PageMethods.ProcessRequest_units(+it, fill);
    }
    function bill_item(vi) {
        bill_units_of(vi, function (u) {
            var b = u.filter(function (x) { return x.u_val == 1; })[0] || u[0];
            if (b) { bill_api().SetCellValue(vi, 'unit_id', b.name); bill_price(vi); }
        });
    }
    // price of the unit for this bill (and the quantity available) from ProcessRequest_qty
    function bill_price(vi) {
        var api = bill_api(), it = api.GetCellValue(vi, 'item_id'), un = api.GetCellValue(vi, 'unit_id');
        if (it == null || isNaN(it) || un == null) return;
        PageMethods.ProcessRequest_qty(String(it), String(un), String(curr.GetValue()), bill_t(), chk_is_back.GetChecked(),
            String(br_name.GetValue()), String(hf_b_tr_id.Get('cbVal') || 0), function (r) {
                api.SetCellValue(vi, 'item_price', +r[0]);
                if (api.GetCellValue(vi, 'qty') == null) api.SetCellValue(vi, 'qty', 1);
                bill_total(vi);
                document.getElementById('bill_info').textContent = 'المتاح: ' + r[1] + (bill_t() == '1' ? ' - سعر الشراء: ' + r[2] : '');
            });
    }
    function bill_total(vi) {
        var api = bill_api(), q = api.GetCellValue(vi, 'qty'), p = api.GetCellValue(vi, 'item_price');
        if (q != null && p != null) api.SetCellValue(vi, 'item_total', Math.round(q * p * 10000) / 10000);
    }
    // Enter in a popup's editor presses the popup's button
    function editor_KeyDown(s, e) {
        if (e.htmlEvent.keyCode != 13) return;
        e.htmlEvent.preventDefault();
        var b = s.GetMainElement().closest('.dxpc-c').querySelector('button');
        if (b) b.click();
    }
</script>
