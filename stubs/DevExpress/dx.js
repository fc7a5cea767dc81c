/* Stand-in for the DevExpress client API (ASPxClient* objects): each control gets a global object named by its
   ClientInstanceName (else its ClientID). Callbacks are postbacks: PerformCallback(arg) = __doPostBack(UniqueID, arg);
   after the reload the server's JSProperties are set on the object and, for the postback's target, EndCallback runs. */
var dx = (function () {
	var objs = {}, order = [], pending = {}, ended = {};
	var $ = id => document.getElementById(id), qa = (el, q) => el ? Array.from(el.querySelectorAll(q)) : [];
	function fn(s) {
		if (!s || typeof s === 'function') return s;
		if (/^[\w$.]+$/.test(s)) return (a, b) => { var f = s.split('.').reduce((o, k) => o && o[k], window); if (typeof f === 'function') return f(a, b); };
		try { return (0, eval)('(' + s + ')'); } catch (ex) { console.error('dx: bad handler', s, ex); }
	}
	function fire(o, name, e) { e = e || {}; var f = fn(o.ev[name]); if (f) f(o, e); return e; }
	function post(o, arg) { __doPostBack(o.uid, arg == null ? '' : String(arg)); }
	var num = v => v === '' || v == null ? null : isNaN(Number(v)) ? v : Number(v);
	var pad = n => (n < 10 ? '0' : '') + n;
	var iso = d => d ? d.getFullYear() + '-' + pad(d.getMonth() + 1) + '-' + pad(d.getDate()) : '';
	function parseDate(s) { var m = /^(\d{4})-(\d\d)-(\d\d)(?:[T ](\d\d):(\d\d))?/.exec(s || ''); return m ? new Date(+m[1], m[2] - 1, +m[3], +(m[4] || 0), +(m[5] || 0)) : null; }

	class Ctl {
		constructor(id, name, o) { this.id = id; this.name = name; this.uid = o.uid; this.ev = o.ev || {}; this.opt = o; }
		el() { return $(this.id); }
		GetMainElement() { return this.el(); }
		SetVisible(v) { var e = this.el(); if (e) e.style.display = v ? '' : 'none'; }
		GetVisible() { var e = this.el(); return !!e && e.style.display !== 'none'; }
		SetClientVisible(v) { this.SetVisible(v); }
		SetEnabled(v) { this.enabled = v; var e = this.el(); qa(e, 'input,select,textarea,button').concat(e && e.tagName === 'BUTTON' ? [e] : []).forEach(i => i.disabled = !v); }
		GetEnabled() { return this.enabled !== false && !this.opt.disabled; }
		PerformCallback(arg) { fire(this, 'BeginCallback'); post(this, arg); }
		InCallback() { return false; }
		AdjustControl() { }
		Focus() { var i = $(this.id + '_I') || this.el(); if (i && i.focus) i.focus(); }
		init() { }
	}
	class Edit extends Ctl {
		input() { return $(this.id + '_I'); }
		GetInputElement() { return this.input(); }
		raw() { var i = this.input(); return i ? i.value : ''; }
		GetText() { return this.raw(); }
		SetText(t) { var i = this.input(); if (i) i.value = t == null ? '' : t; }
		GetValue() { var v = this.raw(); return v === '' ? null : v; }
		SetValue(v) { this.SetText(v); }
		Clear() { this.SetValue(null); }
		Validate() { return true; }
		GetIsValid() { return !this.opt.errorText; }
		SetIsValid(v) { if (v) this.opt.errorText = null; }
		SetErrorText(t) { this.opt.errorText = t; }
		GetErrorText() { return this.opt.errorText || ''; }
		changed() { fire(this, 'ValueChanged'); fire(this, 'TextChanged'); if (this.opt.autoPostBack) post(this, 'CHANGE'); }
		init() {
			var i = this.input(); if (!i) return;
			i.addEventListener('change', () => this.changed());
			['KeyDown', 'KeyPress', 'KeyUp'].forEach(n => i.addEventListener(n.toLowerCase(), ev => fire(this, n, { htmlEvent: ev })));
			i.addEventListener('focus', () => fire(this, 'GotFocus'));
			i.addEventListener('blur', () => fire(this, 'LostFocus'));
		}
		btn(i) { var e = fire(this, 'ButtonClick', { buttonIndex: i, processOnServer: !!this.opt.serverButtonClick }); if (e.processOnServer) post(this, 'BUTTON|' + i); }
	}
	class Spin extends Edit {
		GetValue() { var v = this.raw().replace(',', '.'); return v === '' || isNaN(Number(v)) ? null : Number(v); }
		GetNumber() { return this.GetValue(); }
		SetNumber(n) { this.SetValue(n); }
		changed() { super.changed(); fire(this, 'NumberChanged'); }
	}
	class DateEdit extends Edit {
		GetDate() { return parseDate(this.raw()); }
		GetValue() { return this.GetDate(); }
		SetDate(d) { var i = this.input(); if (!i) return; if (typeof d === 'string') d = parseDate(d); i.value = !d ? '' : i.type === 'datetime-local' ? iso(d) + 'T' + pad(d.getHours()) + ':' + pad(d.getMinutes()) : iso(d); }
		SetValue(d) { this.SetDate(d); }
		changed() { super.changed(); fire(this, 'DateChanged'); }
	}
	class Calendar extends DateEdit {
		GetSelectedDate() { return this.GetDate(); }
		SetSelectedDate(d) { this.SetDate(d); }
		changed() { fire(this, 'SelectionChanged'); Edit.prototype.changed.call(this); }
	}
	/* a <select> (value = item value), or with opt.freeText a text input + <datalist> (value = text; data-v = item value) */
	class Combo extends Edit {
		list() { var i = this.input(); return !i ? [] : this.opt.freeText ? qa($(this.id + '_L'), 'option') : Array.from(i.options).filter(x => x.value !== '' || x.text !== ''); }
		item(o, k) { if (!o) return null; var f = this.opt.freeText, v = f ? o.getAttribute('data-v') : o.value; return { index: k, text: f ? o.value : o.text, value: this.opt.numeric ? num(v) : v }; }
		GetItemCount() { return this.list().length; }
		GetItem(k) { return this.item(this.list()[k], k); }
		GetSelectedIndex() { var i = this.input(), l = this.list(); return !i ? -1 : this.opt.freeText ? l.findIndex(o => o.value === i.value) : l.indexOf(i.options[i.selectedIndex]); }
		GetSelectedItem() { return this.GetItem(this.GetSelectedIndex()); }
		SetSelectedIndex(k) { var it = this.GetItem(k); this.SetValue(it ? it.value : null); }
		SelectIndex(k) { this.SetSelectedIndex(k); }
		SetSelectedItem(it) { this.SetValue(it ? it.value : null); }
		GetValue() { var i = this.input(); if (!i) return null; if (this.opt.freeText) { var it = this.GetSelectedItem(); return it ? it.value : i.value === '' ? null : i.value; } return i.value === '' ? null : this.opt.numeric ? num(i.value) : i.value; }
		GetText() { var i = this.input(); return !i ? '' : this.opt.freeText ? i.value : i.selectedIndex >= 0 && i.value !== '' ? i.options[i.selectedIndex].text : ''; }
		SetValue(v) {
			var i = this.input(), s = v == null ? '' : String(v); if (!i) return;
			if (this.opt.freeText) { var o = this.list().find(x => x.getAttribute('data-v') === s); i.value = o ? o.value : s; return; }
			if (!Array.from(i.options).some(o => o.value === s)) i.add(new Option(s, s), s === '' ? 0 : null);
			i.value = s;
		}
		SetText(t) { var k = this.list().findIndex((o, j) => this.item(o, j).text === t); if (k >= 0) this.SetSelectedIndex(k); else if (this.opt.freeText) this.input().value = t; }
		FindItemByValue(v) { var k = this.list().findIndex((o, j) => String(this.item(o, j).value) === String(v)); return this.GetItem(k); }
		FindItemByText(t) { var k = this.list().findIndex((o, j) => this.item(o, j).text === t); return this.GetItem(k); }
		ClearItems() { if (this.opt.freeText) $(this.id + '_L').innerHTML = ''; else this.input().innerHTML = '<option value=""></option>'; }
		AddItem(text, value) { var v = value == null ? text : value; if (this.opt.freeText) { var o = document.createElement('option'); o.value = text; o.setAttribute('data-v', v); $(this.id + '_L').appendChild(o); } else this.input().add(new Option(text, v)); return this.GetItemCount() - 1; }
		RemoveItem(k) { var o = this.list()[k]; if (o) o.remove(); }
		ShowDropDown() { } HideDropDown() { }
		changed() { fire(this, 'SelectedIndexChanged'); super.changed(); }
	}
	class Check extends Edit {
		GetChecked() { var i = this.input(); return !!i && i.checked; }
		SetChecked(v) { var i = this.input(); if (i) i.checked = !!v; }
		GetValue() { return this.GetChecked(); }
		SetValue(v) { this.SetChecked(v && v !== '0' && v !== 'false'); }
		GetText() { return this.GetChecked() ? '1' : '0'; }
		changed() { fire(this, 'CheckedChanged'); super.changed(); }
	}
	class Radio extends Edit {
		radios() { return qa(this.el(), 'input[type=radio]'); }
		GetSelectedIndex() { return this.radios().findIndex(r => r.checked); }
		SetSelectedIndex(k) { this.radios().forEach((r, j) => r.checked = j === k); }
		GetItem(k) { var r = this.radios()[k]; return r ? { index: k, value: this.opt.numeric ? num(r.value) : r.value, text: r.parentNode.textContent } : null; }
		GetItemCount() { return this.radios().length; }
		GetSelectedItem() { return this.GetItem(this.GetSelectedIndex()); }
		GetValue() { var it = this.GetSelectedItem(); return it ? it.value : null; }
		SetValue(v) { this.radios().forEach(r => r.checked = r.value === String(v)); }
		GetText() { var it = this.GetSelectedItem(); return it ? it.text : ''; }
		init() { this.radios().forEach(r => r.addEventListener('change', () => { fire(this, 'SelectedIndexChanged'); this.changed(); })); }
	}
	class Button extends Ctl {
		click(ev) { var b = this.el(); if (b && b.disabled) return false; var e = fire(this, 'Click', { processOnServer: !!this.opt.autoPostBack, htmlEvent: ev }); if (e.processOnServer) post(this, ''); return false; }
		DoClick() { this.click(null); }
		SetText(t) { this.el().textContent = t; }
		GetText() { return this.el().textContent; }
	}
	class Label extends Ctl {
		SetText(t) { var e = this.el(); if (e) e.textContent = t == null ? '' : t; }
		GetText() { var e = this.el(); return e ? e.textContent : ''; }
		SetValue(v) { this.SetText(v); }
		GetValue() { return this.GetText(); }
		SetNavigateUrl(u) { this.el().href = u; }
		GetNavigateUrl() { return this.el().getAttribute('href') || ''; }
	}
	class Hint extends Ctl {
		init() { if (this.opt.target) qa(document, this.opt.target).forEach(e => e.title = this.opt.content || ''); }
		Show() { } Hide() { }
	}
	class Hidden extends Ctl {
		data() { try { return JSON.parse(this.el().value || '{}') || {}; } catch (e) { return {}; } }
		save(d) { this.el().value = JSON.stringify(d); }
		Get(k) { var d = this.data(); return k in d ? d[k] : null; }
		Set(k, v) { var d = this.data(); d[k] = v === undefined ? null : v; this.save(d); }
		Add(k, v) { this.Set(k, v); }
		Contains(k) { return k in this.data(); }
		Remove(k) { var d = this.data(); delete d[k]; this.save(d); }
		Clear() { this.save({}); }
	}
	class Panel extends Ctl {
		SetContentHtml(h) { this.el().innerHTML = h; }
		GetContentHtml() { return this.el().innerHTML; }
	}
	/* the shown state is posted in <UniqueID> ("1"/"0") so an open popup stays open after a postback */
	class Popup extends Ctl {
		show(v) { this.el().style.display = v ? 'block' : 'none'; $(this.id + '_S').value = v ? '1' : '0'; }
		Show() { fire(this, 'PopUp'); this.show(true); fire(this, 'Shown'); }
		ShowAtElement() { this.Show(); } ShowAtElementByID() { this.Show(); } ShowAtPos() { this.Show(); }
		Hide() { if (fire(this, 'Closing', { cancel: false }).cancel) return; this.show(false); fire(this, 'CloseUp'); }
		IsVisible() { return this.GetVisible(); }
		SetVisible(v) { if (v) this.Show(); else this.Hide(); }
		SetHeaderText(t) { this.el().querySelector('.dxpc-ht').textContent = t; }
		GetHeaderText() { return this.el().querySelector('.dxpc-ht').textContent; }
		SetContentUrl(u) { var c = this.el().querySelector('.dxpc-c'); c.innerHTML = '<iframe style="width:100%;height:100%;border:0"></iframe>'; c.firstChild.src = u; }
		UpdatePosition() { }
	}
	class Pages extends Ctl {
		GetActiveTabIndex() { return +$(this.id + '_A').value; }
		SetActiveTabIndex(i, user) {
			if (user) { var c = fire(this, 'ActiveTabChanging', { tab: this.GetTab(i), cancel: false, processOnServer: !!this.opt.autoPostBack }); if (c.cancel) return; if (c.processOnServer) return post(this, 'TAB|' + i); }
			$(this.id + '_A').value = i;
			qa(this.el(), ':scope > .dxtc-page').forEach(p => p.style.display = +p.dataset.i === i ? '' : 'none');
			qa(this.el(), ':scope > .dxtc-tabs > .dxtc-tab').forEach(t => t.classList.toggle('dxtc-active', +t.dataset.i === i));
			if (user) fire(this, 'ActiveTabChanged', { tab: this.GetTab(i) });
		}
		GetTab(i) { var t = this.el().querySelector(':scope > .dxtc-tabs > .dxtc-tab[data-i="' + i + '"]'); return t && { index: i, GetText: () => t.textContent, SetVisible: v => t.style.display = v ? '' : 'none', GetVisible: () => t.style.display !== 'none' }; }
		GetActiveTab() { return this.GetTab(this.GetActiveTabIndex()); }
		GetTabCount() { return qa(this.el(), ':scope > .dxtc-tabs > .dxtc-tab').length; }
	}
	class Splitter extends Ctl {
		pane(el) {
			return el && { name: el.dataset.name, GetElement: () => el, GetContentIFrame: () => el.querySelector('iframe'),
				SetContentUrl: u => { var f = el.querySelector('iframe'); if (!f) { el.innerHTML = '<iframe style="flex:1;width:100%;height:100%;border:0"></iframe>'; f = el.firstChild; } f.src = u; },
				GetContentUrl: () => { var f = el.querySelector('iframe'); return f ? f.getAttribute('src') : ''; } };
		}
		GetPaneByName(n) { return this.pane(this.el().querySelector('.dxsplitter-pane[data-name="' + n + '"]')); }
		GetPane(i) { return this.pane(qa(this.el(), '.dxsplitter-pane')[i]); }
	}
	/* nav bar and menu: items are links with data-path (indices) and data-name */
	class Nav extends Ctl {
		wrap(a) { return a && { name: a.dataset.name, path: a.dataset.path, GetText: () => a.textContent, SetText: t => a.textContent = t, GetNavigateUrl: () => a.getAttribute('href'), SetVisible: v => a.parentNode.style.display = v ? '' : 'none', GetVisible: () => a.parentNode.style.display !== 'none' }; }
		itemClick(a, ev) {
			var url = a.getAttribute('href'), nav = !!url && url.indexOf('javascript:') !== 0;
			var e = fire(this, 'ItemClick', { item: this.wrap(a), processOnServer: !nav && !!this.opt.autoPostBack, htmlEvent: ev });
			this.select(a);
			if (e.processOnServer) { post(this, 'ITEM|' + a.dataset.path); return false; }
			return nav;
		}
		select(a) { qa(this.el(), '.dx-selected').forEach(x => x.classList.remove('dx-selected')); if (a) a.classList.add('dx-selected'); }
		GetItemByName(n) { return this.wrap(this.el().querySelector('a[data-name="' + n + '"]')); }
		GetItem(i) { return this.wrap(qa(this.el(), 'a[data-path]')[i]); }
		GetItemCount() { return qa(this.el(), 'a[data-path]').length; }
		GetSelectedItem() { return this.wrap(this.el().querySelector('a.dx-selected')); }
		SetSelectedItem(it) { this.select(it && this.el().querySelector('a[data-path="' + it.path + '"]')); }
		GetGroup(i) { var g = this.el().querySelector('.dxnb-group[data-i="' + i + '"]'); return g && { index: i, SetVisible: v => g.style.display = v ? '' : 'none', GetVisible: () => g.style.display !== 'none', SetExpanded: v => g.querySelector('ul').style.display = v ? '' : 'none', GetItem: j => this.wrap(qa(g, 'a[data-path]')[j]) }; }
	}
	class Tree extends Ctl {
		node(li) { return li && { name: li.dataset.name, text: li.querySelector('.dxtv-text').textContent, GetText() { return this.text; } }; }
		toggle(b) { post(this, (b.textContent === '+' ? 'EXPAND|' : 'COLLAPSE|') + b.parentNode.dataset.name); }
		nodeClick(a, ev) {
			var li = a.parentNode, url = a.getAttribute('href'), nav = !!url && url.indexOf('javascript:') !== 0;
			qa(this.el(), '.dx-selected').forEach(x => x.classList.remove('dx-selected')); a.classList.add('dx-selected');
			var e = fire(this, 'NodeClick', { node: this.node(li), processOnServer: !nav && !!this.opt.autoPostBack, htmlEvent: ev });
			if (e.processOnServer) { post(this, 'NODE|' + li.dataset.name); return false; }
			return nav;
		}
		GetSelectedNode() { var a = this.el().querySelector('.dxtv-text.dx-selected'); return a ? this.node(a.parentNode) : null; }
	}
	class Upload extends Ctl {
		init() { if (this.opt.upload) { fire(this, 'FileUploadComplete', this.opt.upload); fire(this, 'FilesUploadComplete', this.opt.upload); } }
		Upload() { fire(this, 'FileUploadStart'); post(this, 'UPLOAD'); }
	}

	/* grid: rows are tr[data-vi] (data-key, data-v = row values as JSON); the focused index is in <UniqueID>.
	   Batch cells (.dxgv-bc[data-f]) hold a hidden input with the raw value; the shared editors live in .dxgv-beditors. */
	class Grid extends Ctl {
		constructor(id, n, o) {
			super(id, n, o); var s = this;
			this.batchEditApi = {
				SetCellValue: (vi, f, v, t) => s.setCell(vi, f, v, t), GetCellValue: (vi, f) => s.getCell(vi, f),
				HasChanges: () => !!s.el().querySelector('.dxgv-changed,tr.dxgv-newrow[data-vi^="-"],input[name*=":D"]'),
				ResetChanges: () => s.CancelEdit(), EndEdit: () => s.endEdit(), StartEdit: (vi, col) => { var c = s.cells(vi)[col || 0]; if (c) s.startEdit(c); },
				GetRowVisibleIndices: () => s.rows().map(r => +r.dataset.vi),
				GetDeletedRowIndices: () => s.rows().filter(r => r.querySelector('input[name*=":D"]')).map(r => +r.dataset.vi),
				GetInsertedRowIndices: () => s.rows().map(r => +r.dataset.vi).filter(v => v < 0),
				IsNewRow: vi => vi < 0, IsDeletedRow: vi => { var r = s.row(vi); return !!(r && r.querySelector('input[name*=":D"]')); },
				GetEditCellInfo: () => s.editing ? { rowVisibleIndex: s.editing.vi, column: { fieldName: s.editing.f } } : null
			};
		}
		table() { return this.el().querySelector('table.dxgv-table,table.dxvg-table'); }
		rows() { return qa(this.table(), 'tr.dxgv-row[data-vi]'); }
		row(vi) { var t = this.table(); return t && t.querySelector('tr[data-vi="' + vi + '"]'); }
		cells(vi) { var r = this.row(vi); return r ? qa(r, '.dxgv-bc') : qa(this.el(), 'td[data-vi="' + vi + '"] .dxgv-bc'); }
		cell(vi, f) { return this.cells(vi).find(c => c.dataset.f === f); }
		init() {
			var t = this.table(); if (!t) return;
			t.addEventListener('click', ev => {
				var bc = ev.target.closest('.dxgv-bc');
				if (bc && !ev.target.closest('.dxgv-beditor')) return this.startEdit(bc);
				var tr = ev.target.closest('tr[data-vi]');
				if (!tr || ev.target.closest('a,button,input,select,textarea')) return;
				var vi = +tr.dataset.vi, e = fire(this, 'RowClick', { visibleIndex: vi, htmlEvent: ev, cancel: false });
				if (!e.cancel && this.opt.allowFocus && vi >= 0) this.SetFocusedRowIndex(vi);
			});
			t.addEventListener('dblclick', ev => { var tr = ev.target.closest('tr[data-vi]'); if (tr) fire(this, 'RowDblClick', { visibleIndex: +tr.dataset.vi, htmlEvent: ev }); });
			document.addEventListener('mousedown', ev => { if (this.editing && !this.editing.td.contains(ev.target)) this.endEdit(); });
			/* Enter in the edit row or form updates, Esc cancels */
			t.addEventListener('keydown', ev => {
				if (ev.defaultPrevented || ev.target.tagName === 'TEXTAREA' || ev.target.closest('.dxgv') !== this.el() || !ev.target.closest('.dxgv-editrow,.dxgv-editform')) return;
				if (ev.key === 'Enter') { ev.preventDefault(); this.UpdateEdit(); } else if (ev.key === 'Escape') this.CancelEdit();
			});
		}
		cmd(a) { this.endEdit(); fire(this, 'BeginCallback', { command: a.split('|')[0] }); post(this, a); return false; }
		PerformCallback(arg) { this.cmd('CUSTOMCALLBACK|' + (arg == null ? '' : arg)); }
		GetFocusedRowIndex() { return +$(this.id + '_FR').value; }
		SetFocusedRowIndex(vi) {
			var old = this.GetFocusedRowIndex(); $(this.id + '_FR').value = vi;
			this.rows().forEach(r => r.classList.toggle('dxgv-focused', +r.dataset.vi === vi));
			if (old !== vi && fire(this, 'FocusedRowChanged', { processOnServer: !!this.opt.focusOnServer }).processOnServer) this.cmd('FOCUS|' + vi);
		}
		GetRowKey(vi) { var r = this.row(vi); return r ? r.dataset.key : null; }
		GetRowValues(vi, fields, cb) {
			var r = this.row(vi), d = {}; try { d = r ? JSON.parse(r.dataset.v || '{}') : {}; } catch (e) { }
			var list = String(fields).split(';'), v = list.map(f => this.cell(vi, f) ? this.getCell(vi, f) : f in d ? d[f] : null), res = list.length === 1 ? v[0] : v;
			if (cb) cb(res); return res;
		}
		GetVisibleRowsOnPage() { return this.rows().filter(r => +r.dataset.vi >= 0).length; }
		GetTopVisibleIndex() { var r = this.rows()[0]; return r ? +r.dataset.vi : -1; }
		IsGroupRow(vi) { var r = this.row(vi); return !!r && r.classList.contains('dxgv-group'); }
		IsDataRow(vi) { var r = this.row(vi); return !!r && r.classList.contains('dxgv-row'); }
		IsEditing() { return !!this.opt.editing; }
		IsNewRowEditing() { return !!this.opt.newRow; }
		GetPageIndex() { return this.opt.pageIndex; }
		GetPageCount() { return this.opt.pageCount; }
		GotoPage(i) { this.cmd('PAGE|' + i); }
		NextPage() { this.GotoPage(this.opt.pageIndex + 1); }
		PrevPage() { this.GotoPage(this.opt.pageIndex - 1); }
		Refresh() { this.cmd('REFRESH'); }
		StartEditRow(vi) { if (!this.opt.batch) return this.cmd('STARTEDIT|' + vi); var c = this.cells(vi)[0]; if (c) this.startEdit(c); return false; }
		AddNewRow() { if (this.opt.batch) this.batchAdd(); else this.cmd('ADDNEW'); return false; }
		UpdateEdit() { return this.cmd('UPDATEEDIT'); }
		CancelEdit() { return this.cmd('CANCELEDIT'); }
		DeleteRow(vi) { if (this.opt.confirmDelete && !confirm(this.opt.confirmDelete)) return false; if (this.opt.batch) this.batchDelete(vi); else this.cmd('DELETEROW|' + vi); return false; }
		DeleteRowByKey(k) { var r = this.el().querySelector('tr[data-key="' + k + '"]'); if (r) this.DeleteRow(+r.dataset.vi); }
		ExpandAll() { this.cmd('EXPANDALL'); }
		CollapseAll() { this.cmd('COLLAPSEALL'); }
		ExpandRow(vi) { this.cmd('GROUP|' + vi); }
		CollapseRow(vi) { this.cmd('GROUP|' + vi); }
		ExpandDetailRow(vi) { this.cmd('DETAIL|' + vi); }
		CollapseDetailRow(vi) { this.cmd('DETAIL|' + vi); }
		SortBy(f) { this.cmd('SORT|' + (f && f.fieldName || f)); }
		toolbar(b, ev) {
			var name = b.dataset.name, c = b.dataset.cmd, f = this.GetFocusedRowIndex();
			var e = fire(this, 'ToolbarItemClick', { item: { name: name, GetText: () => b.textContent }, processOnServer: c === 'Custom' && !!this.opt.serverToolbar, usePostBack: false, htmlEvent: ev });
			var builtin = { New: () => this.AddNewRow(), Edit: () => this.StartEditRow(f), Delete: () => this.DeleteRow(f), Refresh: () => this.Refresh(), Update: () => this.UpdateEdit(), Cancel: () => this.CancelEdit(), ExpandAll: () => this.ExpandAll(), CollapseAll: () => this.CollapseAll() };
			if (builtin[c]) builtin[c]();
			else if (e.processOnServer || c !== 'Custom') this.cmd('TOOLBAR|' + name);
			return false;
		}
		getCell(vi, f) { var c = this.cell(vi, f); if (!c) return null; var v = c.querySelector('input').value; return v === '' ? null : isNaN(Number(v)) || /^0\d/.test(v) ? v : Number(v); }
		setCell(vi, f, v, text) {
			var c = this.cell(vi, f); if (!c) return;
			var inp = c.querySelector('input'), raw = v == null ? '' : v instanceof Date ? iso(v) : v === true ? '1' : v === false ? '0' : String(v);
			if (inp.value !== raw) { c.classList.add('dxgv-changed'); inp.name = inp.name || inp.dataset.name; c.style.outline = ''; qa(c, '.dxgv-celler').forEach(x => x.remove()); }
			inp.value = raw; c.querySelector('.dxgv-bt').textContent = text != null ? text : raw;
		}
		rowValues(vi) { var d = {}; this.cells(vi).forEach(c => d[c.dataset.f] = { value: this.getCell(vi, c.dataset.f), text: c.querySelector('.dxgv-bt').textContent }); return d; }
		startEdit(td) {
			if (this.editing && this.editing.td === td) return;
			this.endEdit();
			var vi = +td.closest('[data-vi]').dataset.vi, f = td.dataset.f;
			if (fire(this, 'BatchEditStartEditing', { visibleIndex: vi, focusedColumn: { fieldName: f }, rowValues: this.rowValues(vi), cancel: false }).cancel) return;
			var holder = this.el().querySelector('.dxgv-beditors span[data-f="' + f + '"]'), ed = holder && holder.firstElementChild, o = ed && objs[ed.id];
			if (!o) return;
			if (o instanceof Check) {
				var on = this.getCell(vi, f) != 1; this.setCell(vi, f, on, on ? '\u2611' : '\u2610');
				return fire(this, 'BatchEditEndEditing', { visibleIndex: vi, rowValues: this.rowValues(vi) });
			}
			this.editing = { td, vi, f, ed, o, holder };
			td.querySelector('.dxgv-bt').style.display = 'none';
			ed.classList.add('dxgv-beditor'); td.appendChild(ed);
			var raw = td.querySelector('input[type=hidden]').value;
			o.SetValue(o instanceof DateEdit ? parseDate(raw) : raw === '' ? null : raw);
			o.Focus();
		}
		endEdit() {
			var x = this.editing; if (!x) return; this.editing = null;
			var v = x.o.GetValue(), text = x.o instanceof DateEdit ? iso(v) : x.o.GetText();
			x.holder.appendChild(x.ed); x.ed.classList.remove('dxgv-beditor');
			x.td.querySelector('.dxgv-bt').style.display = '';
			this.setCell(x.vi, x.f, v, text);
			fire(this, 'BatchEditEndEditing', { visibleIndex: x.vi, rowValues: this.rowValues(x.vi) });
		}
		batchAdd() {
			this.endEdit();
			var nc = $(this.id + '_NC'), k = +nc.value, vi = -(k + 1), r = this.el().querySelector('tr.dxgv-newtpl').cloneNode(true);
			r.classList.remove('dxgv-newtpl'); r.dataset.vi = vi;
			qa(r, 'input[name]').forEach(i => i.name = i.name.replace(':N#:', ':N' + k + ':'));
			var tb = this.table().tBodies[0]; tb.insertBefore(r, this.opt.newRowTop === false ? null : tb.firstChild);
			nc.value = k + 1;
			var first = r.querySelector('.dxgv-bc'); if (first) this.startEdit(first);
			return vi;
		}
		batchDelete(vi) {
			this.endEdit();
			if (typeof vi === 'object') vi = +vi.closest('tr').dataset.vi;
			var r = this.row(vi); if (!r) return;
			var i = document.createElement('input'); i.type = 'hidden'; i.value = '1';
			if (vi < 0) { i.name = this.uid + ':N' + (-vi - 1) + ':__del'; r.style.display = 'none'; }
			else { i.name = this.uid + ':D' + vi; r.style.cssText += ';text-decoration:line-through;opacity:.5'; }
			r.appendChild(i);
		}
	}

	var types = { Control: Ctl, TextBox: Edit, Memo: Edit, ButtonEdit: Edit, SpinEdit: Spin, DateEdit: DateEdit, ComboBox: Combo, CheckBox: Check, RadioButtonList: Radio,
		Calendar: Calendar, Button: Button, Label: Label, HyperLink: Label, Hint: Hint, HiddenField: Hidden, Panel: Panel, CallbackPanel: Panel, PopupControl: Popup,
		PageControl: Pages, Splitter: Splitter, NavBar: Nav, Menu: Nav, TreeView: Tree, UploadControl: Upload, GridView: Grid };
	function start() {
		var safe = f => { try { f(); } catch (ex) { console.error(ex); } };
		order.forEach(o => safe(() => { o.init(); fire(o, 'Init'); if (o.opt.disabled) o.SetEnabled(false); }));
		order.forEach(o => { if (o.opt.focus) o.Focus(); });
		order.forEach(o => { if (ended[o.id]) safe(() => fire(o, 'EndCallback')); });
	}
	if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', start); else setTimeout(start, 0);
	window.ASPxClientControl = { GetControlCollection: () => ({ GetByName: n => window[n] || null, Get: id => objs[id] || null }) };
	window.ASPxClientEdit = { ValidateGroup: () => true, ValidateEditorsInContainer: () => true, ValidateEditorsInContainerById: () => true, ClearGroup() { } };
	return {
		c(type, id, name, opt) { /* creates a client object: type, ClientID, global name, options */
			var o = new (types[type] || Ctl)(id, name, opt || {});
			Object.assign(o, pending[id]);
			objs[id] = o; order.push(o); window[name] = o;
		},
		cp(id, props, end) { pending[id] = props; if (end) ended[id] = true; }, /* JSProperties; end = this control was the postback target */
		o: id => objs[id],
		tab(a, i) { var box = a.parentNode.parentNode; qa(box, ':scope > .dxtc-page').forEach((p, j) => p.style.display = j === i ? '' : 'none'); Array.from(a.parentNode.children).forEach((t, j) => t.classList.toggle('dxtc-active', j === i)); },
		toggleNext(el) { var n = el.nextElementSibling; if (n) n.style.display = n.style.display === 'none' ? '' : 'none'; }
	};
})();
