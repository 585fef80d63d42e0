// Stands in for the renderers and the touch screen: shows the visible pages to the Forms pages (Appearing, Disappearing),
// prints what is visible and acts on the command lines as touches would, through the controls' own controller calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    static class Screen
    {
        /// <summary>One numbered thing on the screen and what a touch on it does.</summary>
        class Item
        {
            public int Number;
            public string Text;
            public string Line;
            public int Depth;
            public Action Tap;
            public Action<string> Type;
            public Action Done;
            public Action Toggle;
            public Action<double> Slide;
            public IList<MenuItem> Actions;
            public object Scanner;
            public string Placeholder;
        }

        static List<Page> shown = new List<Page>();
        static readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();
        static readonly Dictionary<string, bool> imageLoads = new Dictionary<string, bool>();
        static readonly ConditionalWeakTable<StreamImageSource, object> streamLoads = new ConditionalWeakTable<StreamImageSource, object>();
        static List<Item> items = new List<Item>();
        static List<string> lines = new List<string>();

        static Application App => Phone.App;

        static Page Top()
        {
            if (App?.MainPage == null)
                return null;
            IReadOnlyList<Page> modals = App.NavigationProxy.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
        }

        static void Collect(Page page, List<Page> pages)
        {
            if (page == null)
                return;
            pages.Add(page);
            switch (page)
            {
                case FlyoutPage flyout:
                    Collect(flyout.Flyout, pages);
                    Collect(flyout.Detail, pages);
                    break;
                case NavigationPage navigation:
                    Collect(navigation.CurrentPage, pages);
                    break;
                case TabbedPage tabbed:
                    Collect(tabbed.CurrentPage, pages);
                    break;
                case CarouselPage carousel:
                    Collect(carousel.CurrentPage, pages);
                    break;
            }
        }

        /// <summary>Tells the pages that came into view or left it, as the renderers do; true when something changed.</summary>
        public static bool Sync()
        {
            var now = new List<Page>();
            Collect(Top(), now);
            bool changed = false;
            for (int i = shown.Count - 1; i >= 0; i--)
            {
                if (!now.Contains(shown[i]))
                {
                    shown[i].SendDisappearing();
                    changed = true;
                }
            }
            var before = shown;
            shown = now;
            foreach (Page page in now)
            {
                if (!page.IsPlatformEnabled)
                {
                    page.IsPlatformEnabled = true;
                    changed = true;
                }
                if (!before.Contains(page))
                {
                    page.SendAppearing();
                    changed = true;
                }
            }
            return changed;
        }

        // ---------- what is visible ----------

        static Item Add(string line, int depth = 0)
        {
            var item = new Item { Number = items.Count + 1, Line = line, Depth = depth };
            items.Add(item);
            return item;
        }

        static string Quote(string text)
        {
            return "\"" + (text ?? "").Replace("\r", "").Replace("\n", " / ") + "\"";
        }

        static void Build()
        {
            items = new List<Item>();
            lines = new List<string>();
            Page top = Top();
            if (top == null)
            {
                lines.Add("== (no app) ==");
                return;
            }
            var chain = new List<Page>();
            Page page = top;
            FlyoutPage openFlyout = null;
            while (true)
            {
                chain.Add(page);
                if (page is FlyoutPage flyout)
                {
                    if (flyout.IsPresented)
                    {
                        openFlyout = flyout;
                        break;
                    }
                    page = flyout.Detail;
                }
                else if (page is NavigationPage navigation && navigation.CurrentPage != null)
                    page = navigation.CurrentPage;
                else if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                    page = tabbed.CurrentPage;
                else
                    break;
            }
            bool modal = App.NavigationProxy.ModalStack.Count > 0;
            if (openFlyout != null)
            {
                lines.Add("== menu: " + (openFlyout.Flyout.Title ?? "") + " ==");
                WalkPage(openFlyout.Flyout);
            }
            else
            {
                var navigationPage = chain.OfType<NavigationPage>().LastOrDefault();
                string marks = (modal ? " (modal)" : "") + (navigationPage != null && navigationPage.StackDepth > 1 ? " (back)" : "");
                // The page's background colour (or its content's), so a theme change can be seen.
                Color background = page.BackgroundColor.IsDefault && page is ContentPage contentPage && contentPage.Content != null ? contentPage.Content.BackgroundColor : page.BackgroundColor;
                marks += background.IsDefault ? "" : " [background " + background.ToHex() + "]";
                lines.Add("== " + (string.IsNullOrEmpty(page.Title) ? "(untitled)" : page.Title) + " ==" + marks);
                var toolbar = new List<ToolbarItem>();
                foreach (Page p in chain)
                    toolbar.AddRange(p.ToolbarItems);
                foreach (ToolbarItem tool in toolbar.Where(t => t.Order != ToolbarItemOrder.Secondary))
                    AddTool(tool, "toolbar ");
                foreach (ToolbarItem tool in toolbar.Where(t => t.Order == ToolbarItemOrder.Secondary))
                    AddTool(tool, "menu-item ");
                if (page.IsBusy)
                    Add("busy");
                WalkPage(page);
            }
            if (Phone.Dialogs.Count > 0)
            {
                Dialog dialog = Phone.Dialogs[Phone.Dialogs.Count - 1];
                Add("dialog " + Quote(dialog.Title) + (string.IsNullOrEmpty(dialog.Message) ? "" : " " + Quote(dialog.Message)));
                if (dialog.HasEntry)
                {
                    Item entry = Add("entry " + Quote(dialog.Placeholder) + " = " + Quote(dialog.Text), 1);
                    entry.Placeholder = dialog.Placeholder;
                    entry.Type = text => dialog.Text = text;
                }
                foreach (string button in dialog.Buttons)
                {
                    Item item = Add("button " + Quote(button), 1);
                    item.Text = button;
                    item.Tap = () =>
                    {
                        Phone.Dialogs.Remove(dialog);
                        dialog.Answer(button);
                    };
                }
            }
        }

        static void AddTool(ToolbarItem tool, string kind)
        {
            string text = tool.Text;
            if (string.IsNullOrEmpty(text) && tool.IconImageSource is FileImageSource file)
                text = file.File;
            Item item = Add(kind + Quote(text) + (tool.IsEnabled ? "" : " (disabled)"));
            item.Text = text;
            item.Tap = () =>
            {
                if (tool.IsEnabled)
                    ((IMenuItemController)tool).Activate();
                else
                    Phone.Print("[screen] disabled");
            };
        }

        static void WalkPage(Page page)
        {
            switch (page)
            {
                case ContentPage content:
                    Walk(content.Content, 0, false);
                    break;
                case TemplatedPage templated:
                    foreach (Element child in ((IElementController)templated).LogicalChildren)
                        Walk(child, 0, false);
                    break;
            }
        }

        static void Render(VisualElement element)
        {
            if (renderers.TryGetValue(element, out object _))
                return;
            object renderer = null;
            try
            {
                Type type = Registrar.Registered.GetHandlerTypeForObject(element);
                // Each element gets at most one renderer, kept for as long as the element lives.
                // If no renderer type is registered, the element gets none here, whereas the
                // Android platform falls back to a default renderer. If creating or attaching a
                // renderer throws, the error goes to Phone.Crash, and the element is still marked
                // as rendered so it is not tried again.
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                {
                    renderer = Activator.CreateInstance(type, Phone.Activity);
                    ((IVisualElementRenderer)renderer).SetElement(element);
                }
            }
            catch (Exception e)
            {
                Phone.Crash(e);
            }
            renderers.Add(element, renderer ?? new object());
        }

        static TapGestureRecognizer TapOf(View view)
        {
            return view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
        }

        static void Walk(Element element, int depth, bool inRow)
        {
            if (element == null)
                return;
            if (element is VisualElement visual)
            {
                // Invisible elements and everything under them get no renderer and no item. The
                // Android platform, by contrast, still creates renderers for hidden views and only
                // hides them.
                if (!visual.IsVisible)
                    return;
                Render(visual);
            }
            var view = element as View;
            TapGestureRecognizer tap = TapOf(view);
            switch (element)
            {
                case Label label:
                {
                    string text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                    Element holder = label;
                    while (tap == null && holder.Parent is View parent && !(holder.Parent is ListView))
                    {
                        tap = TapOf(parent);
                        holder = parent;
                    }
                    if (inRow && tap == null)
                        return;
                    if (string.IsNullOrEmpty(text) && tap == null)
                        return;
                    Item item = Add("label " + Quote(text) + (tap != null ? " (tap)" : ""), depth);
                    item.Text = text;
                    if (tap != null)
                    {
                        var target = (View)holder;
                        var recognizer = tap;
                        item.Tap = () => recognizer.SendTapped(target);
                    }
                    return;
                }
                case Entry entry:
                {
                    Item item = Add("entry " + Quote(entry.Placeholder) + " = " + Quote(entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + Disabled(entry), depth);
                    item.Placeholder = entry.Placeholder;
                    // Typing needs no enabled check in this stub, so text reaches a disabled Entry
                    // through SetValueFromRenderer. A disabled Android text field takes no input.
                    item.Type = text => ((IElementController)entry).SetValueFromRenderer(Entry.TextProperty, text);
                    item.Done = () => ((IEntryController)entry).SendCompleted();
                    return;
                }
                case Editor editor:
                {
                    Item item = Add("editor " + Quote(editor.Placeholder) + " = " + Quote(editor.Text), depth);
                    item.Placeholder = editor.Placeholder;
                    // As with Entry, a disabled Editor still takes typed text and a done key here,
                    // which a disabled Android view would not.
                    item.Type = text => ((IElementController)editor).SetValueFromRenderer(Editor.TextProperty, text);
                    item.Done = () => ((IEditorController)editor).SendCompleted();
                    return;
                }
                case SearchBar search:
                {
                    Item item = Add("search " + Quote(search.Placeholder) + " = " + Quote(search.Text), depth);
                    item.Placeholder = search.Placeholder;
                    item.Type = text => ((IElementController)search).SetValueFromRenderer(SearchBar.TextProperty, text);
                    item.Done = () => ((ISearchBarController)search).OnSearchButtonPressed();
                    return;
                }
                case Button button:
                {
                    // A button without text shows only its colour (e.g. a status box).
                    string colour = string.IsNullOrEmpty(button.Text) && !button.BackgroundColor.IsDefault ? " (" + ColorName(button.BackgroundColor) + ")" : "";
                    Item item = Add("button " + Quote(button.Text) + colour + Disabled(button), depth);
                    item.Text = button.Text;
                    item.Tap = () =>
                    {
                        if (!button.IsEnabled)
                        {
                            Phone.Print("[screen] disabled");
                            return;
                        }
                        var controller = (IButtonController)button;
                        controller.SendPressed();
                        controller.SendReleased();
                        controller.SendClicked();
                    };
                    return;
                }
                case ImageButton imageButton:
                {
                    Item item = Add("button " + Quote(SourceName(imageButton.Source)) + Disabled(imageButton), depth);
                    item.Text = SourceName(imageButton.Source);
                    // Unlike the Button case above, there is no IsEnabled check here, so a tap on
                    // a disabled ImageButton still sends pressed, released and clicked. Android
                    // delivers no click to a disabled view.
                    item.Tap = () =>
                    {
                        var controller = (IButtonController)imageButton;
                        controller.SendPressed();
                        controller.SendReleased();
                        controller.SendClicked();
                    };
                    return;
                }
                case Switch toggle:
                {
                    Item item = Add("switch " + (toggle.IsToggled ? "on" : "off") + Disabled(toggle), depth);
                    // The toggle flips IsToggled even when the switch is disabled, which a touch
                    // on a disabled Android switch would not do.
                    item.Toggle = () => ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return;
                }
                case CheckBox check:
                {
                    Item item = Add("checkbox " + (check.IsChecked ? "on" : "off") + Disabled(check), depth);
                    // A disabled CheckBox still flips here, unlike a disabled Android check box,
                    // which ignores the touch.
                    item.Toggle = () => ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                    return;
                }
                case Slider slider:
                {
                    Item item = Add("slider " + Number(slider.Value) + " (" + Number(slider.Minimum) + ".." + Number(slider.Maximum) + ")" + Disabled(slider), depth);
                    // Sliding works on a disabled slider too, here. The value is still clamped to
                    // Minimum..Maximum by the property's own coercion; for example, slide 150 on a
                    // 0..100 slider stores 100.
                    item.Slide = value =>
                    {
                        ((ISliderController)slider).SendDragStarted();
                        ((IElementController)slider).SetValueFromRenderer(Slider.ValueProperty, value);
                        ((ISliderController)slider).SendDragCompleted();
                    };
                    return;
                }
                case ProgressBar progress:
                    Add("progress " + Number(Math.Round(progress.Progress * 100)) + "%", depth);
                    return;
                case BoxView box when !box.BackgroundColor.IsDefault:
                    Add("box (" + ColorName(box.BackgroundColor) + ")", depth);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add("busy", depth);
                    return;
                case Image image:
                {
                    Item item = Add("image " + SourceName(image.Source) + " (" + (IsLoaded(image.Source) ? "loaded" : "not loaded") + ")" + (tap != null ? " (tap)" : ""), depth);
                    item.Text = SourceName(image.Source);
                    if (tap != null)
                        item.Tap = () => tap.SendTapped(image);
                    return;
                }
                case WebView web:
                {
                    string source = web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource ? "(html)" : "";
                    Add("web " + Quote(source), depth);
                    return;
                }
                case ListView list:
                    WalkList(list, depth);
                    return;
                case TableView table:
                    WalkTable(table, depth);
                    return;
                case ItemsView itemsView:
                    WalkItems(itemsView, depth);
                    return;
            }
            if (element.GetType().FullName == "ZXing.Net.Mobile.Forms.ZXingScannerView")
            {
                Item item = Add("scanner " + ScannerState(element), depth);
                item.Scanner = element;
                return;
            }
            if (tap != null && view is Layout)
            {
                // A tappable area: its labels print inside it.
                Item item = Add("area" + " (tap)", depth);
                item.Tap = () => tap.SendTapped(view);
                item.Text = string.Join(" ", ((IElementController)view).LogicalChildren.OfType<Label>().Select(l => l.Text));
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, depth, inRow);
        }

        static string Disabled(VisualElement element)
        {
            return element.IsEnabled ? "" : " (disabled)";
        }

        /// <summary>The colour's name where Color has one (e.g. Green), else its hex.</summary>
        static string ColorName(Color color)
        {
            return typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == color)?.Name ?? color.ToHex();
        }

        static string Number(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        static string ScannerState(object scanner)
        {
            string Get(string name)
            {
                object value = scanner.GetType().GetProperty(name)?.GetValue(scanner);
                return value is bool b ? (b ? "on" : "off") : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return "scanning=" + Get("IsScanning") + " analyzing=" + Get("IsAnalyzing") + " torch=" + Get("IsTorchOn") + " zoom=" + Get("Zoom");
        }

        static string SourceName(ImageSource source)
        {
            switch (source)
            {
                case null: return "(none)";
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case StreamImageSource _: return "(stream)";
                case FontImageSource font: return "(glyph " + font.Glyph + ")";
                default: return source.GetType().Name;
            }
        }

        /// <summary>A file image loads from the app's drawables or disk, a stream image when its stream has bytes,
        /// a web image when the request succeeds (loaded in the background, once).</summary>
        static bool IsLoaded(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                {
                    if (string.IsNullOrEmpty(file.File))
                        return false;
                    if (File.Exists(file.File))
                        return true;
                    string name = Path.GetFileNameWithoutExtension(file.File).ToLowerInvariant();
                    return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(a.GetName().Name + ".Resource+Drawable", false))
                        .Any(t => t != null && t.GetField(name) != null);
                }
                case StreamImageSource stream:
                {
                    // Read once, as the renderer does (it disposes the stream), and off the main thread, since the
                    // source's await comes back to it.
                    if (streamLoads.TryGetValue(stream, out object known))
                        return (bool)known;
                    bool read;
                    try
                    {
                        using (Stream s = Task.Run(() => ((IStreamImageSource)stream).GetStreamAsync()).Result)
                            read = s != null && s.ReadByte() >= 0;
                    }
                    catch (Exception)
                    {
                        read = false;
                    }
                    streamLoads.AddOrUpdate(stream, read);
                    return read;
                }
                case UriImageSource uri:
                {
                    if (uri.Uri == null)
                        return false;
                    string key = uri.Uri.ToString();
                    lock (imageLoads)
                    {
                        if (imageLoads.TryGetValue(key, out bool loaded))
                            return loaded;
                        imageLoads[key] = false;
                    }
                    Task.Run(() =>
                    {
                        try
                        {
                            using (Stream s = Device.PlatformServices.GetStreamAsync(uri.Uri, default).Result)
                            {
                                lock (imageLoads)
                                    imageLoads[key] = s != null && s.Length > 0;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });
                    return false;
                }
                default:
                    return false;
            }
        }

        static void WalkList(ListView list, int depth)
        {
            if (list.HeaderElement != null)
            {
                if (list.HeaderElement is View headerView)
                    Walk(headerView, depth, false);
                else if (list.Header is string headerText)
                    Add("label " + Quote(headerText), depth);
            }
            if (list.IsRefreshing)
                Add("busy", depth);
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    ITemplatedItemsList<Cell> group = templated.GetGroup(g);
                    Cell header = group.HeaderContent;
                    Add("group " + Quote(header != null ? CellText(header) : group.Name), depth);
                    for (int r = 0; r < group.Count; r++)
                        AddRow(list, group[r], g, r, depth + 1);
                }
            }
            else
            {
                for (int r = 0; r < templated.Count; r++)
                    AddRow(list, templated[r], 0, r, depth);
            }
            if (list.FooterElement is View footer)
                Walk(footer, depth, false);
        }

        static void AddRow(ListView list, Cell cell, int group, int row, int depth)
        {
            Item item = AddCell(cell, depth);
            // The tap is set even on a disabled cell, so a row shown as "(disabled)" still reaches
            // NotifyRowTapped. The Android list adapter reports a disabled cell as not enabled, so
            // it gets no item click.
            item.Tap = () => list.NotifyRowTapped(group, row, cell, false);
        }

        static Item AddCell(Cell cell, int depth)
        {
            string text = CellText(cell);
            string actions = cell.ContextActions.Count > 0 ? " actions: " + string.Join(", ", cell.ContextActions.Select(a => a.Text)) : "";
            Item item = Add("row " + Quote(text) + actions + (cell.IsEnabled ? "" : " (disabled)"), depth);
            item.Text = text;
            item.Actions = cell.ContextActions;
            switch (cell)
            {
                case SwitchCell switchCell:
                    // A SwitchCell's On value flips through SetValueFromRenderer even when the
                    // cell is disabled.
                    item.Toggle = () => ((IElementController)switchCell).SetValueFromRenderer(SwitchCell.OnProperty, !switchCell.On);
                    break;
                case EntryCell entryCell:
                    item.Placeholder = entryCell.Placeholder;
                    item.Type = value => ((IElementController)entryCell).SetValueFromRenderer(EntryCell.TextProperty, value);
                    item.Done = () => ((IEntryCellController)entryCell).SendCompleted();
                    break;
                case ViewCell viewCell:
                    Walk(viewCell.View, depth + 1, true);
                    break;
            }
            return item;
        }

        static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell text:
                    return string.IsNullOrEmpty(text.Detail) ? text.Text : text.Text + " | " + text.Detail;
                case SwitchCell switchCell:
                    return switchCell.Text + " | " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    return entryCell.Label + " | " + entryCell.Text;
                case ViewCell viewCell:
                    return string.Join(" | ", Labels(viewCell.View));
                default:
                    return "";
            }
        }

        static IEnumerable<string> Labels(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label)
            {
                string text = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                if (!string.IsNullOrEmpty(text))
                    yield return text;
                yield break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (string text in Labels(child))
                    yield return text;
        }

        static void WalkTable(TableView table, int depth)
        {
            if (!string.IsNullOrEmpty(table.Root?.Title))
                Add("label " + Quote(table.Root.Title), depth);
            if (table.Root == null)
                return;
            for (int s = 0; s < table.Root.Count; s++)
            {
                TableSection section = table.Root[s];
                Add("group " + Quote(section.Title), depth);
                for (int r = 0; r < section.Count; r++)
                {
                    int si = s, ri = r;
                    Item item = AddCell(section[r], depth + 1);
                    // Table rows, like list rows, get their tap without a check on the cell's
                    // IsEnabled.
                    item.Tap = () => ((ITableViewController)table).Model.RowSelected(si, ri);
                }
            }
        }

        static readonly ConditionalWeakTable<object, View> itemViews = new ConditionalWeakTable<object, View>();

        static void WalkItems(ItemsView view, int depth)
        {
            var source = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                if (view.EmptyView is View emptyView)
                    Walk(emptyView, depth, false);
                else if (view.EmptyView is string emptyText)
                    Add("label " + Quote(emptyText), depth);
                return;
            }
            bool grouped = view is GroupableItemsView groupable && groupable.IsGrouped;
            foreach (object entry in source)
            {
                if (grouped)
                {
                    Add("group " + Quote(string.Join(" | ", Labels(ItemView(view, ((GroupableItemsView)view).GroupHeaderTemplate, entry)))), depth);
                    foreach (object child in (IEnumerable)entry)
                        AddItem(view, child, depth + 1);
                }
                else
                    AddItem(view, entry, depth);
            }
        }

        static View ItemView(ItemsView view, DataTemplate template, object entry)
        {
            if (template == null || entry == null)
                return new Label { Text = entry?.ToString() };
            if (itemViews.TryGetValue(entry, out View made))
                return made;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(entry, view);
            // When the template's content is a ViewCell, CreateContent runs a second time, so the
            // view shown is from a second instance. The view is cached per item in itemViews, so
            // later walks reuse it with its bindings and do not rebuild it.
            made = template.CreateContent() as View ?? (template.CreateContent() as ViewCell)?.View;
            made.BindingContext = entry;
            made.Parent = view;
            itemViews.Add(entry, made);
            return made;
        }

        static void AddItem(ItemsView view, object entry, int depth)
        {
            View made = ItemView(view, view.ItemTemplate, entry);
            string text = string.Join(" | ", Labels(made));
            var selectable = view as SelectableItemsView;
            bool selected = selectable != null && (Equals(selectable.SelectedItem, entry) || selectable.SelectedItems?.Contains(entry) == true);
            Item item = Add("row " + Quote(text) + (selected ? " (selected)" : ""), depth);
            item.Text = text;
            if (selectable != null && selectable.SelectionMode != SelectionMode.None)
            {
                // Any row of a selectable view takes a tap, whether or not the view is enabled. In
                // Single mode a tap on the selected item sets it again rather than clearing it.
                item.Tap = () =>
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                        selectable.SelectedItem = entry;
                    else if (selectable.SelectedItems.Contains(entry))
                        selectable.SelectedItems.Remove(entry);
                    else
                        selectable.SelectedItems.Add(entry);
                };
            }
            Walk(made, depth + 1, true);
        }

        // ---------- printing ----------

        public static void Prepare()
        {
            Build();
        }

        public static void Print()
        {
            Build();
            var text = new StringBuilder();
            foreach (string line in lines)
                text.AppendLine(line);
            foreach (Item item in items)
                text.AppendLine(new string(' ', 2 * item.Depth) + "[" + item.Number + "] " + item.Line);
            text.Append("==");
            Phone.Print(text.ToString());
        }

        // ---------- touches ----------

        static Item Find(string reference, Func<Item, bool> can)
        {
            reference = reference.Trim();
            if (int.TryParse(reference, out int number))
            {
                Item item = items.FirstOrDefault(i => i.Number == number);
                if (item == null)
                    throw new ScreenException("no element " + number);
                return item;
            }
            string wanted = Unquote(reference);
            // An open dialog takes every touch, so its own buttons are the ones meant.
            IEnumerable<Item> candidates = DialogOpen ? items.Skip(items.FindIndex(i => i.Line.StartsWith("dialog "))) : items;
            candidates = candidates.Where(can).ToList();
            Item found = candidates.FirstOrDefault(i => string.Equals(i.Text, wanted, StringComparison.OrdinalIgnoreCase) || string.Equals(i.Placeholder, wanted, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(i => i.Text != null && i.Text.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
            if (found == null)
                throw new ScreenException("nothing to touch named " + Quote(wanted) + (DialogOpen ? " (a dialog is open)" : ""));
            return found;
        }

        static string Unquote(string text)
        {
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        /// <summary>Splits off the first argument, which may be quoted.</summary>
        static string First(string rest, out string remainder)
        {
            rest = rest.TrimStart();
            if (rest.StartsWith("\""))
            {
                int end = rest.IndexOf('"', 1);
                if (end > 0)
                {
                    remainder = rest.Substring(end + 1).TrimStart();
                    return rest.Substring(0, end + 1);
                }
            }
            int space = rest.IndexOf(' ');
            remainder = space < 0 ? "" : rest.Substring(space + 1);
            return space < 0 ? rest : rest.Substring(0, space);
        }

        class ScreenException : Exception
        {
            public ScreenException(string message) : base(message)
            {
            }
        }

        static bool DialogOpen => Phone.Dialogs.Count > 0;

        public static void Execute(string line)
        {
            string command = First(line, out string rest);
            Build();
            try
            {
                Run(command.ToLowerInvariant(), rest);
            }
            catch (ScreenException e)
            {
                Phone.Print("[screen] " + e.Message);
            }
        }

        static void Run(string command, string rest)
        {
            switch (command)
            {
                case "look":
                    return;
                case "wait":
                    MainThread.RunFor(string.IsNullOrWhiteSpace(rest) ? 1000 : int.Parse(rest.Trim(), CultureInfo.InvariantCulture));
                    return;
                case "quit":
                    Phone.Quit();
                    return;
                case "back":
                    Back();
                    return;
                case "menu":
                    Menu();
                    return;
                case "tap":
                {
                    Item item = Guard(Find(rest, i => i.Tap != null));
                    if (item.Tap == null)
                        throw new ScreenException("element " + item.Number + " does not react to a tap");
                    item.Tap();
                    return;
                }
                case "type":
                {
                    string target = First(rest, out string text);
                    Item item = Guard(Find(target, i => i.Type != null));
                    if (item.Type == null)
                        throw new ScreenException("element " + item.Number + " takes no text");
                    item.Type(Unquote(text));
                    return;
                }
                case "done":
                {
                    Item item = Guard(Find(rest, i => i.Done != null));
                    if (item.Done == null)
                        throw new ScreenException("element " + item.Number + " has no done key");
                    item.Done();
                    return;
                }
                case "toggle":
                {
                    Item item = Guard(Find(rest, i => i.Toggle != null));
                    if (item.Toggle == null)
                        throw new ScreenException("element " + item.Number + " cannot be toggled");
                    item.Toggle();
                    return;
                }
                case "slide":
                {
                    string target = First(rest, out string value);
                    Item item = Guard(Find(target, i => i.Slide != null));
                    if (item.Slide == null)
                        throw new ScreenException("element " + item.Number + " is no slider");
                    item.Slide(double.Parse(value.Trim(), CultureInfo.InvariantCulture));
                    return;
                }
                case "act":
                    Act(rest);
                    return;
                case "scan":
                    Scan(rest.Trim());
                    return;
                default:
                    throw new ScreenException("unknown command " + command + " (look, menu, tap, act, type, done, toggle, slide, back, scan, wait, quit)");
            }
        }

        /// <summary>An open dialog takes every touch.</summary>
        static Item Guard(Item item)
        {
            if (DialogOpen)
            {
                int first = items.FindIndex(i => i.Line.StartsWith("dialog "));
                if (items.IndexOf(item) < first)
                    throw new ScreenException("a dialog is open");
            }
            return item;
        }

        static void Act(string rest)
        {
            string target = First(rest, out string action);
            string rowReference = target;
            int dot = target.IndexOf('.');
            if (dot > 0 && int.TryParse(target.Substring(0, dot), out int _) && int.TryParse(target.Substring(dot + 1), out int index))
            {
                rowReference = target.Substring(0, dot);
                action = index.ToString(CultureInfo.InvariantCulture);
            }
            Item row = Guard(Find(rowReference, i => i.Actions != null && i.Actions.Count > 0));
            if (row.Actions == null || row.Actions.Count == 0)
                throw new ScreenException("element " + row.Number + " has no actions");
            action = Unquote(action.Trim());
            MenuItem menuItem = int.TryParse(action, out int n) && n >= 1 && n <= row.Actions.Count
                ? row.Actions[n - 1]
                : row.Actions.FirstOrDefault(a => string.Equals(a.Text, action, StringComparison.OrdinalIgnoreCase));
            if (menuItem == null)
                throw new ScreenException("row " + row.Number + " has no action " + Quote(action));
            ((IMenuItemController)menuItem).Activate();
        }

        static FlyoutPage VisibleFlyout()
        {
            Page page = Top();
            while (page != null)
            {
                if (page is FlyoutPage flyout)
                    return flyout;
                page = (page as NavigationPage)?.CurrentPage;
            }
            return null;
        }

        static void Menu()
        {
            if (DialogOpen)
                throw new ScreenException("a dialog is open");
            FlyoutPage flyout = VisibleFlyout();
            if (flyout == null)
                throw new ScreenException("this page has no menu");
            ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, !flyout.IsPresented);
        }

        /// <summary>The back button: a dialog is cancelled, an open menu closes, else the page handles it, else a modal page
        /// closes, else the app closes.</summary>
        static void Back()
        {
            if (DialogOpen)
            {
                Dialog dialog = Phone.Dialogs[Phone.Dialogs.Count - 1];
                Phone.Dialogs.Remove(dialog);
                dialog.Cancel();
                return;
            }
            FlyoutPage flyout = VisibleFlyout();
            if (flyout != null && flyout.IsPresented)
            {
                ((IElementController)flyout).SetValueFromRenderer(FlyoutPage.IsPresentedProperty, false);
                return;
            }
            Page top = Top();
            // The top page gets SendBackButtonPressed first; a NavigationPage uses it to pop its
            // own stack. Only when that returns false does a modal page close, and with no modal
            // the app quits.
            if (top == null || top.SendBackButtonPressed())
                return;
            if (App.NavigationProxy.ModalStack.Count > 0)
            {
                // The pop is started and not awaited, so the modal stack may still hold the page
                // until the main thread runs on.
                App.NavigationProxy.PopModalAsync();
                return;
            }
            Phone.Quit();
        }

        // ---------- the camera ----------

        static void Scan(string what)
        {
            Item item = items.FirstOrDefault(i => i.Scanner != null);
            if (item == null)
                throw new ScreenException("no scanner is visible");
            if (string.IsNullOrEmpty(what))
                throw new ScreenException("scan what?");
            object frame = Camera.Frame(what);
            MethodInfo scanFrame = item.Scanner.GetType().GetMethod("ScanFrame");
            if (scanFrame == null)
                throw new ScreenException("the scanner takes no frames");
            object scanner = item.Scanner;
            Task.Run(() =>
            {
                try
                {
                    // The result handlers run on the camera's worker; what they throw ends the app.
                    (scanFrame.Invoke(scanner, new[] { frame }) as Task)?.Wait();
                }
                catch (Exception e)
                {
                    Phone.Crash(e);
                }
            });
        }
    }
}
