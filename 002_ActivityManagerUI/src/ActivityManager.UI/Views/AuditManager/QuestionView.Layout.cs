/*
 * Builds the question page's layout in code: a grid with an action-bar row, a swipeable main area
 * and a footer row. The tablet question list and the phone editing panel share one row and show
 * alternately by TabletMode. Phone fields and Pass/Fail/Let buttons bind to SelectedQuestion,
 * which the list sets two-way.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.UI.CustomControls;
using ActivityManager.UI.CustomControls.DynamicFields;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Views
{
    public partial class QuestionView : MvxContentPage
    {
        private Grid MainContent;
        private StackLayout TabletView;
        private CustomListView QuestionsList;
        private StackLayout PhoneView;
        private CustomScrollView ScrollContent;
        private CustomEditor ReasonsForFailureEntry;
        private CustomEditor ActionPlanEntry;
        private CustomEditor CommentsEntry;
        private CustomEditor InformationEntry;
        private Grid AttachmentsButton;
        private CustomButton PassButton;
        private CustomButton FailButton;
        private CustomButton LetButton;

        private static string GetTranslation(string key)
        {
            // Uses the XAML translate extension directly with no service provider and casts its
            // result to a string.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private void InitializeComponent()
        {
            MainContent = new Grid();
            TabletView = new StackLayout();
            QuestionsList = new CustomListView();
            PhoneView = new StackLayout();
            ScrollContent = new CustomScrollView();
            AttachmentsButton = new Grid();
            PassButton = new CustomButton();
            FailButton = new CustomButton();
            LetButton = new CustomButton();

            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)Application.Current.Resources["primaryColor"];

            var actionBarRow = new RowDefinition();
            actionBarRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: Application.Current.Resources["actionBarHeight"]));
            MainContent.RowDefinitions.Add(actionBarRow);
            MainContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var footerBarRow = new RowDefinition();
            footerBarRow.SetBinding(RowDefinition.HeightProperty, new Binding(".", source: Application.Current.Resources["footerBarHeight"]));
            MainContent.RowDefinitions.Add(footerBarRow);

            var topButtons = new CustomActionBar();
            topButtons.SetValue(Grid.RowProperty, 0);
            topButtons.SetBinding(CustomActionBar.ActionBarButtonsProperty, new Binding("ActionButtons", mode: BindingMode.OneWay));
            MainContent.Children.Add(topButtons);

            var mainArea = new Grid();
            mainArea.SetValue(Grid.RowProperty, 1);
            mainArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var swipeLeftGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            swipeLeftGesture.Swiped += OnSwiped;
            mainArea.GestureRecognizers.Add(swipeLeftGesture);

            var swipeRightGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeRightGesture.Swiped += OnSwiped;
            mainArea.GestureRecognizers.Add(swipeRightGesture);

            var checklistLabel = new CustomLabel { Text = GetTranslation("Checklist"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start };
            checklistLabel.FontSize = Device.GetNamedSize(NamedSize.Large, checklistLabel);
            checklistLabel.SetValue(Grid.RowProperty, 0);
            mainArea.Children.Add(checklistLabel);

            TabletView.SetBinding(VisualElement.IsVisibleProperty, new Binding("TabletMode", BindingMode.OneWay));
            TabletView.SetValue(Grid.RowProperty, 1);

            QuestionsList.SizeChanged += ViewCell_SizeChanged;
            QuestionsList.SetValue(Grid.RowProperty, 1);
            QuestionsList.SetValue(ListView.MarginProperty, new Thickness(5));
            QuestionsList.SetValue(BackgroundColorProperty, Color.Transparent);
            QuestionsList.SetValue(ListView.HasUnevenRowsProperty, true);
            QuestionsList.SetValue(ListView.SeparatorVisibilityProperty, SeparatorVisibility.None);
            QuestionsList.SetValue(ListView.SelectionModeProperty, ListViewSelectionMode.None);
            QuestionsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("QuestionList", BindingMode.TwoWay));
            QuestionsList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedQuestion", BindingMode.TwoWay));
            QuestionsList.SetBinding(CustomListView.ScrollBackProperty, new Binding("ScrollBackToItem", BindingMode.OneWay));
            var itemTemplate = new DataTemplate(() =>
            {
                var cell = new QuestionCellTemplate().LoadDataTemplate();
                return cell;
            }
            );
            QuestionsList.SetValue(ItemsView<Cell>.ItemTemplateProperty, itemTemplate);
            TabletView.Children.Add(QuestionsList);
            mainArea.Children.Add(TabletView);

            PhoneView.SetBinding(VisualElement.IsVisibleProperty, new Binding("TabletMode", BindingMode.OneWay, converter: (IValueConverter)Application.Current.Resources["InverseBool"]));
            PhoneView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            PhoneView.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            PhoneView.SetValue(Grid.RowProperty, 1);
            ScrollContent.SetBinding(CustomScrollView.ScrollBackProperty, new Binding("ScrollBack", BindingMode.OneWay));
            StackLayout fieldsLayout = new StackLayout { Margin = new Thickness(5), VerticalOptions = LayoutOptions.FillAndExpand };
            var dynamicFieldsControl = new ExtendedDynamicStackLayoutControl { Orientation = StackOrientation.Vertical };
            dynamicFieldsControl.SetBinding(ExtendedDynamicStackLayoutControl.FieldListProperty, new Binding("SelectedQuestion.Data", BindingMode.TwoWay));
            fieldsLayout.Children.Add(dynamicFieldsControl);

            var reasonForFailureLabel = new CustomLabel { Text = GetTranslation("ReasonForFailure"), Margin = new Thickness(0, 15, 0, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End };
            reasonForFailureLabel.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.FailedTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(reasonForFailureLabel);

            ReasonsForFailureEntry = new CustomEditor { HorizontalOptions = LayoutOptions.FillAndExpand, AutoSize = EditorAutoSizeOption.Disabled, HeightRequest = 50 };
            ReasonsForFailureEntry.SetBinding(Editor.TextProperty, new Binding("SelectedQuestion.ReasonForFailure.Value", BindingMode.TwoWay));
            ReasonsForFailureEntry.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.FailedTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(ReasonsForFailureEntry);

            var actionPlanLabel = new CustomLabel { Text = GetTranslation("ActionPlan"), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 10, 0, 0) };
            actionPlanLabel.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.FailedTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(actionPlanLabel);

            ActionPlanEntry = new CustomEditor { HorizontalOptions = LayoutOptions.FillAndExpand, AutoSize = EditorAutoSizeOption.Disabled, HeightRequest = 50 };
            ActionPlanEntry.SetBinding(Editor.TextProperty, new Binding("SelectedQuestion.ActionPlan.Value", BindingMode.TwoWay));
            ActionPlanEntry.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.FailedTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(ActionPlanEntry);

            var dropdownLabel = new CustomLabel { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 10, 0, 0) };
            dropdownLabel.SetBinding(Label.TextProperty, new Binding("SelectedQuestion.DropdownTitle", BindingMode.OneWay));
            dropdownLabel.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.DropdownVisibility", BindingMode.OneWay));
            fieldsLayout.Children.Add(dropdownLabel);

            var dropdownPicker = new CustomPicker { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, TextColor = Color.Black };
            dropdownPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("SelectedQuestion.DropdownOptions"));
            dropdownPicker.ItemDisplayBinding = new Binding("Value", BindingMode.TwoWay);
            dropdownPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedQuestion.DropdownValue.Value", BindingMode.TwoWay));
            dropdownPicker.Title = GetTranslation("PleaseSelect");
            dropdownPicker.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.DropdownVisibility", BindingMode.OneWay));
            fieldsLayout.Children.Add(dropdownPicker);

            var commentsLabel = new CustomLabel { Text = GetTranslation("Comments"), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 10, 0, 0) };
            commentsLabel.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.PassedTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(commentsLabel);

            CommentsEntry = new CustomEditor { HorizontalOptions = LayoutOptions.FillAndExpand, AutoSize = EditorAutoSizeOption.Disabled, HeightRequest = 50 };
            CommentsEntry.SetBinding(Editor.TextProperty, new Binding("SelectedQuestion.Comments.Value", BindingMode.TwoWay));
            CommentsEntry.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.PassedTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(CommentsEntry);

            var informationLabel = new CustomLabel { Text = GetTranslation("Information"), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 10, 0, 0) };
            informationLabel.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.PassedInformationTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(informationLabel);

            InformationEntry = new CustomEditor { HorizontalOptions = LayoutOptions.FillAndExpand, AutoSize = EditorAutoSizeOption.Disabled, HeightRequest = 50 };
            InformationEntry.SetBinding(Editor.TextProperty, new Binding("SelectedQuestion.Information.Value", BindingMode.TwoWay));
            InformationEntry.SetBinding(IsVisibleProperty, new Binding("SelectedQuestion.PassedInformationTextbox", BindingMode.OneWay));
            fieldsLayout.Children.Add(InformationEntry);

            AttachmentsButton.SetValue(View.MarginProperty, new Thickness(5, 0, 0, 0));
            AttachmentsButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.EndAndExpand);
            AttachmentsButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            AttachmentsButton.SetValue(HeightRequestProperty, 60d);
            AttachmentsButton.RowDefinitions.Add(new RowDefinition());
            AttachmentsButton.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            FontAwesomeLabel attachmentsIcon = new FontAwesomeLabel { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(1, 4, 0, 0), FontSize = 12 };
            attachmentsIcon.SetValue(FontAwesomeLabel.IconProperty, Core.Models.FontAwesomeIcon.Paperclip);
            AttachmentsButton.Children.Add(attachmentsIcon);
            BadgeIcon attachmentsBadge = new BadgeIcon() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            attachmentsBadge.SetBinding(BadgeIcon.ActionButtonProperty, new Binding("SelectedQuestion.AttachmentsIcon", BindingMode.OneWay));
            AttachmentsButton.Children.Add(attachmentsBadge);
            fieldsLayout.Children.Add(AttachmentsButton);
            ScrollContent.Content = fieldsLayout;
            PhoneView.Children.Add(ScrollContent);
            StackLayout bottomBar = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.EndAndExpand };
            BoxView separator = new BoxView { BackgroundColor = (Color)Application.Current.Resources["secondaryColor"], HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, HeightRequest = 3 };
            bottomBar.Children.Add(separator);
            StackLayout buttonsLayout = new StackLayout { Margin = new Thickness(5), Orientation = StackOrientation.Horizontal };
            PassButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedQuestion.PassButtonColor", BindingMode.OneWay));
            PassButton.SetValue(Button.TextColorProperty, Color.Black);
            PassButton.Text = GetTranslation("Pass");
            PassButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            PassButton.SetBinding(Button.CommandProperty, new Binding("PassCommand", BindingMode.TwoWay));
            PassButton.SetBinding(Button.CommandParameterProperty, new Binding("SelectedQuestion", BindingMode.OneWay));
            PassButton.Clicked += ScrollToEnd;
            buttonsLayout.Children.Add(PassButton);
            FailButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedQuestion.FailButtonColor", BindingMode.OneWay));
            FailButton.SetValue(Button.TextColorProperty, Color.Black);
            FailButton.Text = GetTranslation("Fail");
            FailButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            FailButton.SetBinding(Button.CommandProperty, new Binding("FailCommand", BindingMode.TwoWay));
            FailButton.SetBinding(Button.CommandParameterProperty, new Binding("SelectedQuestion", BindingMode.OneWay));
            FailButton.Clicked += ScrollToEnd;
            buttonsLayout.Children.Add(FailButton);
            LetButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SelectedQuestion.LetButtonColor", BindingMode.OneWay));
            LetButton.SetValue(Button.TextColorProperty, Color.Black);
            LetButton.Text = GetTranslation("Let");
            LetButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            LetButton.SetBinding(Button.CommandProperty, new Binding("LetCommand", BindingMode.TwoWay));
            LetButton.SetBinding(Button.CommandParameterProperty, new Binding("SelectedQuestion", BindingMode.OneWay));
            LetButton.Clicked += ScrollToEnd;
            LetButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedQuestion.ShowLetButton"));
            buttonsLayout.Children.Add(LetButton);

            bottomBar.Children.Add(buttonsLayout);
            PhoneView.Children.Add(bottomBar);
            mainArea.Children.Add(PhoneView);
            MainContent.Children.Add(mainArea);
            var footerBar = new CurvedFooter();
            footerBar.SetValue(Grid.RowProperty, 2);
            footerBar.SetBinding(CurvedFooter.FooterButtonsProperty, new Binding("BottomButtons", BindingMode.OneWay));
            MainContent.Children.Add(footerBar);
            Content = MainContent;
        }
    }
}
