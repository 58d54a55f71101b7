// Stand-in for the Android system around the app: starts MainActivity, shows the screen as text and turns typed lines into touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AActivity = Android.App.Activity;
using AView = Android.Views.View;

namespace AndroidHost
{
    public class HostException : Exception
    {
        public HostException(string message) : base(message) { }
    }

    public sealed class Host
    {
        sealed class Item
        {
            public object Target;
            public string Text, Name, Kind;
        }

        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(20);
        readonly ConditionalWeakTable<object, Dictionary<object, View>> realized = new ConditionalWeakTable<object, Dictionary<object, View>>();
        readonly Dictionary<Element, Tuple<object, object>> rowOf = new Dictionary<Element, Tuple<object, object>>();
        readonly List<Tuple<AActivity, AActivity, int>> started = new List<Tuple<AActivity, AActivity, int>>();
        List<Item> items = new List<Item>();
        static Host current;

        public BelveVel.Droid.MainActivity Activity { get; private set; }
        public MainLoop Loop => HostPlatform.Loop;
        public Page CurrentPage => Loop.Invoke(() => HostPlatform.CurrentPage);
        public OpenDialog OpenAlert => Loop.Invoke(() => HostPlatform.Dialog);
        public Func<string> Loading { get; set; } = () => Acr.UserDialogs.UserDialogs.LoadingText;
        public bool Closed { get; set; }

        // launch: the intent the system starts MainActivity with (a tapped notification or link); the launcher's MAIN when null.
        public static Host Start(string serverBaseUrl, string dataDir = null, Intent launch = null)
        {
            if (HostPlatform.Loop.Thread == null) HostPlatform.Loop.StartThread();
            if (dataDir != null) HostPlatform.DataDir = dataDir;
            if (serverBaseUrl != null) PointSettingsAt(serverBaseUrl);
            HostPlatform.Overlays = () => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack;
            if (current == null)
            {
                AActivity.ActivityStarted += (from, intent, code) => HostPlatform.Loop.Post(() => current.OnStarted(from, intent, code));
                AActivity.ActivityFinished += a => HostPlatform.Loop.Post(() => current.OnFinished(a));
            }
            var host = current = new Host();
            host.Loop.Invoke(() =>
            {
                var a = host.Activity = new BelveVel.Droid.MainActivity { Intent = launch ?? new Intent("android.intent.action.MAIN") };
                a.PerformCreate(null);
                a.PerformResume();
            });
            host.Settle();
            return host;
        }

        // The AppData settings that name a back end; each keeps its path and takes the local back end's host.
        public static readonly List<string> ServerSettings = new List<string> { "ApiUrl", "ApiUrlForTawainIP", "PreRegisterApiUrl", "PreRegisterUrl", "PaymentApiUrl", "ConsentUrl", "CustomerServiceUrl", "HelpdeskUrl", "IDRHelpdeskUrl", "PHPHelpdeskUrl", "OpenCVUrl", "ContractUrl", "ReConsentUrl", "PaymentPageUrl", "PayhubUrl", "RemitappPaymentUrl", "TransferappPaymentUrl", "GarbeviaPaymentUrl", "EcpayUrl", "FBShareImageUrl", "IDRMessageUrl", "VNDMessageUrl", "PHPMessageUrl" };

        public static void PointSettingsAt(string baseUrl)
        {
            var b = baseUrl.TrimEnd('/');
            foreach (var name in ServerSettings)
            {
                var f = typeof(BelveVel.Models.AppData).GetField(name, BindingFlags.Public | BindingFlags.Static);
                var old = f.GetValue(null) as string;
                if (Rebase(old, name == "PreRegisterApiUrl" && old?.Contains("/pre/") != true ? b + "/pre" : b) is string v) f.SetValue(null, v);
            }
        }

