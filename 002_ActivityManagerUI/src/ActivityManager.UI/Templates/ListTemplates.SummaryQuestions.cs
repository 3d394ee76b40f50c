/*
 * Builds in code a transparent StackLayout that shows the bound Questions collection as a bindable
 * layout in row 1, column 1 of a parent grid.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        private object LoadQuestionView()
        {
            var questionView = new StackLayout();

            // A new name scope lets the layout be found by the name QuestionView within its own
            // scope.
            var nameScope = new NameScope();
            NameScope.SetNameScope(questionView, nameScope);
            ((INameScope)nameScope).RegisterName("QuestionView", questionView);
            if (questionView.StyleId == null)
            {
                questionView.StyleId = "QuestionView";
            }

            // The path Questions resolves against the binding context the layout inherits.
            questionView.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Questions", BindingMode.TwoWay));
            Grid.SetRow(questionView, 1);
            Grid.SetColumn(questionView, 1);
            questionView.HorizontalOptions = LayoutOptions.FillAndExpand;
            questionView.VerticalOptions = LayoutOptions.FillAndExpand;
            questionView.BackgroundColor = Color.Transparent;

            // This factory runs once per item to build that item's view.
            BindableLayout.SetItemTemplate(questionView, new DataTemplate(LoadQuestionItemView));

            return questionView;
        }
    }
}
