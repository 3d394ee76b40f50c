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
		
		private sealed class bp
		{
			internal object[] parentValues;
			internal ListTemplates root;

			public  bp ()
			{
			}

			internal object LoadDataTemplate ()
			{
				var backgroundColor = ActivityManager.Core.Constants.ColorConstants.LightGray;
				var columnDefinition = new ColumnDefinition ();
				var columnDefinition1 = new ColumnDefinition ();
				var columnDefinition2 = new ColumnDefinition ();
				var span = new Span ();
				var span1 = new Span ();
				var formattedstring = new FormattedString ();
				var customlabel = new ActivityManager.UI.CustomControls.CustomLabel ();
				var customlabel1 = new ActivityManager.UI.CustomControls.CustomLabel ();
				var hslCanvasView = new ActivityManager.UI.CustomControls.CustomSkiaCanvas ();
				var grid = new Grid ();
				var frame = new Frame ();
				var root = new ActivityManager.UI.CustomControls.CustomViewCell ();
				var NameScope = new global::Xamarin.Forms.Internals.NameScope ();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope (root, NameScope);
				((global::Xamarin.Forms.Internals.INameScope)NameScope).RegisterName ("hslCanvasView", hslCanvasView);
				if (hslCanvasView.StyleId == null) {
					hslCanvasView.StyleId = "hslCanvasView";
				}
				frame.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
				frame.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
				frame.CornerRadius = 5;
				frame.Padding = new global::Xamarin.Forms.Thickness (3);
				frame.HasShadow = false;
				frame.BackgroundColor = backgroundColor;
				frame.BorderColor = global::Xamarin.Forms.Color.Black;
				frame.Margin = new global::Xamarin.Forms.Thickness (0, 5, 0, 5);
				columnDefinition.Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("20*");
				grid.ColumnDefinitions.Add (columnDefinition);
				columnDefinition1.Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("70*");
				grid.ColumnDefinitions.Add (columnDefinition1);
				columnDefinition2.Width = (GridLength)new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("10*");
				grid.ColumnDefinitions.Add (columnDefinition2);
				Grid.SetColumn (customlabel, 0);
				customlabel.FontSize = Device.GetNamedSize (NamedSize.Medium, customlabel);
				customlabel.TextColor = global::Xamarin.Forms.Color.Black;
				customlabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				customlabel.Margin = new global::Xamarin.Forms.Thickness (5, 0, 0, 0);
				customlabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				span.SetBinding (global::Xamarin.Forms.Span.TextProperty, "Number");
				formattedstring.Spans.Add (span);
				span1.Text = ".";
				formattedstring.Spans.Add (span1);
				customlabel.FormattedText = formattedstring;
				grid.Children.Add (customlabel);
				Grid.SetColumn (customlabel1, 1);
				customlabel1.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Name");
				customlabel1.TextColor = global::Xamarin.Forms.Color.Black;
				customlabel1.FontSize = Device.GetNamedSize (NamedSize.Medium, customlabel1);
				customlabel1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
				customlabel1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				grid.Children.Add (customlabel1);
				hslCanvasView.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				hslCanvasView.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
				Grid.SetColumn (hslCanvasView, 2);
				hslCanvasView.SetBinding (ActivityManager.UI.CustomControls.CustomSkiaCanvas.CustomBackgroundColorProperty, "CompletionColor", global::Xamarin.Forms.BindingMode.OneWay);
				grid.Children.Add (hslCanvasView);
				frame.Content = grid;
				root.View = frame;
				return root;
			}
		}
		
		private sealed partial class bq
		{
			internal object[] parentValues;
			internal ListTemplates root;

			public  bq ()
			{
			}
		}
	}
}
