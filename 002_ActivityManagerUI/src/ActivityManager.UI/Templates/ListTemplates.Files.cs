/*
 * Builds, in code, the cell a list shows for each file item: a three-column grid with a glyph icon
 * or a preview image on the left, the file name in the middle and a circle glyph on the right.
 * LoadDataTemplate creates a fresh cell on every call. It fetches a converter through
 * FindResource, which searches the owning ListTemplates dictionary held in root before the
 * application resources. The visible content is bound to the item's Icon, ShowIcon, PreviewImage,
 * FileName and CircleColor properties, so a cell shows data only once its BindingContext is set.
 * SecondaryItemTemplate declares the same two fields and an empty constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ActivityManager.Core.Models;
using ActivityManager.UI.CustomControls;

namespace ActivityManager.UI.Templates {
        public partial class ListTemplates : global::Xamarin.Forms.ResourceDictionary {
                        /// <summary>
                        /// Set root before calling LoadDataTemplate; while it is null, FindResource
                        /// can only search the application resources.
                        /// </summary>
                        private sealed class FileItemTemplate {
                                internal object[] parentValues;

                                /// <summary>
                                /// Dictionary that owns this template, searched first by
                                /// FindResource.
                                /// </summary>
                                internal ListTemplates root;

                                public FileItemTemplate() {
                                }

                                /// <summary>
                                /// Each call returns a new CustomViewCell with its own NameScope,
                                /// so the PreviewImage name registered in one cell cannot clash
                                /// with the same name in another cell.
                                /// </summary>
                                internal object LoadDataTemplate() {
                                        var cell = new CustomViewCell();
                                        var nameScope = new NameScope();
                                        // Attaching the scope to the cell lets the name registered
                                        // below be resolved from within that cell.
                                        NameScope.SetNameScope(cell, nameScope);

                                        var grid = new Grid {
                                                HeightRequest = 80d,
                                                Margin = new Thickness(10d)
                                        };
                                        // Star widths of 20, 70 and 10 split the available width
                                        // in proportion; a grid given 300 units of width gets
                                        // columns of 60, 210 and 30.
                                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

                                        var iconLabel = new FontAwesomeLabel {
                                                VerticalOptions = LayoutOptions.Center,
                                                HorizontalOptions = LayoutOptions.Center,
                                                HeightRequest = 45d
                                        };
                                        Grid.SetColumn(iconLabel, 0);
                                        // The glyph comes from the item's Icon, and the label is
                                        // visible only while ShowIcon is true.
                                        iconLabel.SetBinding(FontAwesomeLabel.IconProperty, new Binding("Icon"));
                                        iconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowIcon", BindingMode.OneWay));
                                        grid.Children.Add(iconLabel);

                                        var previewImage = new Image {
                                                Aspect = Aspect.AspectFill,
                                                VerticalOptions = LayoutOptions.FillAndExpand,
                                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                                HeightRequest = 45d,
                                                Margin = new Thickness(0d, 2d)
                                        };
                                        ((INameScope)nameScope).RegisterName("PreviewImage", previewImage);
                                        // A StyleId is filled in only when none is set, so an
                                        // existing id is kept.
                                        if (previewImage.StyleId == null)
                                                previewImage.StyleId = "PreviewImage";
                                        // Shares column 0 with the icon label; the ShowIcon
                                        // bindings decide which of the two is visible.
                                        Grid.SetColumn(previewImage, 0);
                                        previewImage.SetBinding(Image.SourceProperty, new Binding("PreviewImage", BindingMode.OneWay));
                                        var inverseBool = (IValueConverter)FindResource("InverseBool");
                                        // Bound to the same ShowIcon flag as the icon, through the
                                        // converter stored under the key InverseBool. If no such
                                        // resource exists, the binding gets no converter.
                                        previewImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowIcon", BindingMode.OneWay, inverseBool));
                                        grid.Children.Add(previewImage);

                                        var fileNameLabel = new CustomLabel {
                                                Margin = new Thickness(0d, 15d, 0d, 15d),
                                                BackgroundColor = Color.Transparent,
                                                VerticalOptions = LayoutOptions.Center,
                                                HorizontalOptions = LayoutOptions.StartAndExpand
                                        };
                                        Grid.SetColumn(fileNameLabel, 1);
                                        fileNameLabel.SetBinding(Label.TextProperty, new Binding("FileName"));
                                        // Uses the platform's default named font size for this
                                        // label.
                                        fileNameLabel.FontSize = Device.GetNamedSize(NamedSize.Default, fileNameLabel);
                                        grid.Children.Add(fileNameLabel);

                                        var circleLabel = new FontAwesomeLabel {
                                                VerticalOptions = LayoutOptions.Center,
                                                HorizontalOptions = LayoutOptions.Start,
                                                HeightRequest = 45d
                                        };
                                        // Only the colour of this glyph is bound; the circle icon
                                        // itself is fixed for every item.
                                        Grid.SetColumn(circleLabel, 2);
                                        circleLabel.SetBinding(Label.TextColorProperty, new Binding("CircleColor", BindingMode.OneWay));
                                        circleLabel.Icon = FontAwesomeIcon.CircleRegular;
                                        grid.Children.Add(circleLabel);

                                        cell.View = grid;
                                        return cell;
                                }

                                /// <summary>
                                /// Returns the first match for the key, searching root before the
                                /// application resources.
                                /// </summary>
                                private object FindResource(string key) {
                                        object value;
                                        if (root != null && root.TryGetValue(key, out value))
                                                return value;
                                        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                                                return value;
                                        // Neither the owning dictionary nor the application holds
                                        // the key.
                                        return null;
                                }
                        }

                        private sealed partial class SecondaryItemTemplate {
                                /// <summary>
                                /// Mirrors the fields of FileItemTemplate.
                                /// </summary>
                                internal object[] parentValues;

                                internal ListTemplates root;

                                public SecondaryItemTemplate() {
                                }
                        }
        }
}
