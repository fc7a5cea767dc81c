<%@ Control Language="C#" AutoEventWireup="true" CodeFile="account_tree2.ascx.cs" Inherits="userControls_account_tree2" %>
<script type="text/javascript">
    function editor_KeyDown(s, e) {
        var k = e.htmlEvent.keyCode;
        if (k == 13) { e.htmlEvent.preventDefault(); grid.UpdateEdit(); }
        else if (k == 27) grid.CancelEdit();
    }
</script>
<dx:ASPxComboBox ID="ASPxComboBox1" runat="server" DataSourceID="SqlDataSource_comp" TextField="name" ValueField="id" ValueType="System.Int32" />
<dx:ASPxComboBox ID="ASPxComboBox2" runat="server" DropDownStyle="DropDown" TextField="acc_name" ValueField="acc_parent" NullText="بحث عن حساب"
    OnItemsRequestedByFilterCondition="ASPxComboBox_OnItemsRequestedByFilterCondition_SQL">
    <Columns><dx:ListBoxColumn FieldName="acc_id" /><dx:ListBoxColumn FieldName="acc_name" /><dx:ListBoxColumn FieldName="acc_parent" /></Columns>
    <ClientSideEvents SelectedIndexChanged="function(s,e){ grid.PerformCallback(s.GetValue() || ''); }" />
</dx:ASPxComboBox>
أقل عدد أحرف للبحث: <dx:ASPxSpinEdit ID="FilterMinLengthSpinEdit" runat="server" Number="0" AutoPostBack="true" OnValueChanged="FilterMinLengthSpinEdit_ValueChanged" />
<div style="display:flex;gap:1em;align-items:flex-start">
<dx:ASPxCallbackPanel ID="ASPxCallbackPanel1" runat="server" ClientInstanceName="cp" OnCallback="ASPxCallbackPanel1_Callback">
    <PanelCollection><dx:PanelContent runat="server">
        <dx:ASPxTreeView ID="treeView" runat="server" OnVirtualModeCreateChildren="treeView_VirtualModeCreateChildren">
            <ClientSideEvents NodeClick="function(s,e){ grid.PerformCallback(e.node.text); }" />
        </dx:ASPxTreeView>
    </dx:PanelContent></PanelCollection>
</dx:ASPxCallbackPanel>
<dx:ASPxGridView ID="ASPxGridView1" runat="server" ClientInstanceName="grid" DataSourceID="SqlDataSource1" KeyFieldName="acc_id"
    OnRowInserting="ASPxGridView1_RowInserting" OnRowUpdating="ASPxGridView1_RowUpdating" OnInitNewRow="ASPxGridView1_InitNewRow"
    OnDetailRowGetButtonVisibility="ASPxGridView1_DetailRowGetButtonVisibility" OnDataBinding="ASPxGridView1_DataBinding"
    OnCellEditorInitialize="ASPxGridView1_CellEditorInitialize" OnCustomCallback="ASPxGridView1_CustomCallback">
    <Columns>
        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" />
        <dx:GridViewDataTextColumn FieldName="acc_no" Caption="رقم الحساب"><EditFormSettings Visible="False" /></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="acc_name" Caption="اسم الحساب" />
        <dx:GridViewDataComboBoxColumn FieldName="acc_type" Caption="النوع">
            <PropertiesComboBox ValueType="System.Int32"><Items><dx:ListEditItem Text="رئيسي" Value="0" /><dx:ListEditItem Text="فرعي" Value="1" /></Items></PropertiesComboBox>
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataComboBoxColumn FieldName="parent_id" Caption="الحساب الرئيسي">
            <PropertiesComboBox DataSourceID="SqlDataSource_tree" TextField="name" ValueField="id" ValueType="System.Int32" />
        </dx:GridViewDataComboBoxColumn>
        <dx:GridViewDataTextColumn FieldName="phone" Caption="الهاتف" />
        <dx:GridViewDataTextColumn FieldName="address" Caption="العنوان" />
        <dx:GridViewDataTextColumn FieldName="email" Caption="البريد" />
    </Columns>
    <SettingsPager Mode="ShowAllRecords" />
    <SettingsBehavior AllowFocusedRow="true" />
    <ClientSideEvents BeginCallback="function(s,e){ sessionStorage.acc_tree = e.command == 'UPDATEEDIT' ? 1 : ''; }"
        EndCallback="function(s,e){ if (sessionStorage.acc_tree || s.cpParentValue != null) { sessionStorage.acc_tree = ''; cp.PerformCallback(s.cpParentValue || '1'); } }" />
</dx:ASPxGridView>
</div>
<asp:SqlDataSource ID="SqlDataSource1" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select a.id_no acc_id, a.acc_no, a.name acc_name, 1 acc_type, a.acc_p_id parent_id, a.gsm phone, a.address, a.email from customers a where a.acc_p_id=? and a.comp_id=?
        union all select id, id, name, 0, parent_id, null, null, null from account_tree where parent_id=? order by 4, 2">
    <SelectParameters>
        <asp:Parameter Name="acc_p_id" DefaultValue="0" />
        <asp:ControlParameter Name="comp_id" ControlID="ASPxComboBox1" PropertyName="Value" />
        <asp:Parameter Name="parent_id" DefaultValue="0" />
    </SelectParameters>
</asp:SqlDataSource>
<asp:SqlDataSource ID="SqlDataSource_tree" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select 0 id, '-' as name union all select id, name from account_tree order by 1" />
<asp:SqlDataSource ID="SqlDataSource_comp" runat="server" ProviderName="<%$ ConnectionStrings:ConnectionString.ProviderName %>" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
    SelectCommand="select id, name from companies where id=?">
    <SelectParameters><asp:SessionParameter Name="comp_id" SessionField="comp_id" /></SelectParameters>
</asp:SqlDataSource>
