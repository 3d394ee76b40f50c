/*
 * Builds in code the list row for a question, as a cell holding a five-row grid. The grid stacks
 * dynamic fields, an answer area with editors and a dropdown, an attachments badge, Pass/Fail/Let
 * buttons and a separator line. Each control takes its text, visibility, color or command through
 * a binding path on the row's binding context, so one template serves every item. Editors and
 * buttons are also registered by name in a name scope attached to the cell, and the static helpers
 * give them uniform bindings and translated captions.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.UI.CustomControls;
using ActivityManager.UI.CustomControls.DynamicFields;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.Core.Models;

namespace ActivityManager.UI.Views
{
    public partial class QuestionView : MvxContentPage
    {
        private sealed class QuestionCellTemplate
        {
            /// <summary>
            /// Each call creates a fresh cell, grid and name scope, so rows never share controls.
            /// The object return type matches what a DataTemplate factory delegate expects.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new CustomViewCell();
                // The scope is attached to this cell, so the names registered below are unique
                // only within one row, not across the list.
                Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);

                var grid = new Grid
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Transparent
                };
                // Row layout: 0 dynamic fields, 1 answer area, 2 attachments, 3 answer buttons, 4
                // the separator. Row 4's fixed height of 3 matches the line's HeightRequest.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GetPlatformRowHeight() });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });

                var fieldsLayout = new ExtendedDynamicStackLayoutControl
                {
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow(fieldsLayout, 0);
                // TwoWay lets changes made inside the field list flow back into the item's Data.
                fieldsLayout.SetBinding(ExtendedDynamicStackLayoutControl.FieldListProperty, "Data", BindingMode.TwoWay);
                grid.Children.Add(fieldsLayout);

                var answerLayout = new StackLayout
                {
                    Margin = new Thickness(5),
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(answerLayout, 1);
                answerLayout.Children.Add(CreateCaption("ReasonForFailure", new Thickness(0, 15, 0, 0), "FailedTextbox"));
                // The caption and the editor for failure reasons share the FailedTextbox path, so
                // they show and hide together. This also holds for the action plan pair. With
                // AutoSize disabled these editors keep their HeightRequest of 70.
                answerLayout.Children.Add(CreateEntry(nameScope, "ReasonsForFailureEntry", "ReasonForFailure.Value", EditorAutoSizeOption.Disabled, "FailedTextbox"));
                answerLayout.Children.Add(CreateCaption("ActionPlan", new Thickness(0, 10, 0, 0), "FailedTextbox"));
                answerLayout.Children.Add(CreateEntry(nameScope, "ActionPlanEntry", "ActionPlan.Value", EditorAutoSizeOption.Disabled, "FailedTextbox"));

                var dropdown = new DropdownControl
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The options, the title and visibility flow only from the item. The selected
                // index is TwoWay, so a user's pick is written back to DropdownSelectedIndex. The
                // title size is a fixed 14 rather than a binding.
                dropdown.SetBinding(DropdownControl.InputValuesProperty, "DropdownOptions");
                dropdown.SetBinding(DropdownControl.SelectedIndexProperty, "DropdownSelectedIndex", BindingMode.TwoWay);
                dropdown.SetBinding(DropdownControl.TitleProperty, "DropdownTitle", BindingMode.OneWay);
                dropdown.SetValue(DropdownControl.TitleSizeProperty, 14d);
                dropdown.SetBinding(VisualElement.IsVisibleProperty, "DropdownVisibility", BindingMode.OneWay);
                answerLayout.Children.Add(dropdown);

                answerLayout.Children.Add(CreateCaption("Comments", new Thickness(0, 10, 0, 0), "PassedTextbox"));
                // Unlike the failure editors, Comments and Information use TextChanges, so they
                // grow as text is typed.
                answerLayout.Children.Add(CreateEntry(nameScope, "CommentsEntry", "Comments.Value", EditorAutoSizeOption.TextChanges, "PassedTextbox"));
                answerLayout.Children.Add(CreateCaption("Information", new Thickness(0, 10, 0, 0), "PassedInformationTextbox"));
                answerLayout.Children.Add(CreateEntry(nameScope, "InformationEntry", "Information.Value", EditorAutoSizeOption.TextChanges, "PassedInformationTextbox"));
                grid.Children.Add(answerLayout);

                var attachmentsGrid = new Grid
                {
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetRow(attachmentsGrid, 2);
                // The grid has one row and one auto-width column, and neither child gets a row or
                // column. So the plus icon and the badge share cell 0,0 and overlap centered, with
                // the badge added later and drawn on top.
                attachmentsGrid.RowDefinitions.Add(new RowDefinition());
                attachmentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var addIcon = new FontAwesomeLabel
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(1, 4, 0, 0),
                    FontSize = 12
                };
                // The icon is fixed to Plus and is not bound to the item, unlike the badge's icon.
                addIcon.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.Plus);
                attachmentsGrid.Children.Add(addIcon);

                var attachmentsBadge = new BadgeIcon
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                attachmentsBadge.SetBinding(BadgeIcon.ActionButtonProperty, "AttachmentsIcon", BindingMode.OneWay);
                attachmentsGrid.Children.Add(attachmentsBadge);
                grid.Children.Add(attachmentsGrid);

                var buttonsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(5)
                };
                Grid.SetRow(buttonsLayout, 3);
                buttonsLayout.Children.Add(CreateAnswerButton(nameScope, "PassButton", "PassButtonColor", "Pass", "PassCommand"));
                buttonsLayout.Children.Add(CreateAnswerButton(nameScope, "FailButton", "FailButtonColor", "Fail", "FailCommand"));
                // Only the Let button has a bound visibility. Pass and Fail are always shown.
                var letButton = CreateAnswerButton(nameScope, "LetButton", "LetButtonColor", "Let", "LetCommand");
                letButton.SetBinding(VisualElement.IsVisibleProperty, "ShowLetButton");
                buttonsLayout.Children.Add(letButton);
                grid.Children.Add(buttonsLayout);

                var line = new BoxView
                {
                    BackgroundColor = (Color)Application.Current.Resources["secondaryColor"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    HeightRequest = 3
                };
                // The separator is drawn only for items whose HasLine is true. Its row keeps its
                // fixed height of 3 either way.
                line.SetBinding(VisualElement.IsVisibleProperty, "HasLine", BindingMode.OneWay);
                Grid.SetRow(line, 4);
                grid.Children.Add(line);

                cell.View = grid;
                return cell;
            }

            private static GridLength GetPlatformRowHeight()
            {
                // On iOS the answer row is fixed at 300, and on Android and UWP it sizes to
                // content. On any other platform default(GridLength) gives an absolute height of
                // 0.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        return new GridLength(300);
                    case Device.Android:
                    case Device.UWP:
                        return GridLength.Auto;
                    default:
                        return default(GridLength);
                }
            }

            private static string Translate(string key)
            {
                // The XAML translation markup extension is used directly. Text is set to the key,
                // and ProvideValue is called with no service provider. The result is cast to
                // string, so the extension must return a string for this key.
                var translation = new TranslateExtension { Text = key };
                return (string)translation.ProvideValue(null);
            }

            private static CustomLabel CreateCaption(string textKey, Thickness margin, string visibilityPath)
            {
                var label = new CustomLabel
                {
                    Text = Translate(textKey),
                    Margin = margin,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.End
                };
                // The font size is set after construction because GetNamedSize takes the element
                // it sizes.
                label.FontSize = Device.GetNamedSize(NamedSize.Default, label);
                label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath, BindingMode.OneWay);
                return label;
            }

            /// <summary>
            /// The name is used twice: as StyleId and as the key registered in the cell's scope.
            /// Each name is passed once per cell here.
            /// </summary>
            private static CustomEditor CreateEntry(Xamarin.Forms.Internals.INameScope nameScope, string name, string textPath, EditorAutoSizeOption autoSize, string visibilityPath)
            {
                var editor = new CustomEditor
                {
                    StyleId = name,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    AutoSize = autoSize,
                    HeightRequest = 70
                };
                // A nested path such as "ReasonForFailure.Value" makes edits write into the Value
                // property of the item's child object, not onto the item itself.
                editor.SetBinding(Editor.TextProperty, textPath, BindingMode.TwoWay);
                editor.SetBinding(VisualElement.IsVisibleProperty, visibilityPath, BindingMode.OneWay);
                nameScope.RegisterName(name, editor);
                return editor;
            }

            private static CustomButton CreateAnswerButton(Xamarin.Forms.Internals.INameScope nameScope, string name, string colorPath, string textKey, string commandPath)
            {
                var button = new CustomButton
                {
                    StyleId = name,
                    TextColor = Color.Black,
                    Text = Translate(textKey),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The background color comes from the item, for example PassButtonColor. This lets
                // the item color the chosen answer, while the text stays black.
                button.SetBinding(VisualElement.BackgroundColorProperty, colorPath, BindingMode.OneWay);
                button.SetBinding(Button.CommandProperty, commandPath, BindingMode.TwoWay);
                // The "." path binds the whole binding context, so the Pass, Fail or Let command
                // receives the row item it belongs to as its parameter.
                button.SetBinding(Button.CommandParameterProperty, ".");
                nameScope.RegisterName(name, button);
                return button;
            }
        }
    }
}
