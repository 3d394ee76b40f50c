/*
 * Builds, in code, a list cell for one section row: a rounded, light-gray frame around a
 * five-column grid that shows the row number, name, pass and fail buttons, completed-question
 * count and a colored canvas. Every shown value comes from bindings resolved against the cell's
 * BindingContext, so the bound item must expose Number, Name, ShowPassSection, ShowFailSection,
 * PassSectionCommand, FailSectionCommand, QuestionsCompleted and CompletionColor. Each call builds
 * a new cell with its own name scope.
 */
#pragma warning disable
using ActivityManager.Core.Constants;
using ActivityManager.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ActivityManager.UI.Templates
{
	public partial class ListTemplates : global::Xamarin.Forms.ResourceDictionary
	{
		internal static object LoadSectionDataTemplate()
		{
			var cell = new CustomViewCell();
			// Attaching a separate name scope to each cell lets every row register "hslCanvasView"
			// without clashing with the same name in other rows.
			var nameScope = new NameScope();
			NameScope.SetNameScope(cell, nameScope);

			var frame = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				CornerRadius = 5f,
				Padding = new Thickness(3),
				HasShadow = false,
				BackgroundColor = ColorConstants.LightGray,
				BorderColor = Color.Black,
				Margin = new Thickness(0, 5, 0, 5)
			};

			var grid = new Grid();
			// The star weights 10, 45, 15, 20 and 10 add up to 100, so each column gets that share
			// of the width; at 400 units wide the name column gets 180.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(15, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

			var numberLabel = new CustomLabel
			{
				FontSize = 16,
				HorizontalOptions = LayoutOptions.Start,
				Margin = new Thickness(5, 0, 0, 0),
				TextColor = Color.Black,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(numberLabel, 0);
			// Mixing a bound span with a literal "." span shows a Number of 3 as "3."
			var numberText = new FormattedString();
			var numberSpan = new Span();
			numberSpan.SetBinding(Span.TextProperty, new Binding("Number"));
			numberText.Spans.Add(numberSpan);
			numberText.Spans.Add(new Span { Text = "." });
			numberLabel.FormattedText = numberText;
			grid.Children.Add(numberLabel);

			var nameLabel = new CustomLabel();
			Grid.SetColumn(nameLabel, 1);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
			nameLabel.TextColor = Color.Black;
			nameLabel.FontSize = 16;
			nameLabel.HorizontalOptions = LayoutOptions.Start;
			nameLabel.VerticalOptions = LayoutOptions.Center;
			grid.Children.Add(nameLabel);

			var resultLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetColumn(resultLayout, 2);

			var passLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			// The pass and fail containers are shown or hidden by separate flags, so both, either
			// or neither button can appear.
			passLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPassSection", BindingMode.OneWay));
			var passButton = new FontAwesomeButton
			{
				Text = "",
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Green,
				BorderColor = Color.Black,
				BorderWidth = 0,
				HeightRequest = 45
			};
			// The command is read from the row item, so each row uses the command its own item
			// exposes.
			passButton.SetBinding(Button.CommandProperty, new Binding("PassSectionCommand", BindingMode.OneWay));
			// The "." path passes the row item itself as the command parameter, so the command
			// knows which section was tapped.
			passButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			// The icon is chosen through the button's FontAIconProperty rather than its Text.
			passButton.SetValue(FontAwesomeButton.FontAIconProperty, "TickDouble");
			passLayout.Children.Add(passButton);
			resultLayout.Children.Add(passLayout);

			var failLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 0,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			// Mirrors the pass block, but uses the fail flag, fail command, red color and its own
			// icon.
			failLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowFailSection", BindingMode.OneWay));
			var failButton = new FontAwesomeButton
			{
				Text = "",
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.Red,
				BorderColor = Color.Black,
				BorderWidth = 0,
				HeightRequest = 45
			};
			failButton.SetBinding(Button.CommandProperty, new Binding("FailSectionCommand", BindingMode.OneWay));
			failButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			failButton.SetValue(FontAwesomeButton.FontAIconProperty, "TimesCircle");
			failLayout.Children.Add(failButton);
			resultLayout.Children.Add(failLayout);
			grid.Children.Add(resultLayout);

			var completedLabel = new CustomLabel();
			Grid.SetColumn(completedLabel, 3);
			// QuestionsCompleted is shown as text in the fourth column.
			completedLabel.SetBinding(Label.TextProperty, new Binding("QuestionsCompleted"));
			completedLabel.TextColor = Color.Black;
			completedLabel.FontSize = 16;
			completedLabel.HorizontalOptions = LayoutOptions.Center;
			completedLabel.VerticalOptions = LayoutOptions.Center;
			grid.Children.Add(completedLabel);

			var hslCanvasView = new CustomSkiaCanvas();
			((INameScope)nameScope).RegisterName("hslCanvasView", hslCanvasView);
			// StyleId is set to the registered name only when it has no value yet, so an existing
			// StyleId is kept.
			if (hslCanvasView.StyleId == null)
			{
				hslCanvasView.StyleId = "hslCanvasView";
			}
			hslCanvasView.HorizontalOptions = LayoutOptions.Center;
			hslCanvasView.VerticalOptions = LayoutOptions.Center;
			Grid.SetColumn(hslCanvasView, 4);
			hslCanvasView.HeightRequest = 40;
			// The canvas takes its background from CompletionColor, so the color follows that
			// property whenever it changes.
			hslCanvasView.SetBinding(CustomSkiaCanvas.CustomBackgroundColorProperty, new Binding("CompletionColor", BindingMode.OneWay));
			grid.Children.Add(hslCanvasView);

			// The grid goes inside the frame and the frame becomes the cell's view, so the frame's
			// padding and margin surround the whole row.
			frame.Content = grid;
			cell.View = frame;
			return cell;
		}
	}
}
#pragma warning restore