        static string Rebase(string value, string b) =>
            Uri.TryCreate(value, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") ? b + (u.PathAndQuery == "/" && !value.EndsWith("/") ? "" : u.PathAndQuery) : null;

        public AActivity Foreground => started.Count > 0 ? started[started.Count - 1].Item1 : Activity;

        // The system's side of startActivity: app activities are launched; other requests for a result (gallery, lock screen) answer Ok.
        void OnStarted(Android.Content.Context from, Intent intent, int code)
        {
            // Android chooses by launch mode, intent flags and installed apps; here an intent for
            // MainActivity's type always goes to the running instance as a new intent, other app
            // activities are launched by type, and an outside intent with no request code does
            // nothing, where Android would open the matching app or throw
            // ActivityNotFoundException.
            var type = intent.Component?.Class?.Type;
            if (type != null && type.IsInstanceOfType(Activity)) Activity.PerformNewIntent(intent);
            else if (type != null && typeof(AActivity).IsAssignableFrom(type) && !type.IsInstanceOfType(Activity))
            {
                (from as AActivity)?.PerformPause();
                started.Add(Tuple.Create(AActivity.Launch(intent), from as AActivity, code));
            }
            else if (code >= 0 && from is AActivity caller)
            {
                Intent data = null;
                if (intent.Action == Intent.ActionGetContent || intent.Action == "android.intent.action.CHOOSER")
                {
                    // Every gallery or chooser request gets the same fixed image file back, and
                    // every other outside request answers Ok with no data, without any app or user
                    // choosing.
                    var file = System.IO.Path.Combine(HostPlatform.DataDir, "placeholder.png");
                    System.IO.File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
                    data = new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(file)) };
                }
                caller.PerformActivityResult(code, Android.App.Result.Ok, data);
            }
        }

        void OnFinished(AActivity a)
        {
            if (a == Activity) { Closed = true; return; }
            var i = started.FindIndex(t => t.Item1 == a);
            if (i < 0) return;
            var s = started[i];
            started.RemoveAt(i);
            // The caller always gets Canceled with no data here, whatever the finished activity
            // set; Android delivers the result the activity set with setResult, and Canceled only
            // by default.
            s.Item2?.PerformActivityResult(s.Item3, Android.App.Result.Canceled, null);
            s.Item2?.PerformResume();
        }

        void Native(AView v, List<string> lines)
        {
            if (v.Visibility != Android.Views.ViewStates.Visible) return;
            if (v is Android.Widget.Button b) { Add(b, b.Text, null); lines.Add($"[{b.Text}]"); }
            else if (v is Android.Widget.TextView t && !string.IsNullOrEmpty(t.Text)) { Add(t, t.Text, null); lines.Add(t.Text); }
            else if (v is Android.Views.ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++) Native(g.GetChildAt(i), lines);
        }

        public void Settle(TimeSpan? timeout = null) => Loop.RunUntilIdle(timeout ?? DefaultTimeout);

        public bool WaitFor(Func<bool> condition, TimeSpan? timeout = null) => Loop.WaitUntil(condition, timeout ?? DefaultTimeout);

        public bool WaitFor(string text, TimeSpan? timeout = null) => WaitFor(() => Render().Contains(text), timeout);

        public string Screen() => Loop.Invoke(Render);

        public void Back() => Act(() =>
        {
            if (Android.App.Dialog.Showing.LastOrDefault() is Android.App.Dialog d) d.Dismiss();
            else if (HostPlatform.Dialog == null && Foreground != Activity) Foreground.PerformBackPressed();
            else Activity.PerformBackPressed();
        });

        public void Answer(string button) => Act(() => AnswerDialog(button));

        static void AnswerDialog(string button)
        {
            if (Android.App.Dialog.Showing.LastOrDefault() is Android.App.AlertDialog ad)
            {
                if (button != ad.PositiveButtonText) throw new HostException($"dialog has no button '{button}': {ad.PositiveButtonText}");
                ad.PerformPositiveClick();
                return;
            }
            var d = HostPlatform.Dialog ?? throw new HostException("no dialog open");
            var b = d.Buttons.FirstOrDefault(x => x == button) ?? d.Buttons.FirstOrDefault(x => string.Equals(x, button, StringComparison.OrdinalIgnoreCase))
                ?? throw new HostException($"dialog has no button '{button}': {string.Join(", ", d.Buttons)}");
            d.SetResult(b);
        }

