/*
 * Holds list-cell templates as a XAML resource dictionary and builds a note cell in code.
 * CreateNoteCell lays out a grid with a one-unit gray separator row above a content row. The
 * content row holds a 30×30 completion button beside a vertical stack of note and due-date labels.
 * All the changing content comes from bindings on the cell's binding context, which must expose
 * IsCompletedColor, Command, CommandParameter, NoteText, HasReminder, IsDueColor and
 * DueDateString.
 */
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListTemplates : ResourceDictionary {
        public ListTemplates() {
            // Loads the compiled XAML so the resources declared there become available in the
            // dictionary.
            InitializeComponent();
        }

        private static object CreateNoteCell() {
            var grid = new Grid { Margin = new Thickness(0, 0, 0, 0) };
            // Row 0 is fixed at 1 unit for the separator, and row 1 takes all the remaining
            // height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var separator = new BoxView {
                IsVisible = true,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 1,
                BackgroundColor = Color.Gray
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            var rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(rowLayout, 1);
            Grid.SetColumnSpan(rowLayout, 3);

            var completeButton = new CustomButton {
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30
            };
            // The button's color and action come from the item: a tap runs the bound Command with
            // the bound CommandParameter.
            completeButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsCompletedColor", BindingMode.OneWay));
            completeButton.SetBinding(Button.CommandProperty, new Binding("Command", BindingMode.OneWay));
            completeButton.SetBinding(Button.CommandParameterProperty, new Binding("CommandParameter", BindingMode.OneWay));
            completeButton.Margin = new Thickness(0, 0, 0, 10);
            rowLayout.Children.Add(completeButton);

            var textLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var noteLabel = new CustomLabel();
            noteLabel.SetBinding(Label.TextProperty, new Binding("NoteText", BindingMode.OneWay));
            noteLabel.Margin = new Thickness(0, 0, 0, 0);
            noteLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            textLayout.Children.Add(noteLabel);

            var dueDateLabel = new CustomLabel();
            // The due date shows only when HasReminder is true, and its color follows IsDueColor.
            // These bindings use each property's default mode.
            dueDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasReminder"));
            dueDateLabel.SetBinding(Label.TextColorProperty, new Binding("IsDueColor"));
            dueDateLabel.SetBinding(Label.TextProperty, new Binding("DueDateString", BindingMode.OneWay));
            dueDateLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            dueDateLabel.Margin = new Thickness(0, 0, 0, 5);
            textLayout.Children.Add(dueDateLabel);

            rowLayout.Children.Add(textLayout);
            grid.Children.Add(rowLayout);

            // Wrapping the grid in CustomViewCell lets the list get the tapped item through
            // ItemSelectedEvent.
            return new CustomViewCell { View = grid };
        }
    }
}
