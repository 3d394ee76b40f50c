// Stand-in for MvvmCross.Forms: pages that carry their view model (its lifecycle follows the page's),
// the presentation attributes, and the presenter that finds a view model's page by name
// (XViewModel -> XView) and shows it as the main page or in the master/detail page.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters.Attributes
{
    public enum MasterDetailPosition { Root, Master, Detail }

    [AttributeUsage(AttributeTargets.Class)]
    public class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewModelType { get; set; }
        public Type ViewType { get; set; }
        public bool Animated { get; set; } = true;
    }

    public class MvxPagePresentationAttribute : MvxBasePresentationAttribute
    {
        public bool NoHistory { get; set; }
        /// <summary>
        /// The stub's presenter never reads WrapInNavigationPage, Title or Animated. Each page
        /// replaces Application.Current.MainPage outright, with the back history kept in the
        /// presenter's own stacks, whereas MvvmCross's Forms presenter wraps pages in a
        /// NavigationPage and pushes them onto it.
        /// </summary>
        public bool WrapInNavigationPage { get; set; } = true;
        public string Title { get; set; }
    }

    public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute { }

    public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
    {
        public MvxMasterDetailPagePresentationAttribute() { }
        public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position) { Position = position; }
        public MasterDetailPosition Position { get; set; } = MasterDetailPosition.Detail;
    }
}

namespace MvvmCross.Forms.Views
{
    public interface IMvxPage
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>A content page whose view model follows its lifecycle.</summary>
    public class MvxContentPage : ContentPage, IMvxPage
    {
        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set => BindingContext = value;
        }

        public object DataContext
        {
            get => BindingContext;
            set => BindingContext = value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    public class MvxContentPage<TViewModel> : MvxContentPage where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    public class MvxMasterDetailPage : MasterDetailPage, IMvxPage
    {
        public IMvxViewModel ViewModel
        {
            get => BindingContext as IMvxViewModel;
            set => BindingContext = value;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.ViewAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }
}

namespace MvvmCross.Forms.Presenters
{
    /// <summary>Shows a view model's page as its presentation attribute says.</summary>
    public class MvxFormsPagePresenter : IMvxViewPresenter
    {
        readonly Stack<Page> _history = new Stack<Page>();
        readonly Stack<Page> _detailHistory = new Stack<Page>();

        public static Type FindViewType(Type viewModelType)
        {
            var name = viewModelType.Name.EndsWith("ViewModel") ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "Model".Length) : viewModelType.Name + "View";
            var byAttribute = AllTypes().FirstOrDefault(t => typeof(Page).IsAssignableFrom(t)
                && t.GetCustomAttributes<MvxBasePresentationAttribute>(true).Any(a => a.ViewModelType == viewModelType));
            return byAttribute ?? AllTypes().FirstOrDefault(t => t.Name == name && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract);
        }

        static IEnumerable<Type> AllTypes() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        });

        static MasterDetailPage CurrentMasterDetail => Application.Current.MainPage as MasterDetailPage;

        public Task<bool> Show(IMvxViewModel viewModel)
        {
            var viewType = FindViewType(viewModel.GetType());
            if (viewType == null)
                throw new InvalidOperationException($"No page for {viewModel.GetType().Name}");
            var page = (Page)Activator.CreateInstance(viewType);
            if (page is IMvxPage mvxPage)
                mvxPage.ViewModel = viewModel;
            else
                page.BindingContext = viewModel;
            viewModel.ViewCreated();

            var attribute = viewType.GetCustomAttributes<MvxBasePresentationAttribute>(true).FirstOrDefault();
            if (attribute is MvxMasterDetailPagePresentationAttribute masterDetail)
            {
                var host = CurrentMasterDetail;
                if (masterDetail.Position == MasterDetailPosition.Root || page is MasterDetailPage || host == null)
                {
                    _detailHistory.Clear();
                    ShowMain(page, masterDetail.NoHistory);
                }
                else if (masterDetail.Position == MasterDetailPosition.Master)
                {
                    host.Master = page;
                    if (host.IsShown) page.SendAppearing();
                }
                else
                {
                    if (host.Detail != null && !masterDetail.NoHistory)
                        _detailHistory.Push(host.Detail);
                    host.Detail = page;
                    host.IsPresented = false;
                }
            }
            else
            {
                ShowMain(page, (attribute as MvxPagePresentationAttribute)?.NoHistory ?? false);
            }
            return Task.FromResult(true);
        }

        void ShowMain(Page page, bool noHistory)
        {
            var current = Application.Current.MainPage;
            if (noHistory)
                _history.Clear();
            else if (current != null)
                _history.Push(current);
            Application.Current.MainPage = page;
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            var main = Application.Current.MainPage;
            if (main != null && main.BindingContext == viewModel && _history.Count > 0)
            {
                Application.Current.MainPage = _history.Pop();
                return Task.FromResult(true);
            }
            if (main is MasterDetailPage host && host.Detail?.BindingContext == viewModel && _detailHistory.Count > 0)
            {
                host.Detail = _detailHistory.Pop();
                return Task.FromResult(true);
            }
            return Task.FromResult(false);
        }

        /// <summary>The device's back button: the page may handle it, else the previous page is shown.</summary>
        public bool GoBack()
        {
            var main = Application.Current.MainPage;
            if (main is MasterDetailPage host && host.Detail != null && _detailHistory.Count > 0)
            {
                if (!host.Detail.SendBackButtonPressed())
                    host.Detail = _detailHistory.Pop();
                return true;
            }
            if (main == null || main.SendBackButtonPressed() || _history.Count == 0)
                return false;
            Application.Current.MainPage = _history.Pop();
            return true;
        }
    }
}