        public void Tap(string target) => Act(() =>
        {
            Render();
            if (HostPlatform.Dialog != null || Android.App.Dialog.Showing.Count > 0) { AnswerDialog(target); return; }
            var it = Find(target, null);
            if (it.Target is AView nv) { nv.PerformClick(); return; }
            if (it.Target is ToolbarItem ti) { ((IMenuItemController)ti).Activate(); return; }
            if (it.Target is Page tab && tab.Parent is MultiPage<Page> mp) { mp.CurrentPage = tab; return; }
            for (var e = it.Target as Element; e != null; e = e.Parent)
            {
                // Tapping a disabled Button or ImageButton throws here, where a touch on a real
                // device is simply ignored.
                if (e is VisualElement ve && !ve.IsEnabled && (e is Button || e is ImageButton)) throw new HostException($"'{target}' is disabled");
                if (e is IButtonController bc && e is VisualElement) { bc.SendPressed(); bc.SendReleased(); bc.SendClicked(); return; }
                if (e is Switch sw) { sw.IsToggled = !sw.IsToggled; return; }
                if (e is CheckBox cb) { cb.IsChecked = !cb.IsChecked; return; }
                if (e is RadioButton rb) { rb.IsChecked = true; return; }
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Where(g => g.NumberOfTapsRequired == 1).ToList() is var taps && taps.Count > 0)
                {
                    foreach (var g in taps) g.SendTapped(v);
                    return;
                }
                if (e is Cell c && c.Parent is ListView lv)
                {
                    var til = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    if (lv.IsGroupingEnabled)
                        for (int g = 0; g < til.Count; g++)
                        {
                            var grp = til.GetGroup(g);
                            int i = grp.IndexOf(c);
                            if (i >= 0) { lv.NotifyRowTapped(g, i, c); return; }
                        }
                    else lv.NotifyRowTapped(til.IndexOf(c), c);
                    return;
                }
                if (rowOf.TryGetValue(e, out var row)) { Select(row.Item1, row.Item2); return; }
            }
            throw new HostException($"nothing to tap at '{target}'");
        });

        public void Type(string target, string text) => Act(() =>
        {
            Render();
            if (HostPlatform.Dialog != null && HostPlatform.Dialog.Arguments is Xamarin.Forms.Internals.PromptArguments) { HostPlatform.Dialog.Text = text; return; }
            var e = Find(target, "input").Target;
            if (e is InputView iv)
            {
                // Focus is given and then taken back around each typed text, so Focused and then
                // Unfocused are raised at once, where on a device focus stays on the field until
                // something else takes it.
                iv.SetValue(VisualElement.IsFocusedPropertyKey, true);
                iv.Text = iv.MaxLength >= 0 && text.Length > iv.MaxLength ? text.Substring(0, iv.MaxLength) : text;
                iv.SetValue(VisualElement.IsFocusedPropertyKey, false);
            }
            else if (e is Picker p)
            {
                var names = Enumerable.Range(0, p.Items.Count).Select(i => p.Items[i]).ToList();
                int i2 = names.IndexOf(text);
                if (i2 < 0) i2 = names.FindIndex(n => n.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                p.SelectedIndex = i2 >= 0 ? i2 : throw new HostException($"picker has no '{text}': {string.Join(", ", names)}");
            }
            else if (e is DatePicker d) d.Date = DateTime.Parse(text);
            else if (e is TimePicker t) t.Time = TimeSpan.Parse(text);
            else if (e is Switch s) s.IsToggled = text == "on" || text == "true";
            else if (e is Slider sl) sl.Value = double.Parse(text);
            else if (e is Stepper st) st.Value = double.Parse(text);
            else throw new HostException($"'{target}' takes no text");
        });

        void Act(Action a)
        {
            // As a user does, a touch waits for the app's loading dialog to go away (an alert over it can be answered).
            WaitFor(() => Foreground != Activity || HostPlatform.Dialog != null || Loading?.Invoke() == null);
            Loop.Invoke(a);
            Settle();
        }

        Item Find(string target, string kind)
        {
            if (Foreground == Activity && Loading?.Invoke() is string l) throw new HostException("a loading dialog covers the screen: " + l);
            var pool = items.Where(i => kind == null || i.Kind == kind).ToList();
            return pool.FirstOrDefault(i => i.Text == target || i.Name == target)
                ?? pool.FirstOrDefault(i => i.Text?.Trim() == target.Trim())
                ?? pool.FirstOrDefault(i => i.Text != null && i.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new HostException($"no '{target}' on screen:\n{Render()}");
        }

        void Select(object container, object item)
        {
            if (container is SelectableItemsView s)
            {
                if (s.SelectionMode == SelectionMode.Multiple) s.SelectedItems.Add(item);
                else if (s.SelectionMode == SelectionMode.Single) s.SelectedItem = item;
                return;
            }
            var p = container.GetType().GetProperty("SelectedItem");
            if (p != null && p.CanWrite) p.SetValue(container, item);
        }

        string Render()
        {
            if (Closed) return "(app closed)\n";
            HostPlatform.Refresh();
            items = new List<Item>();
            rowOf.Clear();
            var lines = new List<string>();
            if (Foreground != Activity)
            {
                lines.Add($"== {Foreground.GetType().Name} ==");
                Native(Foreground.Window.DecorView, lines);
            }
            var chain = Foreground != Activity ? new List<Page>() : HostPlatform.VisiblePages;
            var page = chain.LastOrDefault();
            if (page == null && lines.Count == 0) return "(no page)\n";
            if (page != null) RenderPage(chain, page, lines);
            if (Loading?.Invoke() is string load) lines.Add($"-- loading: {load} --");
            foreach (var ad in Android.App.Dialog.Showing.OfType<Android.App.AlertDialog>().ToList())
                lines.Add($"-- dialog: {ad.Title} --\n{ad.Message}\n[{ad.PositiveButtonText}]");
            if (HostPlatform.Dialog is OpenDialog d)
            {
                lines.Add($"-- {(d.Arguments is Xamarin.Forms.Internals.ActionSheetArguments ? "choose" : d.Arguments is Xamarin.Forms.Internals.PromptArguments ? "prompt" : "alert")}: {d.Title} --");
                if (!string.IsNullOrEmpty(d.Message)) lines.Add(d.Message);
                if (d.Text != null) lines.Add("text: " + d.Text);
                lines.Add(string.Join(" ", d.Buttons.Select(b => $"[{b}]")));
            }
            return string.Join("\n", lines) + "\n";
        }

        void RenderPage(IReadOnlyList<Page> chain, Page page, List<string> lines)
        {
            var title = chain.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t));
            lines.Add($"== {title} ({page.GetType().Name}) ==");
            foreach (var mp in chain.OfType<MultiPage<Page>>())
            {
                foreach (var c in mp.Children) Add(c, c.Title, null, "tab");
                lines.Add("tabs: " + string.Join(" | ", mp.Children.Select(c => c == mp.CurrentPage ? $"*{c.Title}*" : c.Title)));
            }
            var tools = chain.SelectMany(p => p.ToolbarItems).ToList();
            foreach (var t in tools) Add(t, t.Text, null, "tool");
            if (tools.Count > 0) lines.Add("toolbar: " + string.Join(" ", tools.Select(t => $"[{t.Text}]")));
            Walk(page, lines, false);
            foreach (var o in HostPlatform.Overlays?.Invoke() ?? Enumerable.Empty<Page>())
            {
                items.Clear();
                lines.Add($"-- popup ({o.GetType().Name}) --");
                Walk(o, lines, false);
            }
        }

        static string N(Element e) => string.IsNullOrEmpty(e.StyleId) ? "" : " #" + e.StyleId;

        void Add(object target, string text, string name, string kind = null) =>
            items.Add(new Item { Target = target, Text = text, Name = name, Kind = kind });

        static string Source(object view) => view.GetType().GetProperty("Source")?.GetValue(view) switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            null => null,
            var s => s.ToString()
        };

        void Walk(Element e, List<string> lines, bool inTap)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            var name = e.StyleId;
            switch (e)
            {
                case Label l:
                    var text = string.Concat((l.FormattedText?.ToString() ?? l.Text ?? "").Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"{{{(int)c:X4}}}" : c.ToString()));
                    if (!string.IsNullOrWhiteSpace(text)) { Add(l, text, name); lines.Add(text); }
                    return;
                case Button b:
                    var bt = string.IsNullOrEmpty(b.Text) ? (b.ImageSource as FileImageSource)?.File : b.Text;
                    Add(b, bt, name);
                    lines.Add($"[{bt}]{N(b)}{(b.IsEnabled ? "" : " (disabled)")}");
                    return;
                case InputView iv:
                    var ph = (iv as Entry)?.Placeholder ?? (iv as Editor)?.Placeholder ?? (iv as SearchBar)?.Placeholder;
                    Add(iv, ph ?? "entry", name, "input");
                    var value = iv is Entry en && en.IsPassword ? new string('•', en.Text?.Length ?? 0) : iv.Text;
                    lines.Add($"{(iv is Editor ? "editor" : iv is SearchBar ? "search" : "entry")}{N(iv)} \"{ph}\": {value}");
                    return;
                case Picker p:
                    Add(p, p.Title, name, "input");
                    lines.Add($"picker{N(p)} \"{p.Title}\": {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}");
                    return;
                case DatePicker _: case TimePicker _: case Switch _: case Slider _: case Stepper _:
                    Add(e, e.GetType().Name.ToLowerInvariant(), name, "input");
                    lines.Add($"{e.GetType().Name.ToLowerInvariant()}{N(e)}: " + (e is DatePicker dp ? dp.Date.ToString(string.IsNullOrEmpty(dp.Format) ? "yyyy-MM-dd" : dp.Format)
                        : e is TimePicker tp ? tp.Time.ToString() : e is Switch sw ? (sw.IsToggled ? "on" : "off") : e is Slider sl ? sl.Value.ToString() : ((Stepper)e).Value.ToString()));
                    return;
                case CheckBox cb:
                    Add(cb, $"[{(cb.IsChecked ? "x" : " ")}]", name);
                    lines.Add($"[{(cb.IsChecked ? "x" : " ")}]{N(cb)}");
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning) lines.Add("(loading)");
                    return;
                case WebView wv:
                    lines.Add("web: " + ((wv.Source as UrlWebViewSource)?.Url ?? (wv.Source as HtmlWebViewSource)?.BaseUrl ?? ""));
                    if (HostPlatform.GetRenderer(wv)?.View is AView nv) Native(nv, lines);
                    return;
                case ListView lv:
                    if (lv.Header is Element h) Walk(h, lines, inTap);
                    var til = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                    if (lv.IsGroupingEnabled)
                        for (int g = 0; g < til.Count; g++)
                        {
                            var grp = til.GetGroup(g);
                            if (grp.HeaderContent != null) lines.Add("== " + string.Join(" | ", CellLines(grp.HeaderContent)));
                            for (int i = 0; i < grp.Count; i++) Row(grp[i], lines);
                        }
                    else
                        for (int i = 0; i < til.Count; i++) Row(til[i], lines);
                    if (lv.Footer is Element f) Walk(f, lines, inTap);
                    return;
            }
            var tap = inTap || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            if (e is IButtonController || (tap && e.GetType().GetProperty("Source")?.PropertyType == typeof(ImageSource)))
            {
                var src = Source(e);
                Add(e, src, name);
                lines.Add($"<img {src}>{N(e)}");
                return;
            }
            var children = ((IElementController)e).LogicalChildren;
            if (children.Count == 0 && e.GetType().GetProperty("ItemsSource")?.GetValue(e) is IEnumerable source)
            {
                var template = e.GetType().GetProperty("ItemTemplate")?.GetValue(e) as DataTemplate;
                var cache = realized.GetOrCreateValue(e);
                foreach (var item in source.Cast<object>().ToList())
                {
                    if (item == null) continue;
                    if (template == null) { Add(e, item.ToString(), null); rowOf[(Element)e] = Tuple.Create((object)e, item); lines.Add("- " + item); continue; }
                    if (!cache.TryGetValue(item, out var view))
                    {
                        var t = template is DataTemplateSelector sel ? sel.SelectTemplate(item, (BindableObject)e) : template;
                        var content = t.CreateContent();
                        view = content as View ?? (content as ViewCell)?.View;
                        if (view == null) continue;
                        view.BindingContext = item;
                        view.Parent = e;
                        cache[item] = view;
                    }
                    rowOf[view] = Tuple.Create((object)e, item);
                    var sub = new List<string>();
                    Walk(view, sub, tap);
                    Add(view, string.Join(" | ", sub), null);
                    lines.Add("- " + string.Join(" | ", sub));
                }
                return;
            }
            foreach (var c in children.ToList()) Walk(c, lines, tap);
        }

        List<string> CellLines(Cell cell)
        {
            var sub = new List<string>();
            switch (cell)
            {
                case TextCell tc: sub.Add(tc.Text); if (!string.IsNullOrEmpty(tc.Detail)) sub.Add(tc.Detail); break;
                case SwitchCell sc: sub.Add($"{sc.Text}: {(sc.On ? "on" : "off")}"); break;
                case EntryCell ec: sub.Add($"{ec.Label}: {ec.Text}"); break;
                case ViewCell vc when vc.View != null: Walk(vc.View, sub, false); if (sub.Count == 0) Walk(vc.View, sub, true); break;
            }
            return sub;
        }

        void Row(Cell cell, List<string> lines)
        {
            var sub = CellLines(cell);
            Add(cell, string.Join(" | ", sub), null);
            lines.Add("- " + string.Join(" | ", sub));
        }
    }
}
