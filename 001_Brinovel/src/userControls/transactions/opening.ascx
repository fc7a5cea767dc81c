<%@ Control Language="C#" AutoEventWireup="true" CodeFile="opening.ascx.cs" Inherits="userControls_transactions_opening" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc1" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc1" TagName="add_curr_price" %>
<script>
    function open_row(s, e) {
        s.GetRowValues(e.visibleIndex, 'id;cr_amount;db_amount;date_;remarks;curr_id;fund_name', function (v) {
            tr_id.SetText(v[0]); amount.SetValue(+v[1] + +v[2]); l_cr_db.SetValue(+v[2] == 0 ? '1' : '-1'); date_.SetValue(v[3]);
            remarks.SetText(v[4]); curr.SetValue(v[5]); hf.Set('cbVal', v[6]); cp.PerformCallback('-200');
        });
    }
</script>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id, a.date_, a.remarks, a.curr_id, f.name fund_name,
        case when a.cus_id=a.fund_id then 0 else a.out end cr_amount, case when a.cus_id=a.fund_id then a.out else 0 end db_amount
        from transactions_v a left join customers f on f.id=a.fund_id and f.comp_id=a.comp_id
        where a.bill_id=-1 and a.comp_id=? and (case when a.cus_id=a.fund_id then a.t_cus_id else a.cus_id end)=? order by a.date_, a.id">
    <SelectParameters><asp:Parameter Name="comp_id" DefaultValue="0" /><asp:Parameter Name="b_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency order by id" />
<asp:SqlDataSource ID="SqlDataSource_funds" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select name from customers where comp_id=? and acc_p_id=211 order by id">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
        <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server">
            <Items>
                <dx:LayoutGroup Caption="رصيد إفتتاحي" ColCount="3"><Items>
                    <dx:LayoutItem Caption="الحساب" ColSpan="2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="acc_name" runat="server" DropDownStyle="DropDown" TextField="acc_name" ValueField="id"
                            OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL">
                            <Columns><dx:ListBoxColumn FieldName="acc_id" /><dx:ListBoxColumn FieldName="acc_name" /><dx:ListBoxColumn FieldName="acc_parent" /></Columns>
                            <ClientSideEvents ValueChanged="function(s){ grid.PerformCallback(s.GetValue()); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الرقم"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" ClientInstanceName="tr_id" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="المبلغ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="amount" runat="server" ClientInstanceName="amount" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server" ClientInstanceName="date_" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العملة"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="curr" runat="server" ClientInstanceName="curr" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الحساب المقابل"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxHyperLink ID="fund_name" runat="server" ClientInstanceName="fund_name" />
                        <dx:ASPxButton ID="btn_fund" runat="server" Text="..." AutoPostBack="false"><ClientSideEvents Click="function(){ pc_fund.Show(); }" /></dx:ASPxButton>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="البيان" ColSpan="2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="remarks" runat="server" ClientInstanceName="remarks" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Name="l_add" ShowCaption="False" ColSpan="3"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxButton ID="btn_debit" runat="server" Text="مدين" AutoPostBack="false"><ClientSideEvents Click="function(){ cp.PerformCallback('1'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_credit" runat="server" Text="دائن" AutoPostBack="false"><ClientSideEvents Click="function(){ cp.PerformCallback('-1'); }" /></dx:ASPxButton>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Name="l_save" ShowCaption="False" ColSpan="3"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="l_cr_db" runat="server" ClientInstanceName="l_cr_db" RepeatDirection="Horizontal">
                            <Items><dx:ListEditItem Text="مدين" Value="1" /><dx:ListEditItem Text="دائن" Value="-1" /></Items>
                        </dx:ASPxRadioButtonList>
                        <dx:ASPxButton ID="btn_save" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(){ cp.PerformCallback('2'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(){ if (confirm('حذف الرصيد؟')) cp.PerformCallback('3'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_new" runat="server" Text="جديد" AutoPostBack="false"><ClientSideEvents Click="function(){ cp.PerformCallback('-300'); }" /></dx:ASPxButton>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items></dx:LayoutGroup>
            </Items>
        </dx:ASPxFormLayout>
        <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" ClientInstanceName="pc_fund" HeaderText="الحساب المقابل" Modal="true">
            <ContentCollection><dx:PopupControlContentControl runat="server">
                حساب جديد <dx:ASPxButtonEdit ID="account_money" runat="server" OnButtonClick="account_money_ButtonClick"><Buttons><dx:EditButton Text="إضافة" /></Buttons></dx:ASPxButtonEdit>
                <dx:ASPxRadioButtonList ID="ASPxRadioButtonList1" runat="server" DataSourceID="SqlDataSource_funds" TextField="name" ValueField="name">
                    <ClientSideEvents ValueChanged="function(s){ hf.Set('cbVal', s.GetValue()); fund_name.SetText(s.GetValue()); pc_fund.Hide(); }" />
                </dx:ASPxRadioButtonList>
            </dx:PopupControlContentControl></ContentCollection>
        </dx:ASPxPopupControl>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
    OnCustomCallback="ASPxGridView1_CustomCallback" OnRowDeleting="ASPxGridView1_RowDeleting" OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
    <ClientSideEvents RowDblClick="open_row" />
    <Columns>
        <dx:GridViewCommandColumn ShowDeleteButton="true" />
        <dx:GridViewDataDateColumn FieldName="date_" Caption="التاريخ" />
        <dx:GridViewDataTextColumn FieldName="cr_amount" Caption="مدين" />
        <dx:GridViewDataTextColumn FieldName="db_amount" Caption="دائن" />
        <dx:GridViewDataComboBoxColumn FieldName="curr_id" Caption="العملة"><PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" /></dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="fund_name" Caption="الحساب المقابل" />
        <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
    </Columns>
    <SettingsBehavior ConfirmDelete="true" />
    <SettingsPager Mode="ShowAllRecords" />
</dx:ASPxGridView>
<uc1:add_account runat="server" ID="add_account" />
<uc1:add_curr_price runat="server" ID="add_curr_price" />
