// Stand-in for Xamarin.Forms' grid, lists, templates and pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    }

    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);

        public Grid()
        {
            Children = new GridChildren(this, base.Children);
        }

        public new IGridList<View> Children { get; }
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        public interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(View view);
            void AddVertical(View view);
        }

        class GridChildren : IGridList<View>
        {
            readonly Grid _grid;
            readonly IList<View> _inner;
            public GridChildren(Grid grid, IList<View> inner) { _grid = grid; _inner = inner; }
            public void Add(View view, int left, int top) { SetColumn(view, left); SetRow(view, top); _inner.Add(view); }
            /// <summary>
            /// Spans shorter than one are raised to one here; Xamarin.Forms throws
            /// ArgumentOutOfRangeException when right is not past left or bottom is not past top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetColumn(view, left); SetRow(view, top); SetColumnSpan(view, Math.Max(1, right - left)); SetRowSpan(view, Math.Max(1, bottom - top));
                _inner.Add(view);
            }
            /// <summary>
            /// The next column, or row in AddVertical, is the child count here, whatever cells the
            /// children already hold; Xamarin.Forms places the view after the last column or row
            /// that any child spans.
            /// </summary>
            public void AddHorizontal(View view) { SetColumn(view, _inner.Count); _inner.Add(view); }
            public void AddVertical(View view) { SetRow(view, _inner.Count); _inner.Add(view); }
            public View this[int index] { get => _inner[index]; set => _inner[index] = value; }
            public int Count => _inner.Count;
            public bool IsReadOnly => false;
            public void Add(View item) => _inner.Add(item);
            public void Clear() => _inner.Clear();
            public bool Contains(View item) => _inner.Contains(item);
            public void CopyTo(View[] array, int arrayIndex) => _inner.CopyTo(array, arrayIndex);
            public IEnumerator<View> GetEnumerator() => _inner.GetEnumerator();
            public int IndexOf(View item) => _inner.IndexOf(item);
            public void Insert(int index, View item) => _inner.Insert(index, item);
            public bool Remove(View item) => _inner.Remove(item);
            public void RemoveAt(int index) => _inner.RemoveAt(index);
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }

    /// <summary>Builds a view or cell for an item.</summary>
    public class DataTemplate : Internals.IDataTemplate
    {
        readonly Func<object> _loadTemplate;

        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { _loadTemplate = loadTemplate; }
        public DataTemplate(Type type) { _loadTemplate = () => Activator.CreateInstance(type); Type = type; }

        public Type Type { get; }

        public virtual object CreateContent() => (LoadTemplate ?? _loadTemplate)?.Invoke();

        /// <summary>Set by the XAML loader for templates written inline, and by compiled templates.</summary>
        internal Func<object> LoadTemplate { get; set; }
        Func<object> Internals.IDataTemplate.LoadTemplate { get => LoadTemplate; set => LoadTemplate = value; }

        public object CreateContent(object item, BindableObject container)
        {
            var template = this is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : this;
            var content = template.LoadTemplate != null ? template.LoadTemplate() : template.CreateContent();
            if (content is BindableObject bindable)
                bindable.BindingContext = item;
            return content;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container) => OnSelectTemplate(item, container);
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();
        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public void SendTapped() => OnTapped();
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    }

    public class MenuItem : Element
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public bool IsDestructive { get; set; }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set { _view = value; Adopt(value); }
        }
        public override IEnumerable<Element> LogicalChildren => _view == null ? Enumerable.Empty<Element>() : new Element[] { _view };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell), null);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem) : this(selectedItem, -1) { }
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    /// <summary>A list: its cells are made from ItemTemplate for each item of ItemsSource.</summary>
    public enum ScrollBarVisibility { Default, Always, Never }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = ListView.ItemsSourceProperty;
        public static readonly BindableProperty ItemTemplateProperty = ListView.ItemTemplateProperty;
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static new readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).ItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static new readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Rebuild());
        /// <summary>
        /// The event always carries index -1 here; Xamarin.Forms passes the selected item's index
        /// in the list.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, -1)));
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null);
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null);

        readonly List<Cell> _cells = new List<Cell>();

        public ListView() { }
        /// <summary>
        /// The caching strategy is dropped, so CachingStrategy stays at its default; Xamarin.Forms
        /// stores it.
        /// </summary>
        public ListView(ListViewCachingStrategy cachingStrategy) { }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsRefreshing { get => (bool)GetValue(IsRefreshingProperty); set => SetValue(IsRefreshingProperty, value); }
        public ICommand RefreshCommand { get => (ICommand)GetValue(RefreshCommandProperty); set => SetValue(RefreshCommandProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsGroupingEnabled { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        /// <summary>The cells, one per item.</summary>
        public IReadOnlyList<Cell> Cells => _cells;

        public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_cells);

        void ItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += CollectionChanged;
            Rebuild();
        }

        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        /// <summary>
        /// Any change to ItemsSource, ItemTemplate or the collection rebuilds every cell at once,
        /// and a template that gives a View is wrapped in a ViewCell, where Xamarin.Forms requires
        /// the template to give a Cell and fails with an invalid cast otherwise.
        /// </summary>
        void Rebuild()
        {
            _cells.Clear();
            if (ItemsSource != null)
                foreach (var item in ItemsSource.Cast<object>().ToList())
                {
                    var content = ItemTemplate != null ? ItemTemplate.CreateContent(item, this) : new TextCell { Text = item?.ToString(), BindingContext = item };
                    var cell = content as Cell ?? new ViewCell { View = content as View };
                    cell.BindingContext = item;
                    cell.Parent = this;
                    _cells.Add(cell);
                }
            Application.RaisePageChanged();
        }

        /// <summary>What a tap on an item does: it becomes the selected item and ItemTapped is raised.</summary>
        public void SendItemTapped(int index)
        {
            var item = ItemsSource.Cast<object>().ElementAt(index);
            var cell = _cells[index];
            SelectedItem = item;
            cell.SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        public void SendRefreshing()
        {
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (RefreshCommand?.CanExecute(null) == true)
                RefreshCommand.Execute(null);
        }

        public void BeginRefresh() => IsRefreshing = true;
        public void EndRefresh() => IsRefreshing = false;
        /// <summary>
        /// Does nothing in this stub; Xamarin.Forms scrolls the list to the item.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated) { }
    }

    /// <summary>Fills a layout's children from ItemsSource with ItemTemplate.</summary>
    public static class BindableLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached("ItemsSource", typeof(IEnumerable), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Fill(b));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached("ItemTemplate", typeof(DataTemplate), typeof(BindableLayout), null,
            propertyChanged: (b, o, n) => Fill(b));

        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);
        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);
        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);

        /// <summary>
        /// Children are rebuilt only when ItemsSource or ItemTemplate is set, not when the
        /// collection raises CollectionChanged; Xamarin.Forms also updates the children on
        /// collection changes.
        /// </summary>
        static void Fill(BindableObject bindable)
        {
            if (!(bindable is Layout<View> layout))
                return;
            var template = GetItemTemplate(bindable);
            var items = GetItemsSource(bindable);
            layout.Children.Clear();
            if (items == null || template == null)
                return;
            foreach (var item in items)
                if (template.CreateContent(item, layout) is View view)
                {
                    view.BindingContext = item;
                    layout.Children.Add(view);
                }
        }
    }

    public class TableView : View
    {
        public TableRoot Root { get; set; } = new TableRoot();
        public bool HasUnevenRows { get; set; }
        public TableIntent Intent { get; set; }
    }

    public enum TableIntent { Menu, Settings, Form, Data }

    public class TableRoot : List<TableSection> { public string Title { get; set; } }
    public class TableSection : List<Cell> { public string Title { get; set; } }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public bool IsShown { get; private set; }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public void SendAppearing()
        {
            if (IsShown) return;
            IsShown = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            Application.RaisePageChanged();
        }

        public void SendDisappearing()
        {
            if (!IsShown) return;
            IsShown = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The device's back button: true when the page handled it.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        /// <summary>
        /// Returns a completed task before the alert is dismissed; in Xamarin.Forms the task
        /// completes when the user closes the alert.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Acr.UserDialogs.UserDialogs.Instance.Alert(message, title, cancel);
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(message, title, accept, cancel);

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons) =>
            Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(title, cancel, destruction, null, buttons);

        /// <summary>
        /// Every page shares one NavigationProxy, so a push from any page, modal or not, replaces
        /// Application.Current.MainPage and stacks the old one; Xamarin.Forms keeps separate
        /// navigation and modal stacks.
        /// </summary>
        public INavigation Navigation => NavigationProxy.Instance;
    }

    public class ToolbarItem : MenuItem { }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
        IReadOnlyList<Page> NavigationStack { get; }
    }

    /// <summary>Page-to-page navigation outside MvvmCross: the pushed page becomes the shown page.</summary>
    class NavigationProxy : INavigation
    {
        public static readonly NavigationProxy Instance = new NavigationProxy();
        readonly List<Page> _stack = new List<Page>();
        /// <summary>
        /// Holds only the pages below the shown one; Xamarin.Forms' NavigationStack also lists the
        /// current page.
        /// </summary>
        public IReadOnlyList<Page> NavigationStack => _stack;
        public Task PushAsync(Page page) { _stack.Add(Application.Current.MainPage); Application.Current.MainPage = page; return Task.CompletedTask; }
        public Task<Page> PopAsync()
        {
            var current = Application.Current.MainPage;
            if (_stack.Count > 0) { Application.Current.MainPage = _stack[_stack.Count - 1]; _stack.RemoveAt(_stack.Count - 1); }
            return Task.FromResult(current);
        }
        public Task PushModalAsync(Page page) => PushAsync(page);
        public Task<Page> PopModalAsync() => PopAsync();
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => { ((Element)b).AdoptChild((Element)n); Application.RaisePageChanged(); });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Concat(new Element[] { Content });
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasBackButton(BindableObject page, bool value) => page.SetValue(HasBackButtonProperty, value);

        public NavigationPage() { }
        /// <summary>
        /// The root is only stored as CurrentPage, and pushes go through the shared proxy, so
        /// CurrentPage never changes after this, unlike Xamarin.Forms, where it follows each push
        /// and pop.
        /// </summary>
        public NavigationPage(Page root) { CurrentPage = root; Adopt(root); }
        public Page CurrentPage { get; private set; }
        public override IEnumerable<Element> LogicalChildren => CurrentPage == null ? base.LogicalChildren : new Element[] { CurrentPage };
    }

    public enum MasterBehavior { Default, Popover, Split, SplitOnLandscape, SplitOnPortrait }

    /// <summary>A menu (master) beside the content (detail).</summary>
    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => Application.RaisePageChanged());
        Page _master, _detail;

        /// <summary>
        /// No checks here; Xamarin.Forms throws ArgumentNullException for a null Master and
        /// InvalidOperationException when its Title is not set.
        /// </summary>
        public Page Master
        {
            get => _master;
            set { _master = value; Adopt(value); Application.RaisePageChanged(); }
        }

        public Page Detail
        {
            get => _detail;
            // Xamarin.Forms throws ArgumentNullException for a null Detail; this stub accepts it.
            set
            {
                var old = _detail;
                _detail = value;
                Adopt(value);
                if (IsShown)
                {
                    old?.SendDisappearing();
                    value?.SendAppearing();
                }
                Application.RaisePageChanged();
            }
        }

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }
        public MasterBehavior MasterBehavior { get; set; }
        public bool IsGestureEnabled { get; set; } = true;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _master?.SendAppearing();
            _detail?.SendAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _master?.SendDisappearing();
            _detail?.SendDisappearing();
        }

        public override IEnumerable<Element> LogicalChildren => new Element[] { _master, _detail }.Where(p => p != null);
    }
}
