// Stand-in for Xamarin.Forms.Platform.Android's Platform (the renderer side): the visible pages get
// Appearing/Disappearing and a layout, elements with an ExportRenderer-registered renderer get one, and
// the visible page prints as text; a ScrollView scrolls at once when asked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// Each Update compares the chain of visible pages with the last pass to send Disappearing and
	/// Appearing, lays out new pages once on the full screen, and walks their elements to attach
	/// renderers. PrintPage walks the same chain into text. Unlike Xamarin.Forms, this Platform is
	/// static and reads its pages from Application.Current.MainPage instead of being an instance
	/// bound to an activity. No native Android views are drawn.
	/// </summary>
	public static class Platform
	{
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer> ();
		static readonly ConditionalWeakTable<ScrollView, object> scrolls = new ConditionalWeakTable<ScrollView, object> ();
		static List<Page> shown = new List<Page> ();
		const int MaxRows = 50;

		/// <summary>The pages on screen, outermost first (modal pages on top of the main page).</summary>
		static List<Page> VisiblePages ()
		{
			var pages = new List<Page> ();
			var root = Application.Current?.MainPage;
			if (root == null)
				return pages;
			var modal = root.Navigation.ModalStack.LastOrDefault ();
			for (var p = modal ?? root; p != null;) {
				pages.Add (p);
				switch (p) {
				case FlyoutPage f: if (f.IsPresented) pages.Add (f.Flyout); p = f.Detail; break;
				case NavigationPage n: p = n.CurrentPage; break;
				case Shell s: p = s.CurrentPage; break;
				case IPageContainer<Page> c: p = c.CurrentPage; break;
				default: p = null; break;
				}
			}
			return pages;
		}

		/// <summary>One pass of the platform, run by the host after its loop has run.</summary>
		public static void Update ()
		{
			var pages = VisiblePages ();
			foreach (var gone in shown.Except (pages).Reverse ())
				Try (gone.SendDisappearing);
			foreach (var come in pages.Except (shown)) {
				come.IsPlatformEnabled = true;
				Try (come.SendAppearing);
			}
			shown = pages;
			if (pages.Count == 0)
				return;
			var screen = new Rectangle (Point.Zero, Device.Info.ScaledScreenSize);
			foreach (var p in pages) {
				if (p.Bounds.Width <= 0)
					Try (() => p.Layout (screen));
				Walk (p, null);
			}
		}

		/// <summary>Lays the visible pages out again on the screen as it is now (after a rotation).</summary>
		public static void Relayout ()
		{
			var screen = new Rectangle (Point.Zero, Device.Info.ScaledScreenSize);
			foreach (var p in VisiblePages ())
				Try (() => p.Layout (screen));
		}

		static void Try (Action a)
		{
			// Exceptions from appearing, layout and renderer setup are only recorded as crash
			// entries and written to the error stream, so the pass goes on. On Android, an
			// unhandled exception on the main thread ends the app.
			try { a (); } catch (Exception e) { Stubs.Android.DeviceLog.Record ("crash", e.ToString ()); Console.Error.WriteLine ("platform: " + e); }
		}

		static void Render (VisualElement e)
		{
			if (renderers.TryGetValue (e, out _))
				return;
			var type = Registrar.Registered.GetHandlerType (e.GetType ());
			if (type == null || !typeof (IVisualElementRenderer).IsAssignableFrom (type))
				return;
			var r = (IVisualElementRenderer) Activator.CreateInstance (type, Forms.Context);
			renderers.Add (e, r);
			Try (() => r.SetElement (e));
		}

		/// <summary>A scroll request moves the ScrollView at once and ends its ScrollToAsync, as the platform's scroll does.</summary>
		static void Scroll (object sender, ScrollToRequestedEventArgs e)
		{
			var scroll = (IScrollViewController) sender;
			scroll.SetScrolledPosition (e.ScrollX, e.ScrollY);
			scroll.SendScrollFinished ();
		}

		/// <summary>The visible page as text: its title, tabs and toolbar, each visible text, and list rows.</summary>
		public static string PrintPage ()
		{
			var pages = VisiblePages ();
			if (pages.Count == 0)
				return "(no page)";
			var leaf = pages.Last ();
			var lines = new List<string> { "== " + (pages.Select (p => p.Title).LastOrDefault (t => !string.IsNullOrEmpty (t)) ?? "") + " ==" };
			foreach (var tabs in pages.OfType<TabbedPage> ())
				lines.Add ("[tabs] " + string.Join (" | ", tabs.Children.Select (c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)));
			var tools = pages.SelectMany (p => p.ToolbarItems).Select (t => t.Text).Where (t => !string.IsNullOrEmpty (t)).ToList ();
			if (tools.Count > 0)
				lines.Add ("[toolbar] " + string.Join (" | ", tools));
			foreach (var f in pages.OfType<FlyoutPage> ().Where (f => f.IsPresented)) {
				lines.Add ("[menu]");
				Walk (f.Flyout, lines, "  ");
			}
			Walk (leaf, lines);
			return string.Join (Environment.NewLine, lines);
		}

		static void Walk (Element e, List<string> lines, string indent = "")
		{
			if (e is VisualElement ve) {
				if (!ve.IsVisible)
					return;
				if (lines == null)
					Render (ve);
				if (lines == null && ve is ScrollView sv && scrolls.TryAdd (sv, null))
					sv.ScrollToRequested += Scroll;
			}
			if (lines != null && !(e is Page)) {
				var text = TextOf (e);
				if (!string.IsNullOrEmpty (text))
					lines.Add (indent + text);
			}
			switch (e) {
			case ListView lv:
				if (lines != null) Rows (lv.ItemsSource, lv.IsGroupingEnabled, lv.GroupHeaderTemplate, lv.ItemTemplate, lv, lines, indent);
				return;
			case ItemsView iv:
				if (lines != null) Rows (iv.ItemsSource, (iv as GroupableItemsView)?.IsGrouped == true, (iv as GroupableItemsView)?.GroupHeaderTemplate, iv.ItemTemplate, iv, lines, indent, iv.EmptyView);
				return;
			case FlyoutPage _:
				return;
			}
			foreach (var child in ((IElementController) e).LogicalChildren.ToList ())
				if (!(child is Page))
					Walk (child, lines, indent);
		}

		static string TextOf (Element e)
		{
			switch (e) {
			case Label l: return l.Text ?? l.FormattedText?.ToString ();
			case Picker p: return (p.Title + " " + (p.SelectedItem ?? "")).Trim ();
			case InputView i when string.IsNullOrEmpty (i.GetType ().GetProperty ("Text")?.GetValue (i) as string):
				return string.IsNullOrEmpty (i.Placeholder) ? null : "(" + i.Placeholder + ")";
			case TextCell c: return string.IsNullOrEmpty (c.Detail) ? c.Text : c.Text + " | " + c.Detail;
			case SwitchCell s: return s.Text + (s.On ? " [on]" : " [off]");
			case Switch s: return s.IsToggled ? "[on]" : "[off]";
			case WebView w: return renderers.TryGetValue (w, out var r) ? (r as WebViewRenderer)?.PageText : null;
			}
			return e.GetType ().GetProperty ("Text")?.GetValue (e) as string;
		}

		/// <summary>The rows a list shows: each item made from its template, as the platform's list would.</summary>
		static void Rows (IEnumerable source, bool grouped, DataTemplate groupTemplate, DataTemplate template, BindableObject list, List<string> lines, string indent, object empty = null)
		{
			var items = source?.Cast<object> ().ToList () ?? new List<object> ();
			if (items.Count == 0) {
				if (empty is View v) Walk (v, lines, indent);
				else if (empty != null) lines.Add (indent + empty);
				return;
			}
			int n = 0;
			foreach (var item in items) {
				if (n++ == MaxRows) {
					lines.Add (indent + "... (" + (items.Count - MaxRows) + " more)");
					return;
				}
				if (grouped) {
					lines.Add (indent + "# " + (groupTemplate != null ? Row (item, groupTemplate, list) : item?.ToString ()));
					Rows (item as IEnumerable, false, null, template, list, lines, indent + "  ");
				} else
					lines.Add (indent + "- " + Row (item, template, list));
			}
		}

		static string Row (object item, DataTemplate template, BindableObject list)
		{
			if (template is DataTemplateSelector sel)
				template = sel.SelectTemplate (item, list);
			var content = template?.CreateContent ();
			if (content is BindableObject b)
				b.BindingContext = item;
			var element = content is ViewCell vc ? vc.View : content as Element;
			if (element == null)
				return item?.ToString ();
			var texts = new List<string> ();
			Walk (element, texts);
			return string.Join (" | ", texts.Select (t => t.Trim ()));
		}
	}
}
