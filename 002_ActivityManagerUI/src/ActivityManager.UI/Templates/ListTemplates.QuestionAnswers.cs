/*
 * Builds, entirely in code, the list cell used for a question-and-answer item. The cell has a
 * dynamic field list, pass/fail text editors, a dropdown, an attachment badge, Pass/Fail/Let
 * buttons and a separator line. LoadDataTemplate creates the controls, registers the editors and
 * buttons under fixed names, and lays everything out in a five-row Grid. Every value and
 * visibility flag comes from bindings against the cell's binding context, so each list item drives
 * its own cell. The helpers turn translation keys into label text, look up a theme colour, and
 * give the registered controls their names.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.Core.Models;
using ActivityManager.UI.CustomControls;
using ActivityManager.UI.CustomControls.DynamicFields;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        private sealed partial class QuestionAnswerTemplate
        {
            /// <summary>
            /// Returns a new CustomViewCell on every call, so each row gets its own control tree
            /// and name scope. The named editors and buttons are created before anything else
            /// because they must exist when they are registered in the scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var reasonsForFailureEntry = new CustomEditor();
                var actionPlanEntry = new CustomEditor();
                var commentsEntry = new CustomEditor();
                var informationEntry = new CustomEditor();
                var passButton = new CustomButton();
                var failButton = new CustomButton();
                var letButton = new CustomButton();
                var customViewCell = new CustomViewCell();

                // The scope is attached to the cell itself, so the names below are looked up per
                // cell rather than shared across rows.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(customViewCell, nameScope);
                RegisterName(nameScope, "ReasonsForFailureEntry", reasonsForFailureEntry);
                RegisterName(nameScope, "ActionPlanEntry", actionPlanEntry);
                RegisterName(nameScope, "CommentsEntry", commentsEntry);
                RegisterName(nameScope, "InformationEntry", informationEntry);
                RegisterName(nameScope, "PassButton", passButton);
                RegisterName(nameScope, "FailButton", failButton);
                RegisterName(nameScope, "LetButton", letButton);

                // Row layout: 0 holds the dynamic field list, 1 the text entries, 2 the attachment
                // badge, 3 the buttons, and 4 the separator. Rows 0, 2 and 3 size to their
                // content. Row 1 is star-sized and takes whatever height is left. Row 4 is fixed
                // at 3 units to match the BoxView's HeightRequest.
                var cell = new Grid();
                cell.Margin = new Thickness(0, 10, 0, 0);
                cell.BackgroundColor = Color.Transparent;
                cell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cell.RowDefinitions.Add(new RowDefinition());
                cell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cell.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                cell.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3) });

                var fieldList = new ExtendedDynamicStackLayoutControl();
                Grid.SetRow(fieldList, 0);
                fieldList.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
                // The two-way binding lets edits made inside the generated fields flow back into
                // the item's Data property.
                fieldList.SetBinding(ExtendedDynamicStackLayoutControl.FieldListProperty, new Binding("Data", BindingMode.TwoWay));
                cell.Children.Add(fieldList);

                var entriesLayout = new StackLayout();
                entriesLayout.Margin = new Thickness(5);
                Grid.SetRow(entriesLayout, 1);
                entriesLayout.VerticalOptions = LayoutOptions.StartAndExpand;

                // The reason-for-failure label and editor, and the action-plan pair after them,
                // all bind IsVisible to FailedTextbox. The item can therefore show or hide all
                // four together with one flag.
                var reasonForFailureLabel = new CustomLabel();
                reasonForFailureLabel.Text = Translate("ReasonForFailure");
                reasonForFailureLabel.Margin = new Thickness(0, 15, 0, 0);
                reasonForFailureLabel.HorizontalOptions = LayoutOptions.Start;
                reasonForFailureLabel.VerticalOptions = LayoutOptions.End;
                reasonForFailureLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Default, reasonForFailureLabel));
                reasonForFailureLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FailedTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(reasonForFailureLabel);

                // Binding to ReasonForFailure.Value means the item exposes a wrapper object; the
                // typed text is written into its Value property.
                reasonsForFailureEntry.SetBinding(Editor.TextProperty, new Binding("ReasonForFailure.Value", BindingMode.TwoWay));
                reasonsForFailureEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                reasonsForFailureEntry.VerticalOptions = LayoutOptions.FillAndExpand;
                // With auto-size off, the editor keeps the fixed 70-unit height and scrolls its
                // text. The comments and information editors use TextChanges instead, so they
                // start at 70 and grow as text is added.
                reasonsForFailureEntry.SetValue(Editor.AutoSizeProperty, EditorAutoSizeOption.Disabled);
                reasonsForFailureEntry.HeightRequest = 70;
                reasonsForFailureEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("FailedTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(reasonsForFailureEntry);

                var actionPlanLabel = new CustomLabel();
                actionPlanLabel.Text = Translate("ActionPlan");
                actionPlanLabel.HorizontalOptions = LayoutOptions.Start;
                actionPlanLabel.VerticalOptions = LayoutOptions.End;
                actionPlanLabel.Margin = new Thickness(0, 10, 0, 0);
                actionPlanLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Default, actionPlanLabel));
                actionPlanLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FailedTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(actionPlanLabel);

                actionPlanEntry.SetBinding(Editor.TextProperty, new Binding("ActionPlan.Value", BindingMode.TwoWay));
                actionPlanEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                actionPlanEntry.VerticalOptions = LayoutOptions.FillAndExpand;
                actionPlanEntry.SetValue(Editor.AutoSizeProperty, EditorAutoSizeOption.Disabled);
                actionPlanEntry.HeightRequest = 70;
                actionPlanEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("FailedTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(actionPlanEntry);

                // The dropdown sits between the failure editors and the comments editors. Its
                // visibility depends only on DropdownVisibility, independent of the pass/fail
                // flags.
                var dropdownControl = new DropdownControl();
                dropdownControl.HorizontalOptions = LayoutOptions.FillAndExpand;
                dropdownControl.VerticalOptions = LayoutOptions.FillAndExpand;
                dropdownControl.SetBinding(DropdownControl.InputValuesProperty, new Binding("DropdownOptions"));
                // The selected index is two-way, so a choice made in the dropdown is written back
                // to DropdownSelectedIndex. The option list and title are only read from the item.
                dropdownControl.SetBinding(DropdownControl.SelectedIndexProperty, new Binding("DropdownSelectedIndex", BindingMode.TwoWay));
                dropdownControl.SetBinding(DropdownControl.TitleProperty, new Binding("DropdownTitle", BindingMode.OneWay));
                dropdownControl.SetValue(DropdownControl.TitleSizeProperty, 14d);
                dropdownControl.SetBinding(VisualElement.IsVisibleProperty, new Binding("DropdownVisibility", BindingMode.OneWay));
                entriesLayout.Children.Add(dropdownControl);

                var commentsLabel = new CustomLabel();
                commentsLabel.Text = Translate("Comments");
                commentsLabel.HorizontalOptions = LayoutOptions.Start;
                commentsLabel.VerticalOptions = LayoutOptions.End;
                commentsLabel.Margin = new Thickness(0, 10, 0, 0);
                commentsLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Default, commentsLabel));
                // The comments label and editor are tied to PassedTextbox, while the information
                // pair below uses PassedInformationTextbox. Either can be shown without the other.
                commentsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PassedTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(commentsLabel);

                commentsEntry.SetBinding(Editor.TextProperty, new Binding("Comments.Value", BindingMode.TwoWay));
                commentsEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                commentsEntry.VerticalOptions = LayoutOptions.FillAndExpand;
                commentsEntry.SetValue(Editor.AutoSizeProperty, EditorAutoSizeOption.TextChanges);
                commentsEntry.HeightRequest = 70;
                commentsEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("PassedTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(commentsEntry);

                var informationLabel = new CustomLabel();
                informationLabel.Text = Translate("Information");
                informationLabel.HorizontalOptions = LayoutOptions.Start;
                informationLabel.VerticalOptions = LayoutOptions.End;
                informationLabel.Margin = new Thickness(0, 10, 0, 0);
                informationLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Default, informationLabel));
                informationLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("PassedInformationTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(informationLabel);

                informationEntry.SetBinding(Editor.TextProperty, new Binding("Information.Value", BindingMode.TwoWay));
                informationEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
                informationEntry.VerticalOptions = LayoutOptions.FillAndExpand;
                informationEntry.SetValue(Editor.AutoSizeProperty, EditorAutoSizeOption.TextChanges);
                informationEntry.HeightRequest = 70;
                informationEntry.SetBinding(VisualElement.IsVisibleProperty, new Binding("PassedInformationTextbox", BindingMode.OneWay));
                entriesLayout.Children.Add(informationEntry);

                cell.Children.Add(entriesLayout);

                // A single auto-width cell holds both the attachment icon and the badge. The badge
                // is added second, so it is drawn on top of the icon.
                var attachmentsGrid = new Grid();
                Grid.SetRow(attachmentsGrid, 2);
                attachmentsGrid.Margin = new Thickness(10, 0, 0, 0);
                attachmentsGrid.RowDefinitions.Add(new RowDefinition());
                attachmentsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var fontAwesomeLabel = new FontAwesomeLabel();
                fontAwesomeLabel.HorizontalOptions = LayoutOptions.Center;
                fontAwesomeLabel.VerticalOptions = LayoutOptions.Center;
                fontAwesomeLabel.Margin = new Thickness(1, 4, 0, 0);
                fontAwesomeLabel.SetValue(Label.FontSizeProperty, 12d);
                fontAwesomeLabel.SetValue(FontAwesomeLabel.IconProperty, FontAwesomeIcon.Attachment);
                attachmentsGrid.Children.Add(fontAwesomeLabel);

                // The badge's content comes from the item's AttachmentsIcon property, bound
                // one-way.
                var badgeIcon = new BadgeIcon();
                badgeIcon.HorizontalOptions = LayoutOptions.Center;
                badgeIcon.VerticalOptions = LayoutOptions.Center;
                badgeIcon.SetBinding(BadgeIcon.ActionButtonProperty, new Binding("AttachmentsIcon", BindingMode.OneWay));
                attachmentsGrid.Children.Add(badgeIcon);

                cell.Children.Add(attachmentsGrid);

                // The three buttons share the row equally because each uses FillAndExpand
                // horizontally.
                var buttonsLayout = new StackLayout();
                Grid.SetRow(buttonsLayout, 3);
                buttonsLayout.Orientation = StackOrientation.Horizontal;
                buttonsLayout.VerticalOptions = LayoutOptions.End;
                buttonsLayout.Margin = new Thickness(5);

                // The background colour is bound rather than fixed, so the item can highlight
                // whichever answer is currently chosen.
                passButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("PassButtonColor", BindingMode.OneWay));
                passButton.TextColor = Color.Black;
                passButton.Text = Translate("Pass");
                passButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                passButton.SetBinding(Button.CommandProperty, new Binding("PassCommand", BindingMode.TwoWay));
                // Binding the parameter to "." passes the whole item to the command. A command
                // shared by many rows can then tell which question was answered. The Fail and Let
                // buttons follow the same pattern.
                passButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                buttonsLayout.Children.Add(passButton);

                failButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("FailButtonColor", BindingMode.OneWay));
                failButton.TextColor = Color.Black;
                failButton.Text = Translate("Fail");
                failButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                failButton.SetBinding(Button.CommandProperty, new Binding("FailCommand", BindingMode.TwoWay));
                failButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                buttonsLayout.Children.Add(failButton);

                letButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("LetButtonColor", BindingMode.OneWay));
                letButton.TextColor = Color.Black;
                letButton.Text = Translate("Let");
                letButton.HorizontalOptions = LayoutOptions.FillAndExpand;
                letButton.SetBinding(Button.CommandProperty, new Binding("LetCommand", BindingMode.TwoWay));
                letButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // Only the Let button can be hidden. The binding uses the default mode, and
                // ShowLetButton decides whether a third choice appears.
                letButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowLetButton"));
                buttonsLayout.Children.Add(letButton);

                cell.Children.Add(buttonsLayout);

                // The separator fills the 3-unit bottom row and appears only when the item's
                // HasLine is true.
                var boxView = new BoxView();
                boxView.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasLine", BindingMode.OneWay));
                Grid.SetRow(boxView, 4);
                // The cast assumes that whatever FindResource returns for this key is a Color; any
                // other type makes the cast throw while the cell is being built.
                boxView.BackgroundColor = (Color)FindResource("secondaryColor");
                boxView.HorizontalOptions = LayoutOptions.FillAndExpand;
                boxView.VerticalOptions = LayoutOptions.End;
                boxView.HeightRequest = 3;
                cell.Children.Add(boxView);

                // The grid becomes the cell's view only after all children are added, and the
                // cell, not the grid, is returned to the caller.
                customViewCell.View = cell;
                return customViewCell;
            }

            /// <summary>
            /// Registers the element under the given name in the cell's scope, and also uses the
            /// name as its StyleId if none was set. A StyleId that is already set is left
            /// unchanged.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                // The null check keeps an existing StyleId. The registered name is still added to
                // the scope either way.
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Resolves a translation key by running the same markup extension that XAML would use.
            /// No service provider is needed here, so ProvideValue receives null.
            /// </summary>
            private static string Translate(string key)
            {
                var extension = new TranslateExtension { Text = key };
                // The result is cast to string, so the extension must return text for the key; any
                // other type makes the cast throw.
                return (string)extension.ProvideValue(null);
            }

            /// <summary>
            /// Searches the entries of parentValues in order and returns the first match. An entry
            /// that is itself a ResourceDictionary is checked directly. An entry that is a
            /// VisualElement is checked through its Resources, when those exist.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                    // The same out variable is reused here. It is only read when this lookup
                    // succeeds, so a value left over from the failed dictionary check is never
                    // returned.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }
                // When no entry in parentValues holds the key, the application-wide resources are
                // used. Their indexer throws if the key is missing there too, so an unknown key
                // fails loudly instead of returning null.
                return Application.Current.Resources[key];
            }
        }
    }
}
