/*
 * Builds one list row for a question item entirely in code, with no markup. Each call to
 * LoadDataTemplate creates a fresh cell holding a bordered frame around a three-column grid: the
 * item's number followed by a dot, its name, and a small canvas tinted by its completion colour.
 * The bindings resolve against the row's binding context through the property names "Number",
 * "Name" and "CompletionColor". SecondaryQuestionItemTemplate has the same two fields but no row
 * builder here.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ActivityManager.Core;
using ActivityManager.Core.Constants;
using ActivityManager.Core.InternalServices.Translation;
using ActivityManager.Core.Models;
using ActivityManager.Core.ViewModels;
using ActivityManager.UI.CustomControls;
using ActivityManager.UI.Views;
using ActivityManager.Core.Behaviors;
namespace ActivityManager.UI.Templates
{
	public partial class ListTemplates : global::Xamarin.Forms.ResourceDictionary
	{
		
		private sealed class QuestionItemTemplate
		{
			internal object[] parentValues;
			internal ListTemplates root;

			public  QuestionItemTemplate ()
			{
			}

			/// <summary>
			/// Every call builds a new set of controls, so rows never share view instances; the
			/// cell goes back as a plain object.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				var numberColumn = new ColumnDefinition ();
				var nameColumn = new ColumnDefinition ();
				var statusColumn = new ColumnDefinition ();
				var numberSpan = new Span ();
				var dotSpan = new Span ();
				var numberText = new FormattedString ();
				var numberLabel = new ActivityManager.UI.CustomControls.CustomLabel ();
				var nameLabel = new ActivityManager.UI.CustomControls.CustomLabel ();
				var hslCanvasView = new ActivityManager.UI.CustomControls.CustomSkiaCanvas ();
				var grid = new Grid ();
				var frame = new Frame ();
				var cell = new ActivityManager.UI.CustomControls.CustomViewCell ();
				var nameScope = new global::Xamarin.Forms.Internals.NameScope ();
				// Each cell gets its own name scope, so the name "hslCanvasView" resolves within
				// its row and does not clash with the same name in other rows.
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (cell, nameScope);
				((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName ("hslCanvasView", hslCanvasView);
				// Sets StyleId only when it is still null, so an existing value is kept.
				if (hslCanvasView.StyleId == null) {
					hslCanvasView.StyleId = "hslCanvasView";
				}
				frame.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
				frame.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
				frame.CornerRadius = 5;
				frame.Padding = new global::Xamarin.Forms.Thickness (3);
				frame.HasShadow = false;
				frame.BackgroundColor = ActivityManager.Core.Constants.ColorConstants.LightGray;
				frame.BorderColor = global::Xamarin.Forms.Color.Black;
				frame.Margin = new global::Xamarin.Forms.Thickness (0, 5, 0, 5);
				// Star widths split the row in proportion 20:70:10; in a 300-unit-wide grid the
				// columns are 60, 210 and 30 units.
				numberColumn.Width = new GridLength (20, GridUnitType.Star);
				grid.ColumnDefinitions.Add (numberColumn);
				nameColumn.Width = new GridLength (70, GridUnitType.Star);
				grid.ColumnDefinitions.Add (nameColumn);
				statusColumn.Width = new GridLength (10, GridUnitType.Star);
				grid.ColumnDefinitions.Add (statusColumn);
				Grid.SetColumn (numberLabel, 0);
				// Passing the label lets the platform pick the medium font size for that control
				// type.
				numberLabel.FontSize = Device.GetNamedSize (NamedSize.Medium, numberLabel);
				numberLabel.TextColor = global::Xamarin.Forms.Color.Black;
				numberLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				numberLabel.Margin = new global::Xamarin.Forms.Thickness (5, 0, 0, 0);
				numberLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				// The number span is bound and the dot span holds fixed text, so a Number of 3
				// shows as "3.".
				numberSpan.SetBinding (global::Xamarin.Forms.Span.TextProperty, "Number");
				numberText.Spans.Add (numberSpan);
				dotSpan.Text = ".";
				numberText.Spans.Add (dotSpan);
				numberLabel.FormattedText = numberText;
				grid.Children.Add (numberLabel);
				Grid.SetColumn (nameLabel, 1);
				nameLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Name");
				nameLabel.TextColor = global::Xamarin.Forms.Color.Black;
				nameLabel.FontSize = Device.GetNamedSize (NamedSize.Medium, nameLabel);
				nameLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				nameLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				grid.Children.Add (nameLabel);
				hslCanvasView.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				hslCanvasView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				Grid.SetColumn (hslCanvasView, 2);
				// OneWay means the canvas colour follows CompletionColor changes but never writes
				// back to the item.
				hslCanvasView.SetBinding (ActivityManager.UI.CustomControls.CustomSkiaCanvas.CustomBackgroundColorProperty, "CompletionColor", global::Xamarin.Forms.BindingMode.OneWay);
				grid.Children.Add (hslCanvasView);
				frame.Content = grid;
				// The frame, with the grid inside it, becomes the cell's whole visual content.
				cell.View = frame;
				return cell;
			}
		}
		
		private sealed partial class SecondaryQuestionItemTemplate
		{
			internal object[] parentValues;
			internal ListTemplates root;

			public  SecondaryQuestionItemTemplate ()
			{
			}
		}
	}
}
