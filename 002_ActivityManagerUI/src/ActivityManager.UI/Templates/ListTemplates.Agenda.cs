/*
 * Builds the control tree for one agenda item in a list: a bordered card that shows translated
 * captions, the item's title, comments and action count, and a tappable row for adding an action.
 * LoadDataTemplate makes a new cell each time it is called and connects it to the item only
 * through bindings on property names. Translate turns the caption keys into fixed strings. Colors
 * are read from the running application's resources, so Application.Current must exist with those
 * entries before the template is loaded.
 */
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ActivityManager.UI.Templates
{
    public partial class ListTemplates : ResourceDictionary
    {
        private sealed partial class AgendaItemTemplateLoader
        {
            /// <summary>
            /// Returns a new CustomViewCell each call, so every list row gets its own controls. The
            /// layout nests as cell, frame, card grid, content grid, stack; the stack ends with the
            /// action row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new CustomViewCell();

                // The resource entries must hold Color values under these keys, or the casts fail
                // when the cell is built.
                var frame = new CustomFrame
                {
                    Padding = new Thickness(8),
                    Margin = new Thickness(6),
                    BorderColor = (Color)Application.Current.Resources["secondaryColor"],
                    BackgroundColor = (Color)Application.Current.Resources["primaryColor"],
                    HasShadow = true
                };

                var cardGrid = new Grid();
                // A single star row lets the content grid take the card's full height.
                cardGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var contentGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0)
                };
                Grid.SetRow(contentGrid, 0);

                var stack = new StackLayout();

                var titleCaption = new CustomLabel
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The Micro size is resolved against this label so the platform can pick a size
                // suited to a Label.
                titleCaption.FontSize = Device.GetNamedSize(NamedSize.Micro, titleCaption);
                // Captions are translated once when the cell is built, not bound, so they keep the
                // text current at that moment.
                titleCaption.Text = Translate("AgendaItemTitle");
                titleCaption.TextDecorations = TextDecorations.Underline;
                stack.Children.Add(titleCaption);

                var titleLabel = new CustomLabel
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // Bindings resolve against each row's BindingContext, which must expose Title,
                // Text, NumberOfActionsLabel, PlusIcon, Command and CommandParameter. OneWay means
                // edits never flow back to the item.
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
                stack.Children.Add(titleLabel);

                var commentsCaption = new CustomLabel
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                commentsCaption.FontSize = Device.GetNamedSize(NamedSize.Micro, commentsCaption);
                commentsCaption.Text = Translate("AgendaItemComments");
                commentsCaption.TextDecorations = TextDecorations.Underline;
                stack.Children.Add(commentsCaption);

                var textLabel = new CustomLabel
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                textLabel.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneWay));
                stack.Children.Add(textLabel);

                var actionsLabel = new CustomLabel
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                actionsLabel.SetBinding(Label.TextProperty, new Binding("NumberOfActionsLabel", BindingMode.OneWay));
                stack.Children.Add(actionsLabel);

                var actionGrid = new Grid();
                Grid.SetColumn(actionGrid, 1);
                // A fixed 60-unit column holds the icon, and the star column gives the rest of the
                // width to the "AddAction" caption.
                actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var plusIcon = new FontAwesomeLabel
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(plusIcon, 0);
                plusIcon.SetBinding(FontAwesomeLabel.IconProperty, new Binding("PlusIcon"));
                actionGrid.Children.Add(plusIcon);

                var addActionLabel = new CustomLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 40, 0)
                };
                Grid.SetColumn(addActionLabel, 1);
                addActionLabel.Text = Translate("AddAction");
                actionGrid.Children.Add(addActionLabel);

                // The button is transparent, so the icon and caption stay visible through it while
                // it receives the taps.
                var addActionButton = new CustomButton
                {
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = 50,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // Spanning both columns and being added after the icon and caption puts the button
                // on top of them, so a tap anywhere on the row runs the bound Command with the
                // bound CommandParameter.
                Grid.SetColumnSpan(addActionButton, 2);
                addActionButton.SetBinding(Button.CommandProperty, new Binding("Command", BindingMode.OneWay));
                addActionButton.SetBinding(Button.CommandParameterProperty, new Binding("CommandParameter", BindingMode.OneWay));
                actionGrid.Children.Add(addActionButton);

                stack.Children.Add(actionGrid);
                contentGrid.Children.Add(stack);
                cardGrid.Children.Add(contentGrid);
                frame.Content = cardGrid;
                cell.View = frame;
                return cell;
            }

            private static string Translate(string key)
            {
                // The markup extension is used directly from code and called with no service
                // provider; the result is cast to string.
                return (string)new TranslateExtension { Text = key }.ProvideValue(null);
            }
        }
    }
}
