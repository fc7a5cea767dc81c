<%@ Control Language="C#" AutoEventWireup="true" CodeFile="transactions_daily.ascx.cs" Inherits="userControls_transactions_daily" %>
<%@ Register Src="~/userControls/add_account.ascx" TagPrefix="uc1" TagName="add_account" %>
<%@ Register Src="~/userControls/add_curr_price.ascx" TagPrefix="uc1" TagName="add_curr_price" %>
<script>
    function save_cmd(p) { if (grid.batchEditApi.HasChanges()) { sessionStorage.save_cmd = p; grid.UpdateEdit(); } else cp.PerformCallback(p); }
    function grid_end(s) {
        var p = sessionStorage.save_cmd; sessionStorage.removeItem('save_cmd');
        if (s.cpAddAccount) cp.PerformCallback(s.cpCusName); else if (p && !s.batchEditApi.HasChanges()) cp.PerformCallback(p);
    }
</script>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select p_id tr_id, p_ref_no doc_ref_no, p_remarks remarks, date_, p_curr_id curr from transactions where comp_id=? and p_id=? and bill_id=-2 limit 1">
    <SelectParameters><asp:Parameter Name="comp_id" DefaultValue="0" /><asp:Parameter Name="tr_id" DefaultValue="0" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_gv" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select x.*, x.cr_amount*x.rate cr_curr_price, x.db_amount*x.rate db_curr_price from (select no_ id, cus_id cus_name, out amount,
        case when in_=1 then out else 0 end cr_amount, case when in_=-1 then out else 0 end db_amount, curr_id curr_name, remarks,
        case when curr_price=0 then 1 else curr_price end rate from tr_p_temps where session_id=? and user_id=? and bill_id=-2) x order by x.id">
    <SelectParameters><asp:SessionParameter Name="session_id" SessionField="session_id" /><asp:SessionParameter Name="user_id" SessionField="user_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_accounts" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name doc_ref_no from customers where comp_id=? order by name">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_curr" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from currency order by id" />
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <ClientSideEvents EndCallback="function(s){ if (s.cp_redirect) location = s.cp_redirect_url; }" />
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxHiddenField ID="hf" runat="server" />
        <dx:ASPxHiddenField ID="hf_opt" runat="server" />
        <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server" DataSourceID="SqlDataSource1">
            <Items>
                <dx:LayoutGroup Caption="قيد يومية" ColCount="3"><Items>
                    <dx:LayoutItem Caption="الرقم" FieldName="tr_id"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="tr_id" runat="server" ReadOnly="true" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem Caption="رقم القيد" FieldName="doc_ref_no"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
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
                    <dx:LayoutItem Caption="البيان" FieldName="remarks" ColSpan="2"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxTextBox ID="remarks" runat="server" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem ShowCaption="False" ColSpan="3"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxButton ID="btn_add" runat="server" Text="حفظ" AutoPostBack="false"><ClientSideEvents Click="function(){ save_cmd('1'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_print" runat="server" Text="حفظ وطباعة" AutoPostBack="false"><ClientSideEvents Click="function(){ save_cmd('5'); }" /></dx:ASPxButton>
                        <dx:ASPxButton ID="btn_delete" runat="server" Text="حذف" AutoPostBack="false"><ClientSideEvents Click="function(){ if (confirm('حذف القيد؟')) cp.PerformCallback('-1'); }" /></dx:ASPxButton>
                        <dx:ASPxLabel ID="label_error" runat="server" ForeColor="Red" />
                        <dx:ASPxTextBox ID="h_comp_id" runat="server" ClientVisible="false" />
                    </dx:LayoutItemNestedControlContainer></LayoutItemNestedControlCollection></dx:LayoutItem>
                    <dx:LayoutItem ShowCaption="False" ColSpan="3"><LayoutItemNestedControlCollection><dx:LayoutItemNestedControlContainer runat="server">
                        <dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource_gv" KeyFieldName="id"
                            OnBatchUpdate="ASPxGridView1_BatchUpdate" OnInitNewRow="ASPxGridView1_InitNewRow" OnRowUpdating="ASPxGridView1_RowUpdating"
                            OnRowValidating="ASPxGridView1_RowValidating" OnRowDeleting="ASPxGridView1_RowDeleting" OnRowDeleted="ASPxGridView1_RowDeleted"
                            OnCustomColumnDisplayText="ASPxGridView1_CustomColumnDisplayText" OnCustomSummaryCalculate="ASPxGridView1_CustomSummaryCalculate"
                            OnSummaryDisplayText="ASPxGridView1_SummaryDisplayText">
                            <ClientSideEvents EndCallback="grid_end" />
                            <Columns>
                                <dx:GridViewCommandColumn ShowDeleteButton="true">
                                    <FooterTemplate>
                                        <dx:ASPxButton ID="btnAdd" runat="server" Text="سطر جديد" AutoPostBack="false" OnLoad="btnAdd_Load"><ClientSideEvents Click="function(){ grid.AddNewRow(); }" /></dx:ASPxButton>
                                    </FooterTemplate>
                                </dx:GridViewCommandColumn>
                                <dx:GridViewDataComboBoxColumn FieldName="cus_name" Caption="الحساب">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_accounts" TextField="doc_ref_no" ValueField="id" DropDownStyle="DropDown"
                                        OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL">
                                        <Columns><dx:ListBoxColumn FieldName="acc_id" /><dx:ListBoxColumn FieldName="doc_ref_no" /><dx:ListBoxColumn FieldName="acc_parent" /></Columns>
                                    </PropertiesComboBox>
                                </dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataSpinEditColumn FieldName="cr_amount" Caption="مدين" />
                                <dx:GridViewDataSpinEditColumn FieldName="db_amount" Caption="دائن" />
                                <dx:GridViewDataComboBoxColumn FieldName="curr_name" Caption="العملة">
                                    <PropertiesComboBox DataSourceID="SqlDataSource_curr" TextField="name" ValueField="id" ValueType="System.Int32" />
                                </dx:GridViewDataComboBoxColumn>
                                <dx:GridViewDataTextColumn FieldName="remarks" Caption="البيان" />
                            </Columns>
                            <TotalSummary>
                                <dx:ASPxSummaryItem FieldName="cr_curr_price" ShowInColumn="cr_amount" SummaryType="Custom" Tag="C1_Sum" />
                                <dx:ASPxSummaryItem FieldName="db_curr_price" ShowInColumn="db_amount" SummaryType="Custom" Tag="C2_Sum" />
                            </TotalSummary>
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
