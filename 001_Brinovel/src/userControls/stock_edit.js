// Client side of the stock editors (move_edit, adj_edit, inv_edit): the lines of the batch grid (units, cost,
// stock from the page's PageMethods) and the form's commands (callbacks of cp).
var se_f, se_units = {};
function se_api() { return grid.batchEditApi; }
function se_ed(f) { return dx.o(grid.id + '_DXBatch_' + f); }
// lines still being edited are committed (grid update) before the command runs
function se_cmd(p) {
    if (!se_api().HasChanges()) return cp.PerformCallback(p);
    sessionStorage.se_next = p; grid.UpdateEdit();
}
function se_grid_end(s) {
    var n = sessionStorage.se_next; sessionStorage.removeItem('se_next');
    if (s.cpAddAccount) cp.PerformCallback(s.cpCusName);
    else if (n && !se_api().HasChanges()) cp.PerformCallback(n);
}
function se_cp_end(s) {
    if (s.cp_error) alert('لم يتم الحفظ');
    if (s.cp_redirect) location = s.cp_redirect_url;
}
// lines whose item was typed as a name that now exists (e.g. just added) get its id
function se_init() {
    var api = se_api(), ed = se_ed('item_id');
    api.GetRowVisibleIndices().forEach(function (vi) {
        var v = api.GetCellValue(vi, 'item_id'), it = v != null && isNaN(v) && ed.FindItemByText(String(v));
        if (it) { api.SetCellValue(vi, 'item_id', it.value, it.text); se_item(vi); }
    });
}
function se_start(s, e) { se_f = e.focusedColumn.fieldName; if (se_f == 'unit_id') se_units_of(e.visibleIndex); }
function se_end(s, e) {
    var vi = e.visibleIndex, api = se_api(), it = api.GetCellValue(vi, 'item_id');
    if (se_f == 'item_id' && it != null) {
        if (se_ed('item_id').GetSelectedItem()) return se_item(vi);   // picked from the list, else a barcode
        PageMethods.ProcessRequest_item_id(String(it), function (r) {
            if (!r) return isNaN(it) ? cp.PerformCallback(String(it)) : api.SetCellValue(vi, 'item_id', null);   // an unknown number is no item
            api.SetCellValue(vi, 'item_id', +r[0], r[1]); se_item(vi);
        });
    }
    else if (se_f == 'unit_id') se_qty(vi);
}
function se_units_of(vi, done) {
    var it = se_api().GetCellValue(vi, 'item_id'), ed = se_ed('unit_id');
    if (it == null || isNaN(it)) return;
    var fill = function (u) {
        se_units[it] = u; ed.ClearItems();
        u.forEach(function (x) { ed.AddItem(x.name, x.name); });
        ed.SetValue(se_api().GetCellValue(vi, 'unit_id'));
        if (done) done(u);
    };
    if (se_units[it]) fill(se_units[it]); else PageMethods.ProcessRequest_units(+it, fill);
}
function se_item(vi) {
    se_units_of(vi, function (u) {
        var b = u.filter(function (x) { return x.u_val == 1; })[0] || u[0];
        if (b) { se_api().SetCellValue(vi, 'unit_id', b.name); se_qty(vi); }
    });
}
// stock of the unit in the branch and, where the lines have a price, the cost of the unit
function se_qty(vi) {
    var api = se_api(), it = api.GetCellValue(vi, 'item_id'), un = api.GetCellValue(vi, 'unit_id');
    if (it == null || isNaN(it) || un == null) return;
    PageMethods.ProcessRequest_qty(String(it), String(un), '0', '', false, String(br_name.GetValue()), function (r) {
        var u = (se_units[it] || []).filter(function (x) { return x.name == un; })[0];
        if (se_ed('item_price')) api.SetCellValue(vi, 'item_price', +r[0] * (u ? u.u_val : 1));
        if (api.GetCellValue(vi, 'qty') == null) api.SetCellValue(vi, 'qty', 1);
        document.getElementById('se_info').textContent = 'المتاح: ' + r[1];
    });
}
