<%@ Control Language="C#" AutoEventWireup="true" CodeFile="doc_in.ascx.cs" Inherits="userControls_transactions_doc_in" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc1" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc1" TagName="add_curr_price" %>
<%@ Register Src="~/userControls/add_curr_price_tr.ascx" TagPrefix="uc1" TagName="add_curr_price_tr" %>
<script>
    function save_cmd(p) { if (grid.batchEditApi.HasChanges()) { sessionStorage.save_cmd = p; grid.UpdateEdit(); } else cp.PerformCallback(p); }
    function grid_end(s) {
        var p = sessionStorage.save_cmd; sessionStorage.removeItem('save_cmd');
        if (s.cpAddAccount) cp.PerformCallback(s.cpCusName); else if (p && !s.batchEditApi.HasChanges()) cp.PerformCallback(p);
    }
</script>
<asp:SqlDataSource ID="SqlDataSource_form" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.p_id tr_id, a.p_ref_no doc_ref_no, a.p_remarks remarks, a.date_, a.p_curr_id curr, c.name fund_name
        from tr_p_temps a left join customers c on c.id=a.cash_id and c.comp_id=? where a.session_id=? and a.user_id=? order by a.no_ limit 1">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:SessionParameter Name="session_id" SessionField="session_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select no_ id, cus_id cus_name, out amount, curr_id curr_name, remarks from tr_p_temps where session_id=? and user_id=? and bill_id=-3 order by no_">
    <SelectParameters><asp:SessionParameter Name="session_id" SessionField="session_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from customers where comp_id=? and name<>? and acc_p_id::text not like '211%' order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /><asp:Parameter Name="fund_name" DefaultValue="" ConvertEmptyStringToNull="false" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_cash" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select name from customers where comp_id=? and (acc_p_id::text like '121%' or acc_p_id::text like '122%') order by id desc">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s){ if (s.cp_redirect) location = s.cp_redirect_url; }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxHiddenField ID="hf" runat="server" ClientInstanceName="hf" />
        <dx:ASPxHiddenField ID="hf_opt" runat="server" />
        <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource_form" OnLayoutItemDataBound="ASPxFormLayout1_LayoutItemDataBound">
            <Items>
                <dx:LayoutGroup Name="form_title" Caption="سند قبض" ColCount="3"><Items>
                    <dx:LayoutItem Caption="النوع"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxRadioButtonList ID="ASPxRadioButtonList2" runat="server" ValueType="System.Int32" RepeatDirection="Horizontal">
                            <Items><dx:ListEditItem Text="قبض" Value="5" /><dx:ListEditItem Text="صرف" Value="6" /></Items>
                            <ClientSideEvents ValueChanged="function(){ cp.PerformCallback('4'); }" />
                        </dx:ASPxRadioButtonList>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الرقم" FieldName="tr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم السند" FieldName="doc_ref_no"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="doc_ref_no" runat="server" NumberType="Integer" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="التاريخ" FieldName="date_"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxDateEdit ID="date_" runat="server"><ClientSideEvents ValueChanged="function(){ cp.PerformCallback('2'); }" /></dx:ASPxDateEdit>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="العملة" FieldName="curr"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxComboBox ID="curr" runat="server" DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32">
                            <ClientSideEvents ValueChanged="function(){ cp.PerformCallback('2'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="الصندوق" FieldName="fund_name"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxHyperLink ID="fund_name" runat="server" />
                        <dx:ASPxComboBox ID="cash_list" runat="server" DataSourceID="SqlDataSource_cash" TextField="name" ValueField="name" NullText="تغيير الصندوق">
                            <ClientSideEvents ValueChanged="function(s){ hf.Set('cbVal', s.GetValue()); cp.PerformCallback('3'); }" />
                        </dx:ASPxComboBox>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="المبلغ"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxSpinEdit ID="amount" runat="server" OnValidation="amount_Validation" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="البيان" FieldName="remarks" ColSpan="2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="remarks" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem ShowCaption="False" ColSpan="3"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(){ save_cmd('1'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false"><ClientSideEvents Click="function(){ save_cmd('5'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(){ if (confirm('حذف السند؟')) cp.PerformCallback('-1'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="curr_price_list" runat="server" Text="أسعار العملات" AutoPostBack="false">
                            <ClientSideEvents Click="function(){ hf_bill_id.Set('cpVal', -3); pc_curr_list.Show(); cp_curr_list.PerformCallback('-1'); }" />
                        </dx:ASPxButton>
                        <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items></dx:LayoutGroup>
                <dx:LayoutGroup Name="form_accounts" Caption="من حسابات:"><Items>
                    <dx:LayoutItem ShowCaption="False"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
                            OnBatchUpdate="ASPxGridView1_BatchUpdate" OnInitNewRow="ASPxGridView1_InitNewRow" OnRowUpdating="ASPxGridView1_RowUpdating"
                            OnRowValidating="ASPxGridView1_RowValidating" OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted"
                            OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText">
                            <ClientSideEvents EndCallback="grid_end" />
                            <Columns>
                                <dx:GridViewCommandColumn ShowDeleteButton="true">
                                    <FooterTemplate>
                                        <dx:ASPxButton ID="btnAdd" runat="server" Text="سطر جديد" AutoPostBack="false" OnLoad="btnAdd_Load"><ClientSideEvents Click="function(){ grid.AddNewRow(); }" /></dx:ASPxButton>
                                    </FooterTemplate>
                                </dx:GridViewCommandColumn>
                                <dx:GridViewDataComboBoxColumn FieldName="cus_name" Caption="الحساب">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_accounts" TextField="name" ValueField="id" DropDownStyle="DropDown" />
                                </dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataSpinEditColumn FieldName="amount" Caption="المبلغ" />
                                <dx:GridViewDataComboBoxColumn FieldName="curr_name" Caption="العملة">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
                                </dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
                            </Columns>
                            <TotalSummary><dx:ASPxSummaryItem FieldName="amount" SummaryType="Sum" Tag="C2_Sum" DisplayFormat="{0:n2}" /></TotalSummary>
                            <Settings ShowFooter="true" />
                            <SettingsPager Mode="ShowAllRecords" />
                            <SettingsEditing Mode="Batch" />
                        </dx:ASPxGridView>
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                </Items></dx:LayoutGroup>
            </Items>
        </dx:ASPxFormLayout>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<uc1:add_account runat="server" ID="add_account" />
<uc1:add_curr_price runat="server" ID="add_curr_price" />
<uc1:add_curr_price_tr runat="server" ID="add_curr_price_tr" />
